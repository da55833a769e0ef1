/*
 * Tests of the link to LICAD. They check the XML that InputParameters.ToXml builds for a pipe and
 * its connection points, including the orthonormal right-handed frame made from a vertical normal.
 * They also check what the OLE Support makes of a sample L3DX answer converted by FromL3dXcontent
 * and ToISupport, including the drawing number and the version number. The remaining tests cover
 * reading a server part object by property name and a project configuration that goes to XML and
 * back.
 */
using System.Linq;
using System.Xml.Linq;
using DRALAVIK.LICAD.COM.Interop.Classes;
using DRALAVIK.LICAD.COM.Interop.Classes.Converters;
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.L3DX;
using DRALAVIK.Support.OLE;
using DRALAVIK.Support.OLE.Project;
using Xunit;
using Point = DRALAVIK.Support.Classes.Point;
using Vector = DRALAVIK.Support.Classes.Vector;

namespace DRALAVIK.Tests.OLE
{
    public class LicadLinkTests
    {
        [Fact]
        public void InputParametersGiveTheXmlSentToLicad()
        {
            // as the AutoCAD plug-in builds it (010 LICAD.cs): pipe along -Y, one connection point
            var input = new InputParameters("2020", "H1", "", 1, new Point(1000, 2000, 3000), new Vector(0, -1, 0),
                new Point(1000, 2000, 3800), new Vector(0, 0, -1), null, null, 219.1, 0, 0, "H", null);

            var xml = XDocument.Parse(input.ToXml());

            var root = xml.Root;
            Assert.Equal("InputParameters", root.Name.LocalName);
            Assert.Equal("H1", (string)root.Attribute("HangerMarkNo"));
            Assert.Equal("1", (string)root.Attribute("ConfigNo"));
            Assert.Equal("H", (string)root.Attribute("PipeKind"));
            var pipe = root.Element("Pipe");
            Assert.Equal(219.1, (double)pipe.Attribute("Diameter"));
            var position = pipe.Element("Position");
            Assert.Equal(3000, (double)position.Attribute("Z"));
            // a pipe along -Y is turned to +Y before it is sent
            var xAxis = position.Element("Orientation").Element("XAxis");
            // The input direction had Y = -1; the sent x axis is expected to have Y = +1.
            Assert.Equal(1, (double)xAxis.Attribute("Y"));
            Assert.NotNull(pipe.Element("Movement").Attribute("X"));
            Assert.Equal(3800, (double)root.Element("Connection1").Attribute("Z"));
            // With a single connection point given, only Connection1 is expected in the XML.
            Assert.Null(root.Element("Connection2"));
        }

        [Fact]
        public void ConnectionPointFromAVerticalNormalGetsAnOrthonormalRightHandedFrame()
        {
            // the normal the CAD plug-ins give every steel point
            var input = new InputParameters("2020", "H1", "", 2, new Point(1000, 2000, 3000), new Vector(1, 0, 0),
                new Point(1000, 2000, 2000), new Vector(0, 0, 1), null, null, 219.1, 0, 0, "H", null);

            var orientation = XDocument.Parse(input.ToXml()).Root.Element("Connection1").Element("Orientation");
            // Reads the X, Y and Z attributes of the named axis element, in that order.
            double[] Axis(string name) => new[] { "X", "Y", "Z" }.Select(c => (double)orientation.Element(name).Attribute(c)).ToArray();
            double[] x = Axis("XAxis"), y = Axis("YAxis"), z = Axis("ZAxis");

            Assert.Equal(new double[] { 0, 0, 1 }, x);   // the normal stays the x axis
            // Unit length: the sum of squares must equal 1 to nine decimal places.
            Assert.Equal(1, y.Sum(c => c * c), 9);
            // x · y = 0, so the two axes are perpendicular.
            Assert.Equal(0, x.Zip(y, (a, b) => a * b).Sum(), 9);
            // z compared with the cross product x × y, component by component, which makes the
            // frame right-handed.
            Assert.Equal(new[] { x[1] * y[2] - x[2] * y[1], x[2] * y[0] - x[0] * y[2], x[0] * y[1] - x[1] * y[0] }, z);   // z = x × y
        }

