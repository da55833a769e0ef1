/*
 * Runs steps of the BricsCAD plug-in, reached through the extern alias bricscadplugin, against the
 * document the host reports as active, which every test here shares. A test that changes that
 * drawing's state, such as the UCS, restores it in a finally block. Where a prompt is expected,
 * console input and output are swapped for strings and put back afterwards. AddSupport builds
 * block references carrying support data for the erase and pick tests. Other tests cover layer
 * creation by Flat2D, project settings kept in the drawing, unit scaling, a jig under a raised
 * UCS, a queued zoom command and block reuse.
 */
extern alias bricscadplugin;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bricscad.ApplicationServices;
using DRALAVIK.BricsCAD.Painter;
using DRALAVIK.BricsCAD.Painter.Interface2D;
using DRALAVIK.Support.OLE.Project;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Xunit;
using BcPlugin = bricscadplugin::DRALAVIK.BricsCAD.Plugin;

namespace DRALAVIK.Tests.BricsCAD
{
    /// <summary>
    /// The plug-in's start (user settings with a WPF message box) and its dialogs cannot run under Mono; these tests
    /// drive the steps beneath them against the drawing the BricsCAD stand-in opens at start.
    /// </summary>
    public class BricsCadPluginTests
    {
        /// <summary>
        /// Read on every access, so each use sees whichever document is active at that moment.
        /// </summary>
        private static Document Doc => Application.DocumentManager.MdiActiveDocument;

        [Fact]
        public void Erasing_a_support_made_by_LICAD_records_its_hanger_mark_for_LICAD()
        {
            var db = Doc.Database;
            // Created before either support is erased, so both erases happen while it is
            // listening.
            var events = new BcPlugin.AppExtension.ObjectEventManager(db);
            ObjectId licadSupport, importedSupport;
            using (var dba = BcPlugin.DatabaseAccess.Create(Doc, false))
            {
                // The two supports differ only in the generator tag: LICAD_OLE here, the plug-in's
                // own name on the next line.
                licadSupport = AddSupport(dba, "H-1", "LICAD_OLE");
                importedSupport = AddSupport(dba, "H-2", "DRALAVIK.BricsCAD.Plugin");
            }

            using (var dba = BcPlugin.DatabaseAccess.Create(Doc, false))
            {
                dba.GetObject(licadSupport, OpenMode.ForWrite).Erase();
                dba.GetObject(importedSupport, OpenMode.ForWrite).Erase();
            }
            // Stopped before the list is read, so nothing more is recorded.
            events.DisableEventHandling();

            // Only the LICAD_OLE support is recorded, keyed by its id with hanger mark H-1; the
            // one tagged with the plug-in's name is not.
            var recorded = Assert.Single(events.DeletedSupports);
            Assert.Equal(licadSupport, recorded.Key);
            Assert.Equal("H-1", recorded.Value);
        }

        [Fact]
        public void LICADmod_picks_a_support_by_the_data_the_plug_in_wrote()
        {
            ObjectId support;
            using (var dba = BcPlugin.DatabaseAccess.Create(Doc, false))
                support = AddSupport(dba, "H-3", "LICAD_OLE");
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            var commandLine = new StringWriter();
            // The id's text is stripped of its surrounding parentheses before it is typed as the
            // answer.
            Console.SetIn(new StringReader(support.ToString().Trim('(', ')') + Environment.NewLine));   // the pick; then no pipe point
            Console.SetOut(commandLine);
            try
            {
                // Passed by reference, so CreateSupport can hand a different number back.
                int configNo = -1;   // LICADmod
                BcPlugin.LICAD.CreateSupport(ref configNo);
            }
            finally
            {
                // Restored in finally, so a failing call does not leave the console redirected for
                // later tests.
                Console.SetIn(input);
                Console.SetOut(output);
            }

            // Success is judged from the confirmation message in the captured output.
            Assert.Contains(DRALAVIK.BricsCAD.Plugin.Properties.Resources.DRALAVIKSupportSelectedOk, commandLine.ToString());
        }

        private static ObjectId AddSupport(BcPlugin.DatabaseAccess dba, string hangerMark, string generatedBy)
        {
            // Opened for write because a new block record is added to the table.
            var bt = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite);
            var btr = new BlockTableRecord { Name = "Support_" + hangerMark };
            var btrId = bt.Add(btr);
            // The reference, not the block record, receives the support data; it is placed at the
            // origin.
            var reference = new BlockReference(Point3d.Origin, btrId);
            dba.AppendEntityToModelSpace(reference);
            dba.AddNewlyCreatedDBObject(reference, true);
            var support = new DRALAVIK.Support.Classes.Support { HangerMarkNo = hangerMark };
            // The generator string is what separates recorded from unrecorded supports in the
            // erase test.
            Assert.True(BcPlugin.XData.AddSupportData(reference, dba, BcPlugin.XData.AppName_Support, support, generatedBy));
            // The reference's id is returned, and that is what the tests erase or pick.
            return reference.ObjectId;
        }

