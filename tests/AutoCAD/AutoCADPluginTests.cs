/*
 * Runs the AutoCAD plug-in against a Plant 3D project built in a new temporary folder. The
 * constructor creates the folder, makes a project with a Piping part current, opens a drawing
 * inside that folder and sends the editor's output to a string, so tests can search what the
 * plug-in wrote on the command line. Dispose undoes these steps and puts back the editor reader
 * and writer captured when the fields were set. Tests drive commands, jigs, drawing settings,
 * extended data and block placement through that open drawing, and type their answers to prompts
 * through Editor.Input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using DRALAVIK.AutoCAD.Painter;
using AcPainter = DRALAVIK.AutoCAD.Painter;
using DRALAVIK.AutoCAD.Plugin;
using DRALAVIK.AutoCAD.Plugin.AppExtension;
using DRALAVIK.Support.OLE.Project;
using Dravarix.Dralavik.Constructor;
using Xunit;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;

namespace DRALAVIK.Tests.AutoCAD
{
    /// <summary>
    /// The AutoCAD plug-in as the host runs it: a drawing of a Plant 3D project open,
    /// the command line read from and written to strings.
    /// </summary>
    public class AutoCADPluginTests : IDisposable
    {
        /// <summary>
        /// A unique folder for each test class instance; xUnit builds a new instance for every
        /// test, so no two tests share a project or a drawing.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "acad-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured as the fields are set, before the constructor replaces the output, so Dispose
        /// restores whatever reader and writer the editor had before.
        /// </summary>
        readonly TextReader input = Editor.Input;
        readonly TextWriter output = Editor.Output;
        /// <summary>
        /// Collects everything the plug-in writes to the command line during one test; assertions
        /// search its text.
        /// </summary>
        readonly StringWriter commandLine = new StringWriter();
        readonly Document doc;

        public AutoCADPluginTests()
        {
            // The folder must exist before the project and the drawing are placed in it.
            Directory.CreateDirectory(folder);
            var project = new PlantProject(folder);
            project.ProjectParts["Piping"] = new PipingProject();
            PlantApplication.CurrentProject = project;
            // The drawing lies inside the project folder, which is why the project check passes at
            // the end of the first test.
            doc = AcadApp.DocumentManager.Open(Path.Combine(folder, "Plant.dwg"), false);
            // Redirected last, so anything written while the drawing opens goes to the previous
            // writer and not into commandLine.
            Editor.Output = commandLine;
        }

        public void Dispose()
        {
            Editor.Input = input;
            Editor.Output = output;
            // The project is cleared and the drawing closed before the folder is deleted; any
            // exception from the delete is swallowed, so cleanup cannot fail a test.
            PlantApplication.CurrentProject = null;
            AcadApp.DocumentManager.Close(doc);
            try { Directory.Delete(folder, true); } catch { }
        }

        [Fact]
        public void CommandsStopOnADrawingOutsideThePlantProject()
        {
            // This drawing lies in the temp folder itself rather than in the project folder, and
            // the check runs while it is open.
            var other = AcadApp.DocumentManager.Open(Path.Combine(Path.GetTempPath(), "elsewhere.dwg"), false);
            try
            {
                Assert.False(new Commands().IsCurrentDwgIsPlant3D());
                // A refused drawing is also reported on the command line, using the plug-in's
                // resource text.
                Assert.Contains(DRALAVIK.AutoCAD.Plugin.Properties.Resources.Licad4Plant3DTheCurrentDwgFilesIsnTPartOfT, commandLine.ToString());
            }
            finally
            {
                AcadApp.DocumentManager.Close(other);
            }
            // Once the other drawing is closed, the same check passes for the project drawing.
            Assert.True(new Commands().IsCurrentDwgIsPlant3D());
        }

        [Fact]
        public void CancellingTheL3DPathNamesTheCancelledCommand()
        {
            // Empty input ends the first prompt at once, as a user cancel does; the message names
            // the command by its command-line name -L3DIMP.
            Editor.Input = new StringReader("");
            new Commands().lise_L3DimportNoGui();
            Assert.Contains("Command canceled:«-L3DIMP»", commandLine.ToString());
        }

        [Fact]
        public void ProjectConfigurationIsStoredInTheDrawing()
        {
            // Two entries with IDs 1 and 2; CurrentEntryID 2 selects the one named B.
            var config = new ProjectConfiguration { CurrentEntryID = 2, Items = new List<ProjectInfo> { new LocalProjectInfo(1) { Name = "A" }, new LocalProjectInfo(2) { Name = "B" } } };
            new DrawingSettings(doc).ProjectConfiguration = config;

            // A new DrawingSettings instance reads the values back, so they must have been stored
            // in the drawing and not kept in the first instance.
            var read = new DrawingSettings(doc).ProjectConfiguration;

            Assert.Equal("B", ((ProjectInfo)read.CurrentProject).Name);
            Assert.Equal(2, read.Items.Count);
        }

        [Fact]
        public void FlatViewOfASolidPutsItsVisibleEdgesOnThePartLayer()
        {
            // Settings2D is set before MakeFlat, which takes its layer choices from it: here a
            // named part layer instead of the current layer.
            AcPainter.Settings2D.Init(new PartLayer { PartLayerName = "DRALAVIK_2D" });
            using var box = new Solid3d();
            // A 100 by 50 by 20 box, so the front projection has edges to produce.
            box.CreateBox(100, 50, 20);
            var edges = new List<Entity>();

            using (var flat = new Flat2D())
                flat.MakeFlat(box, Flat2D.Projection.Front, edges);

            Assert.NotEmpty(edges);
            Assert.All(edges, e => Assert.Equal("DRALAVIK_2D", e.Layer));
            // The layer the edges need was created in the drawing for good.
            using var tr = doc.Database.TransactionManager.StartTransaction();
            Assert.True(((LayerTable)tr.GetObject(doc.Database.LayerTableId, OpenMode.ForRead)).Has("DRALAVIK_2D"));
        }

        [Fact]
        public void ErasingASupportBuiltByLicadIsRecordedForLicad()
        {
            // The event manager is created before the erase so it is listening when the support is
            // removed; DisableEventHandling below stops it before the result is read.
            var events = new ObjectEventManager(doc.Database);
            ObjectId supportId;
            using (var dba = DatabaseAccess.Create(doc, false))
            {
                var blocks = (BlockTable)dba.GetObject(doc.Database.BlockTableId, OpenMode.ForWrite);
                // The symbol name carries the same hanger mark H1 that is stored in the support
                // data.
                var symbol = new BlockTableRecord { Name = "Licad4Plant3D_H1" };
                blocks.Add(symbol);
                dba.AddNewlyCreatedDBObject(symbol, true);
                var data = new Support.Classes.Support { HangerMarkNo = "H1", Height = 400, Pipe = new Support.Classes.Pipe(219.1, new Support.Classes.Point(0, 0, 0), new Support.Classes.Vector(1, 0, 0)) };
                // The data is tagged with LICAD_OLE as its generator; the assertion expects this
                // support to appear in the deletion record.
                Assert.True(symbol.AddSupportData(dba, XData.AppName_Support, data, "LICAD_OLE"));
                // The entity points to the symbol block that holds the support data.
                var support = new DRALAVIK.AutoCAD.Plugin.SupportClasses.DRALAVIK_Support { SymbolId = symbol.ObjectId };
                supportId = dba.AppendEntityToModelSpace(support);
                dba.AddNewlyCreatedDBObject(support, true);
                dba.Commit();
            }

            using (var dba = DatabaseAccess.Create(doc, false))
            {
                // The erase runs in its own committed transaction, after the support was committed
                // in an earlier one.
                dba.GetObject(supportId, OpenMode.ForWrite).Erase();
                dba.Commit();
            }
            events.DisableEventHandling();

            // Exactly one entry is expected: the erased entity's id paired with hanger mark H1.
            Assert.Equal(new[] { new KeyValuePair<ObjectId, string>(supportId, "H1") }, events.DeletedSupports);
        }

        [Fact]
        public void AnExistingPartBlockMatchesOnlyTheSamePartData()
        {
            using var dba = DatabaseAccess.Create(doc, false);
            var blocks = (BlockTable)dba.GetObject(doc.Database.BlockTableId, OpenMode.ForWrite);
            var block = new BlockTableRecord { Name = "451220" };
            blocks.Add(block);
            dba.AddNewlyCreatedDBObject(block, true);
            // The part data is written as extended data on the block itself.
            block.AddDralavikPartInfo(dba, new PartInfo("451220") { E = 100, L = 250, Index = 1 });

            // Each call compares the block against newly built extended data: the same E, L and
            // Index match, while changing only L from 250 to 300 is enough to make them differ.
            Assert.True(block.HasSameDralavikPartInfo(dba, XData.CreateXData(dba, new PartInfo("451220") { E = 100, L = 250, Index = 1 })));
            Assert.False(block.HasSameDralavikPartInfo(dba, XData.CreateXData(dba, new PartInfo("451220") { E = 100, L = 300, Index = 1 })));
        }

        [Fact]
        public void APartPlacedIn3DBecomesABlockCarryingItsPartData()
        {
            // The settings loader holds a WPF message box, which Mono cannot compile: the defaults it gives without a
            // file (part as block on) are put in its place.
            typeof(Settings).GetField("_XmlSettings", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Settings.Instance, new XmlPluginSettings());
            // LIPART3D's last step: the solid of a catalogue part, placed, with its part data (no 2-D projection).
            var part = Constructor.Types.SelectMany(t => t.Parts).Single(p => p.Caption == "364615");
            // The solid is a plain box; the part's caption and parameters come from catalogue
            // entry 364615 through PartInfo.
            var solid = new Solid3d();
            solid.CreateBox(100, 50, 425);
            using (var dba = DatabaseAccess.Create(doc, false))
                BlockGroupUtils.AddEntityToModelSpace(dba, new[] { solid }, new Point3d(1, 2, 3), new PartInfo(part.Caption, part.Parameters));

            // A plain transaction reads the result after the plug-in's own database access has
            // been disposed.
            using var tr = doc.Database.TransactionManager.StartTransaction();
            var modelSpace = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
            // Model space must hold exactly one object, and it must be a block reference.
            var reference = Assert.IsType<BlockReference>(tr.GetObject(Assert.Single(modelSpace), OpenMode.ForRead));
            var block = (BlockTableRecord)tr.GetObject(reference.BlockTableRecord, OpenMode.ForRead);
            Assert.Equal("DRALAVIK_364615_E425", block.Name);
            // The block's attribute definitions keyed by tag; BlockType PART marks it as a part
            // block.
            var attributes = block.Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<AttributeDefinition>().ToDictionary(a => a.Tag, a => a.TextString);
            Assert.Equal(("PART", "364615", "425", ""), (attributes["BlockType"], attributes["PartNo"], attributes["E"], attributes["TwoD"]));
        }

        [Fact]
        public void TheTrapezeTopPointUnderARaisedUcsKeepsThePickedHeight()
        {
            // The active viewport's UCS is raised to Z 1000 while the jig runs.
            using var dba = DatabaseAccess.Create(doc, false);
            ((ViewportTableRecord)dba.GetObject(doc.Editor.ActiveViewportId, OpenMode.ForWrite)).Ucs =
                new CoordinateSystem3d(new Point3d(0, 0, 1000), Vector3d.XAxis, Vector3d.YAxis);
            // The typed pick; the expected result keeps only its height.
            Editor.Input = new StringReader("300,0,500");
            // The jig is built around point (10, 20, 0) with X as direction and an identity
            // transform.
            var jig = new DRALAVIK.AutoCAD.Plugin.Jig.ConPointTopCenter_Conf5(5, "H", doc, doc.Editor, dba, new Point3d(10, 20, 0), Vector3d.XAxis, 100, Matrix3d.Identity, 100, 600, 100, 10000);

            Assert.True(jig.StartJig());
            // X 10 and Y 20 come from the base point and Z 500 from the typed point; the UCS
            // origin at Z 1000 is not added to it.
            Assert.Equal(new Point3d(10, 20, 500), jig.TopCenterPoint);
        }

        [Fact]
        public void AVerticalPipeCenterAcceptsOnlyConfigurationsFourAndFive()
        {
            // Free placement with configuration 2: the user switches to a vertical pipe, picks a point (refused),
            // then takes configuration 4 and picks again.
            Editor.Input = new StringReader("Vertical\n100,0,0\n4\n100,0,0\n");
            using var dba = DatabaseAccess.Create(doc, false);
            // The jig starts with configuration 2 and no pipe object.
            var jig = new DRALAVIK.AutoCAD.Plugin.Jig.PipeCenter(2, doc, doc.Editor, dba, ObjectId.Null);

            // StartJig returns 0 here, and the jig ends on configuration 4 rather than the 2 it
            // started with.
            Assert.Equal(0, jig.StartJig());
            Assert.Equal(4, jig.ConfigNo);
        }

        [Fact]
        public void ASupportDraggedOntoAVerticalPipeKeepsItsShape()
        {
            ObjectId pipeId;
            using (var dba = DatabaseAccess.Create(doc, false))
            {
                // A vertical pipe running from the origin up 1000 along Z.
                var pipe = new Autodesk.ProcessPower.PnP3dObjects.Pipe { StartPoint = new Point3d(0, 0, 0), EndPoint = new Point3d(0, 0, 1000) };
                pipeId = dba.AppendEntityToModelSpace(pipe);
                dba.AddNewlyCreatedDBObject(pipe, true);
                dba.Commit();
            }
            var solid = new Solid3d();
            solid.CreateBox(100, 50, 20);
            // The support data gives a pipe along X, but the pipe it is dragged onto is vertical.
            var support = new Support.Classes.Support { HangerMarkNo = "H1", Pipe = new Support.Classes.Pipe(219.1, new Support.Classes.Point(0, 0, 0), new Support.Classes.Vector(1, 0, 0)) };

            using (var dba = DatabaseAccess.Create(doc, true))
            {
                var jig = new DRALAVIK.AutoCAD.Plugin.Jig.DralavikSupportJig(solid, support, Point3d.Origin, pipeId, dba);
                var extents = jig.Entity.GeometricExtents;
                // The sizes are rounded to 6 places and sorted, so the check holds whichever axis
                // each size ends up on.
                var size = extents.MaxPoint - extents.MinPoint;
                // The box is turned onto the pipe's frame, not flattened: its three sizes stay.
                Assert.Equal(new[] { 20.0, 50.0, 100.0 }, new[] { size.X, size.Y, size.Z }.Select(d => Math.Round(d, 6)).OrderBy(d => d));
            }
        }

        /// <summary>2-D settings that put the part lines on their own layer.</summary>
        class PartLayer : AcPainter.ISettings2D
        {
            /// <summary>
            /// Layers are used, with parts on the named layer rather than the current one; centre
            /// and help lines stay on the current layer and leave their names empty.
            /// </summary>
            public bool UseLayer => true;
            public AcPainter.Interface2D.LineColor PartColor => default;
            public AcPainter.Interface2D.LineType PartLineType => default;
            /// <summary>
            /// Settable, so a test chooses the part layer name.
            /// </summary>
            public string PartLayerName { get; set; }
            public bool PartUseActualLayer => false;
            public AcPainter.Interface2D.LineColor CenterLineColor => default;
            public AcPainter.Interface2D.LineType CenterLineLineType => default;
            public string CenterlineLayerName => string.Empty;
            public bool CenterlineUseActualLayer => true;
            public AcPainter.Interface2D.LineColor HelpLineColor => default;
            public AcPainter.Interface2D.LineType HelpLineLineType => default;
            public string HelplineLayerName => string.Empty;
            public bool HelplineUseActualLayer => true;
        }
    }
}