        [Fact]
        public void LicadAnswerBecomesSupportWithKindBottomConnectionAndDrawingNumber()
        {
            // what OleLicadV13_0.CreateSupport and Licad.Run make of LICAD's answer
            var answer = LICADDATA.FromL3dXcontent(L3dxSamples.Static).ToISupport();
            var support = new DRALAVIK.Support.OLE.Support(new SupportX(answer));

            Assert.Equal("430001", support.LicadDrwNo);
            Assert.Equal("MN", support.CatalogKind);
            Assert.Equal("HM-001", support.HangerMarkNo);
            Assert.Equal(4800, support.ColdLoad);
            Assert.Equal(219.1, support.Pipe.Diameter);
            Assert.Equal(new[] { "431220", "660120" }, support.PartList.Select(p => p.PartNo));
            // Only the first part is expected to be marked as the bottom connection.
            Assert.Equal(new[] { 1, 0 }, support.PartList.Select(p => p.BotCon));
            Assert.Equal(new[] { 0, 0 }, support.PartList.Select(p => p.Ori_Bottom));
            Assert.Equal(120, support.PartList[1].Position.Z);

            // a drawing number outside the pattern, or none, gives 0 instead of failing the support
            ((DRALAVIK.Support.Classes.Support)answer).LicadDrwNo = "LI-0815";
            // The same answer object is reused: it is cast to the core Support to change its
            // drawing number, and a new OLE Support is built to read it again.
            Assert.Equal("0", new DRALAVIK.Support.OLE.Support(new SupportX(answer)).LicadDrwNo);
            ((DRALAVIK.Support.Classes.Support)answer).LicadDrwNo = null;
            Assert.Equal("0", new DRALAVIK.Support.OLE.Support(new SupportX(answer)).LicadDrwNo);
        }

        [Fact]
        public void ServerPartKeepsTheFractionOfItsLengthAndTravel()
        {
            // a part object as the LICAD server hands it out, read by name
            var part = new OlePartV10(new { Length = 1234.5, ActTrvl = 12.7 });

            // 1234.5 and 12.7 must come back unchanged, fractions included, not rounded to whole
            // numbers.
            Assert.Equal(1234.5, part.Length);
            Assert.Equal(12.7, part.ActTrvl);
        }

        [Fact]
        public void ProjectConfigurationRoundTripsThroughXml()
        {
            var model = new DRALAVIK.Support.OLE.WPF.Model.ProjectConfigCtrl();
            // The port is set after the project is chosen, and the round trip below expects it on
            // that remote project.
            model.SelectedProject = model.Projects[1];
            model.Port = 3051;

            // The configuration goes to XML and is read back into a new ProjectConfiguration.
            ProjectConfiguration read = model.Data.ToXml().ToProjectConfiguration();

            Assert.Equal(1, read.CurrentEntryID);
            var local = Assert.IsType<LocalProjectInfo>(read.Items[0]);
            Assert.Equal(@"C:\LICADV103PRJDB.FDB", local.Name);
            var remote = Assert.IsType<RemoteProjectInfo>(read.CurrentProject);
            Assert.Equal(Kind.Remote, remote.Location);
            Assert.Equal("DRALAVIK_LICAD", remote.Name);
            Assert.Equal("localhost", remote.Host);
            Assert.Equal(3051, remote.Port);

            var other = new DRALAVIK.Support.OLE.WPF.Model.ProjectConfigCtrl { Data = read };
            // Setting Data is expected to select the very project object from the read
            // configuration, not a copy of it.
            Assert.Same(remote, other.SelectedProject);
            Assert.Equal(3051, other.Port);
        }

        [Fact]
        public void LicadAnswerTakesTheVersionNumberFromTheServersPrefixedVersionText()
        {
            // Licad.Run passes the server's Version answer, e.g. "V 10.2"
            var answer = LICADDATA.FromL3dXcontent(L3dxSamples.Static).ToISupport();
            var support = new DRALAVIK.Support.OLE.Support("2020", "V10", "V 10.2", new SupportX(answer));

            // The prefixed text "V 10.2", with its space, is expected to give major 10 and minor
            // 2.
            Assert.Equal(new DRALAVIK.Support.Classes.Version(10, 2), support.LicadVersionNumber);
            // This constructor is expected to give the same drawing number as the one-argument
            // constructor.
            Assert.Equal("430001", support.LicadDrwNo);
        }
    }
}