        /// <summary>2-D settings as the plug-in's settings file gives them, with parts on their own layer.</summary>
        private sealed class PartLayerSettings : ISettings2D
        {
            /// <summary>
            /// Layers are used, with parts on DRALAVIK_2D_Parts; centre and help lines stay on the
            /// current layer.
            /// </summary>
            public bool UseLayer => true;
            public LineColor PartColor => LineColor.White;
            public LineType PartLineType => LineType.Solid;
            public string PartLayerName => "DRALAVIK_2D_Parts";
            public bool PartUseActualLayer => false;
            public LineColor CenterLineColor => LineColor.White;
            public LineType CenterLineLineType => LineType.Solid;
            public string CenterlineLayerName => string.Empty;
            public bool CenterlineUseActualLayer => true;
            public LineColor HelpLineColor => LineColor.White;
            public LineType HelpLineLineType => LineType.Solid;
            public string HelplineLayerName => string.Empty;
            public bool HelplineUseActualLayer => true;
        }

        [Fact]
        public void Front_view_of_a_part_is_its_outline_on_the_part_layer_which_is_created_in_the_drawing()
        {
            var drawing = Doc;   // the host has its drawing open before the plug-in draws
            // Set before MakeFlat, which reads its layer choices from these settings.
            Settings2D.Init(new PartLayerSettings());
            using var box = new Solid3d();
            // Of the 10 by 20 by 30 sizes, only the 10 along X and the 30 along Z show in a front
            // view.
            box.CreateBox(10, 20, 30);
            var lines = new List<Entity>();

            using (var flat = new Flat2D())
                flat.MakeFlat(box, Flat2D.Projection.Front, in lines);

            // the front view looks along +Y: model X stays X and model Z becomes Y
            var points = lines.OfType<Line>().SelectMany(l => new[] { l.StartPoint, l.EndPoint }).ToList();
            // The X span equals the box's X size of 10, within 6 decimal places.
            Assert.Equal(10, points.Max(p => p.X) - points.Min(p => p.X), 6);
            // The Y span equals the box's Z size of 30.
            Assert.Equal(30, points.Max(p => p.Y) - points.Min(p => p.Y), 6);
            Assert.All(lines, l => Assert.Equal("DRALAVIK_2D_Parts", l.Layer));
            // A fresh access opened after Flat2D is disposed checks that the layer now exists in
            // the drawing.
            using (var dba = BcPlugin.DatabaseAccess.Create(drawing, true))
                Assert.True(((LayerTable)dba.GetObject(dba.Database.LayerTableId, OpenMode.ForRead)).Has("DRALAVIK_2D_Parts"));
        }

        [Fact]
        public void Project_configuration_is_kept_in_the_drawing()
        {
            // Two Local entries with IDs 0 and 1; the configuration below selects entry 1, Plant
            // B.
            var items = new List<ProjectInfo> { new ProjectInfo(Kind.Local, 0) { Name = "Plant A" }, new ProjectInfo(Kind.Local, 1) { Name = "Plant B" } };

            new BcPlugin.DrawingSettings(Doc).ProjectConfiguration = new ProjectConfiguration(1, items);
            // Read through a new DrawingSettings instance, so the values come back from the
            // drawing.
            var read = new BcPlugin.DrawingSettings(Doc).ProjectConfiguration;

            Assert.Equal(1, read.CurrentEntryID);
            // The items come back in the order they were stored.
            Assert.Equal(new[] { "Plant A", "Plant B" }, read.Items.Select(i => i.Name));
            Assert.Equal("Plant B", read.CurrentProject.Name);
        }

        [Theory]
        [InlineData(UnitsValue.Millimeters, 1.0)]
        [InlineData(UnitsValue.Meters, 0.001)]
        [InlineData(UnitsValue.Microns, 1000.0)]
        [InlineData(UnitsValue.Nanometers, 1000000.0)]
        public void Millimetres_are_scaled_to_the_drawing_units(UnitsValue units, double factor)
        {
            // A database not tied to a document, with only INSUNITS set.
            using var db = new Database(true, true) { Insunits = units };
            // UseMeasurement is static, so it is saved here and restored in finally to keep other
            // tests unaffected.
            var useMeasurement = bricscadplugin::UnitConverter.UseMeasurement;
            bricscadplugin::UnitConverter.UseMeasurement = false;   // scale by INSUNITS
            try
            {
                // The factor is drawing units per millimetre: 1 mm is 0.001 m, 1000 microns or
                // 1000000 nanometres.
                Assert.Equal(factor, bricscadplugin::UnitConverter.MM2AcadUnits(db), 9);
            }
            finally
            {
                bricscadplugin::UnitConverter.UseMeasurement = useMeasurement;
            }
        }

