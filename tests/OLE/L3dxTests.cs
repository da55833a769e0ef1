/*
 * Checks LICADDATA, the L3DX reader. Text from L3dxSamples is parsed with FromL3dXcontent or read
 * from a file with FromL3dX, and ToISupport turns the result into the support interface used
 * elsewhere. The tests cover static and dynamic input, broken or incomplete XML, and a
 * write-then-read round trip compared through a one-line description of each support.
 */
using System;
using System.IO;
using System.Linq;
using DRALAVIK.Support.Interface;
using DRALAVIK.Support.L3DX;
using Xunit;

namespace DRALAVIK.Tests.OLE
{
    public class L3dxTests
    {
        [Fact]
        public void AnswerTextGivesSupport()
        {
            ISupport s = LICADDATA.FromL3dXcontent(L3dxSamples.Static).ToISupport();

            Assert.Equal("0001-3-00043", s.LicadDrwNo);
            Assert.Equal("HM-001", s.HangerMarkNo);
            Assert.Equal("CUST-42", s.CustomerDrawingNumber);
            Assert.Equal("2020", s.Catalog);
            Assert.Equal("MN", s.CatalogKind);
            // Height 800.7 and ForceDeviation 5.9 come out as 800 and 5, so the fractions are
            // dropped.
            Assert.Equal(800, s.Height);
            Assert.Equal(5, s.ForceDeviation);
            Assert.Equal(4800, s.ColdLoad);
            Assert.Equal(12.5, s.SpringRate);
            // Movement3D comes from TotalTravel 10, and a static support leaves DYN_WEG_POS at 0.
            Assert.Equal(10, s.Movement3D);
            Assert.Equal(219.1, s.Pipe.Diameter);
            Assert.Equal(new[] { 1000.0, 2000, 3000 }, new[] { s.Pipe.X, s.Pipe.Y, s.Pipe.Z });
            Assert.Equal(0, s.DYN_WEG_POS);

            Assert.Equal(new[] { "431220", "660120" }, s.PartList.Select(p => p.PartNo));
            IPart clamp = s.PartList[0], rod = s.PartList[1];
            // For the clamp, WithBottomConnection Yes gives BotCon 1 and VerticalFip No gives Ori
            // 0. The rod has neither element and reads 0, while its HorizontalRotateBy90 Yes gives
            // Rot90 1.
            Assert.Equal(new[] { 1, 0, 0 }, new[] { clamp.BotCon, clamp.Ori, clamp.Rot90 });
            Assert.Equal(new[] { 0, 0, 1 }, new[] { rod.BotCon, rod.Ori, rod.Rot90 });
            Assert.Equal(2, rod.No);
            Assert.Equal(600, rod.E_Dim);
            Assert.Equal(120, rod.Position.Z);
            Assert.Equal("Threaded rod", rod.Description);
        }

        [Fact]
        public void DynamicInputSwapsMovementSignsAndKeepsWorkingRange()
        {
            ISupport s = LICADDATA.FromL3dXcontent(L3dxSamples.Dynamic).ToISupport();

            // Movement Positive 5 lands in DYN_WEG_NEG and Negative 7 lands in DYN_WEG_POS.
            Assert.Equal(5, s.DYN_WEG_NEG);
            Assert.Equal(7, s.DYN_WEG_POS);
            Assert.Equal(150, s.DYN_TRAVEL);
            Assert.Equal(75, s.DYN_BLOCKPOS);
            Assert.Equal(new[] { 100.0, 200, 300 }, new[] { s.DYN_LOAD_Hnormal, s.DYN_LOAD_Hemergency, s.DYN_LOAD_Hfaulted });
            // With no lateral movement element the value is NaN. Without a Static block HotLoad is
            // 0, and the pipe diameter is taken from the Dynamic block as 168.3.
            Assert.True(double.IsNaN(s.DYN_WEG_LAT));
            Assert.Equal(0, s.HotLoad);
            Assert.Equal(168.3, s.Pipe.Diameter);
        }

        [Fact]
        public void BrokenTextGivesNoDataAndMissingNodesAreNamed()
        {
            // Unclosed XML gives null instead of an exception. A document without TechnicalData
            // still parses, but ToISupport throws a plain Exception that names the node.
            Assert.Null(LICADDATA.FromL3dXcontent("<LICADDATA><Support>"));
            var e = Assert.Throws<Exception>(() => LICADDATA.FromL3dXcontent("<LICADDATA><Support/></LICADDATA>").ToISupport());
            Assert.Contains("TechnicalData", e.Message);
        }

        [Fact]
        public void FileWrittenByToL3dXReadsBackToTheSameSupport()
        {
            // The temporary folder is unique and is deleted in finally, even when an assertion
            // fails.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ole-l3dx-" + Guid.NewGuid().ToString("N")));
            try
            {
                var input = Path.Combine(dir.FullName, "support.l3dx");
                File.WriteAllText(input, L3dxSamples.Static);
                LICADDATA read = LICADDATA.FromL3dX(new FileInfo(input));

                var output = Path.Combine(dir.FullName, "support_exported.l3dx");
                Assert.True(read.ToL3dX(output));
                LICADDATA back = LICADDATA.FromL3dX(new FileInfo(output));

                // Raw values survive the write, not just the converted support: the creator
                // version, and the OrderDetails and orientation of the first part.
                Assert.Equal("13.0", back.Support.TechnicalData.FileCreator.Version);
                Assert.Equal("1", back.Support.PartList[0].OrderDetails.Value);
                Assert.Equal(1, back.Support.PartList[0].Orientation.Xdir.X);
                ISupport a = read.ToISupport(), b = back.ToISupport();
                Assert.Equal(Describe(a), Describe(b));
                // Reading from a file and reading from text give the same support.
                Assert.Equal(Describe(LICADDATA.FromL3dXcontent(L3dxSamples.Static).ToISupport()), Describe(a));
            }
            finally { dir.Delete(true); }
        }

        /// <summary>
        /// Puts the key fields of the support and of each part into one string, with | between
        /// fields, ; between parts and , within a part. A single Assert.Equal then compares the
        /// whole support and shows every difference.
        /// </summary>
        static string Describe(ISupport s) =>
            string.Join("|", s.LicadDrwNo, s.HangerMarkNo, s.CatalogKind, s.Height, s.HotLoad, s.ColdLoad, s.SpringRate,
                s.Pipe.Diameter, s.Pipe.X, s.Pipe.Y, s.Pipe.Z,
                string.Join(";", s.PartList.Select(p => string.Join(",", p.PartNo, p.OrderPartNo, p.No, p.E_Dim, p.Weight,
                    p.BotCon, p.Ori, p.Rot90, p.Position.X, p.Position.Y, p.Position.Z, p.Material, p.Description))));
    }
}
