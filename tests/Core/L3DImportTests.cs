/*
 * Runs the L3D importer end to end. Each test writes text lines to a .l3d file in its own
 * temporary folder, runs the importer through its factory events, and checks the supports, errors,
 * hints and finished count it reports. Head holds the header records and the global info block the
 * tests share, and Parts holds a parts list in the column layout. The tests combine or change
 * these to cover the current layout, a file without record 998, an unknown LICAD version and a
 * file with no parts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRALAVIK.LICAD;
using DRALAVIK.Support.Interface;
using DRALAVIK.Support.L3D;
using Xunit;

namespace DRALAVIK.Tests.Core
{
    public class L3DImportTests : IDisposable
    {
        /// <summary>
        /// Each instance gets a fresh GUID, and xUnit builds a new instance for every test, so each
        /// test writes into its own folder. Dispose deletes that folder with its contents.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "l3d-" + Guid.NewGuid().ToString("N"));

        public L3DImportTests() => Directory.CreateDirectory(dir);

        public void Dispose() => Directory.Delete(dir, true);

        /// <summary>
        /// The tests expect 090, 091 and 092 as input, hot and cold load, 007 as the spring rate
        /// and 008 as the pipe movement in X. They expect 112 to 114 as pipe diameter, insulation
        /// and temperature, and the global info row as height, pipe position and angles.
        /// </summary>
        static readonly string[] Head =
        {
            "$*     997: LICAD Version: 10.3.0.50",
            "$*     998: L3D Version: 10.3.0",
            "$*     002: =DRW-0001",
            "$*     003: =HM-001",
            "$*     004: =CUST-42",
            "$*     090: 5000",
            "$*     091: 5000",
            "$*     092: 4800",
            "$*     007: 12.5",
            "$*     008: 1.5",
            "$*     112: 219.1",
            "$*     113: 50",
            "$*     114: 120",
            "$*     Catalogue#: 2",
            "$*         global info start",
            "Height Width WidthDB X Xangle Y Yangle Z Zangle",
            "800 0 0 1000.0 0 2000.0 0 3000.0 90",
            "$*         global info end",
        };

        /// <summary>
        /// Descriptions and dimensions contain spaces, and the last row leaves Dimension empty.
        /// </summary>
        static readonly string[] Parts =
        {
            "$*         partslist start",
            "Type    Ori Rot90 Ori_Bottom E_DIM   Pipe    Width  X-Value  Y-Value  Z-Value  Top-Con No  Typ           Qty Weight  Material  Description             Dimension       WidthDB",
            "431220  0   0     0          120.0   219.1   0      0.0      0.0      0.0      0       1   431220        1   4.20    S235      Pipe clamp              D219            0",
            "660120  0   0     0          600.0   0       0      0.0      0.0      120.0    0       2   660120        1   1.50    S235      Threaded rod            M12 L=600       0",
            "350110  0   0     0          80.0    0       0      0.0      0.0      720.0    0       3   350110        1   2.00    S235      Beam attachment                         0",
            "$*         partslist end",
        };

        /// <summary>
        /// Imports the lines as one .l3d file through the importer, as the plug-ins call it.
        /// </summary>
        (List<ISupport> supports, List<Exception> errors, List<Hint> hints, int finished) Import(IEnumerable<string> lines)
        {
            // The file name is fixed, so a second Import in the same test overwrites the first
            // file.
            var file = Path.Combine(dir, "support.l3d");
            File.WriteAllLines(file, lines);
            var supports = new List<ISupport>();
            var errors = new List<Exception>();
            var hints = new List<Hint>();
            // A value of -1 shows that Finished never fired. The tests expect 1 after a single
            // file, even when that file is rejected.
            int finished = -1;
            var importer = new Importer(new[] { file }, false);
            importer.Finished += sum => finished = sum;
            // Support, error and hint events are subscribed through IFactory, the interface the
            // plug-ins use. Log gets an empty handler, so log messages are dropped.
            IFactory factory = importer;
            factory.NewSupport += supports.Add;
            factory.Exception += errors.Add;
            factory.Hint += hints.Add;
            factory.Log += m => { };
            // The tests read the lists as soon as Build returns, so every event must already have
            // fired by then.
            factory.Build();
            return (supports, errors, hints, finished);
        }

        [Fact]
        public void ImportsCurrentLayout()
        {
            var (supports, errors, _, finished) = Import(Head.Concat(Parts));

            Assert.Empty(errors);
            Assert.Equal(1, finished);
            var s = Assert.Single(supports);
            Assert.Equal("2020", s.Catalog);
            Assert.Equal("MN", s.CatalogKind);
            Assert.Equal(("DRW-0001", "HM-001", "CUST-42"), (s.LicadDrwNo, s.HangerMarkNo, s.CustomerDrawingNumber));
            Assert.Equal((5000.0, 5000.0, 4800.0, 12.5, 100), (s.InputLoad, s.HotLoad, s.ColdLoad, s.SpringRate, s.ConfigurationNumber));
            Assert.Equal(800, s.Height);
            Assert.Equal((219.1, 50, 120), (s.Pipe.Diameter, s.Pipe.Insulation, s.Pipe.Temperature));
            Assert.Equal((1000.0, 2000.0, 3000.0), (s.Pipe.X, s.Pipe.Y, s.Pipe.Z));
            Assert.Equal(1.5, s.Pipe.Movement.X);
            // A Zangle of 90 in the global info turns the pipe frame about Z. The y direction
            // (0,1,0) turned by 90 degrees becomes (-1,0,0), which gives yDir.X of -1. The
            // precision of 6 allows for rounding in the rotation.
            Assert.Equal(90.0, s.Pipe.Zangle, 6);
            Assert.Equal(-1.0, s.Pipe.Orientation.yDir.X, 6);
            Assert.Equal(SupportAlignments.Horizontal, s.Alignment);

            // Parts keep their file order.
            Assert.Equal(new[] { "431220", "660120", "350110" }, s.PartList.Select(p => p.PartNo));
            var rod = s.PartList[1];
            // In the rod row, No 2, E_DIM 600 and Z-Value 120 end up in No, E_Dim and Position.Z.
            Assert.Equal(("660120", 2, 600.0, 120.0), (rod.OrderPartNo, rod.No, rod.E_Dim, rod.Position.Z));
            Assert.Equal((1.5, "S235", "Threaded rod", "M12 L=600"), (rod.Weight, rod.Material, rod.Description, rod.Dimension));
            Assert.Equal(4.2, s.PartList[0].Weight);
            Assert.Equal(219.1, s.PartList[0].PipeDiameter);
        }

        [Fact]
        public void ImportsPre10Layout()
        {
            // The 998 line is dropped and the part data moves to 410 records with pipe-separated
            // fields and comma decimals. The partslist block keeps only the geometry columns.
            var lines = Head.Where(l => !l.Contains(" 998: ")).Concat(new[]
            {
                "$*     410: 01 | 431220 | Pipe clamp | D219 | 1 | 4,20 | S235",
                "$*     410: 02 | 660120 | Threaded rod | M12 L=600 | 1 | 1,50 | S235",
                "$*         partslist start",
                "Type Ori Rot90 Ori_Bottom E_DIM Pipe Width X Y Z Top-Con",
                "431220 0 0 0 120 219.1 0 0 0 0 0",
                "660120 0 0 0 600 0 0 0 0 120 0",
                "$*         partslist end",
            });

            var (supports, errors, _, _) = Import(lines);

            Assert.Empty(errors);
            var s = Assert.Single(supports);
            Assert.Equal(2, s.PartList.Count);
            var rod = s.PartList[1];
            // The second geometry row and the second 410 record (02, 660120, 1,50) meet in one
            // part, and the comma decimal 1,50 reads as 1.5.
            Assert.Equal(("660120", "660120", 2, 120.0), (rod.PartNo, rod.OrderPartNo, rod.No, rod.Position.Z));
            Assert.Equal((1.5, "S235", "Threaded rod", "M12 L=600"), (rod.Weight, rod.Material, rod.Description, rod.Dimension));
            // Without a WidthDB column the database width stays NaN rather than 0.
            Assert.True(double.IsNaN(rod.DB_Width));
        }

        [Fact]
        public void RejectsUnknownVersionAndFileWithoutParts()
        {
            // Only the LICAD version in record 997 changes. Version 13.0 is unknown, so the file
            // gives one UnKnownVersionException with major 13 and minor 0 and no support, while
            // Finished still reports 1.
            var unknown = Import(Head.Select(l => l.Replace("10.3.0.50", "13.0.0.1")).Concat(Parts));
            Assert.Empty(unknown.supports);
            var ex = Assert.IsType<Versions.UnKnownVersionException>(Assert.Single(unknown.errors));
            Assert.Equal((13, 0), (ex.UnknownMajorVersion, ex.UnknownMinorVersion));
            Assert.Equal(1, unknown.finished);

            // Head has no partslist block, so the import gives one error, no support and a
            // NoPartsFound hint.
            var noParts = Import(Head);
            Assert.Empty(noParts.supports);
            Assert.Single(noParts.errors);
            Assert.Equal(Hint.NoPartsFound, Assert.Single(noParts.hints));
        }
    }
}