        [Fact]
        public void Top_point_of_a_trapeze_support_is_picked_above_the_pipe_in_a_raised_UCS()
        {
            Point3d top;
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            using (var dba = BcPlugin.DatabaseAccess.Create(Doc, false))
            {
                // The viewport's UCS is saved, replaced with one raised to Z 1000 and restored in
                // finally, since the drawing is shared.
                var viewport = (ViewportTableRecord)dba.GetObject(Doc.Editor.ActiveViewportId, OpenMode.ForWrite);
                var ucs = viewport.Ucs;
                viewport.Ucs = new CoordinateSystem3d(new Point3d(0, 0, 1000), Vector3d.XAxis, Vector3d.YAxis);
                Console.SetIn(new StringReader("200,300,1600" + Environment.NewLine));   // 1500 above the pipe centre
                // Prompts go to a discarded writer, since the test does not check them.
                Console.SetOut(new StringWriter());
                try
                {
                    // The jig starts from point (200, 300, 100) on a pipe along X.
                    var jig = new BcPlugin.Jig.ConPointTopCenter_Conf5(5, "H", Doc, Doc.Editor, dba, new Point3d(200, 300, 100), Vector3d.XAxis,
                                                                        300, Matrix3d.Identity, 0, 1000, 0, 10000);
                    Assert.True(jig.StartJig());
                    top = jig.TopCenterPoint;
                }
                finally
                {
                    Console.SetIn(input);
                    Console.SetOut(output);
                    viewport.Ucs = ucs;
                }
            }

            // The top keeps world Z 1600 as typed; it is not shifted by the UCS origin at 1000,
            // which would give 2600.
            Assert.Equal(new Point3d(200, 300, 1600), top);
        }

        [Fact]
        public void Zoom_to_a_support_sends_its_extents_in_the_current_UCS()
        {
            // The current UCS is saved, shifted 1000 along X for the call and restored in finally.
            var ucs = Doc.Editor.CurrentUserCoordinateSystem;
            Doc.Editor.CurrentUserCoordinateSystem = Matrix3d.Displacement(new Vector3d(1000, 0, 0));
            // Emptied first so the zoom is the only command queued afterwards.
            Doc.Pending.Clear();
            try
            {
                // Worked through: the min corner 0 grows to -100 and becomes UCS X -1100; the max
                // corner 10 grows to 110 and becomes UCS X -890; Y and Z are not shifted.
                BcPlugin.ZoomExtensions.ZoomTo(new Extents3d(Point3d.Origin, new Point3d(10, 10, 10)));
            }
            finally
            {
                Doc.Editor.CurrentUserCoordinateSystem = ucs;
            }

            // the extents grow by 100 on every side; world X 0 lies at UCS X -1000
            Assert.Equal("_.ZOOM _W -1100,-100,-100 -890,110,110 ", Doc.Pending.Dequeue());
        }

        [Fact]
        public void A_part_placed_again_reuses_its_block_when_the_drawing_holds_an_erased_block()
        {
            // Leaves an erased block record in the block table before any part is placed.
            using (var dba = BcPlugin.DatabaseAccess.Create(Doc, false))
            {
                var bt = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForWrite);
                var deletedSupport = new BlockTableRecord { Name = "Support_deleted" };
                bt.Add(deletedSupport);
                dba.AddNewlyCreatedDBObject(deletedSupport, true);
                deletedSupport.Erase();
            }
            // AddEntityToModelSpace is not public, so it is fetched by reflection; the argument
            // array must follow its parameter order: access, entities, position and part info.
            var place = typeof(BcPlugin.BlockGroupUtils).GetMethod("AddEntityToModelSpace", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            var info = new BcPlugin.PartInfo("P-REUSED") { E = 100 };

            // The same part info is placed twice, each time inside its own database access.
            for (int i = 0; i < 2; i++)
                using (var dba = BcPlugin.DatabaseAccess.Create(Doc, false))
                    place.Invoke(null, new object[] { dba, new Entity[] { new Line(Point3d.Origin, new Point3d(10, 0, 0)), new Line(Point3d.Origin, new Point3d(0, 10, 0)) }, Point3d.Origin, info });

            using (var dba = BcPlugin.DatabaseAccess.Create(Doc, true))
            {
                var bt = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForRead);
                // The block is found under the name the plug-in builds from the part info, made
                // valid in the same way.
                var block = (BlockTableRecord)dba.GetObject(bt[BcPlugin.BlockGroupUtils.MakeBlockNameValid(BcPlugin.BlockGroupUtils.CreateBlockName(info))], OpenMode.ForRead);
                // Two references to one block show that the second placement reused the first
                // block rather than creating another.
                Assert.Equal(2, block.GetBlockReferenceIds(true, false).Count);
            }
        }
    }
}
