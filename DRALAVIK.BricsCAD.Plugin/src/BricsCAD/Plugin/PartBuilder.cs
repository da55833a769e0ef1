/*
 * Turns catalog parts into drawing geometry in three ways: a placed 3D solid, a placed 2D
 * projection, or a 3D solid saved to a separate DWG file. Each route builds a construction for the
 * part and paints it with a BricsCAD builder. Beforehand it subscribes its own handler to the
 * painter's NewSolid event. The handler scales each solid from millimetres to drawing units and
 * adds it to model space. The public method and its handler share state through instance members:
 * SelectedPart, CurrentPartInfo, Projection and, for export, Database. These are set before Paint
 * and cleared afterwards, so the handlers can only rely on them while Paint is running.
 */
using Bricscad.ApplicationServices;
using BricscadApplication = Bricscad.ApplicationServices.Application;
using Bricscad.EditorInput;
using Dravarix.Dralavik.Constructor;
using Dravarix.Dralavik.Constructor.SingleParts;
using DRALAVIK.BricsCAD.Plugin.Jig;
using DRALAVIK.BricsCAD.Plugin.Properties;
using DRALAVIK.Painter;
using static DRALAVIK.Plugin.Dialogs;
using DRALAVIK.Plugin.Utilities;
using DRALAVIK.Support.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Document = Bricscad.ApplicationServices.Document;

namespace DRALAVIK.BricsCAD.Plugin
{
    public class PartBuilder
    {
        #region singelton
        /// <summary>
        /// The single instance is created on first access of Instance; the private constructor
        /// leaves no other way to create one.
        /// </summary>
        private static PartBuilder instance;
        public static PartBuilder Instance
        {
            get
            {
                if (instance == null) instance = new PartBuilder();
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// Holds the part description for the paint in progress; the handlers pass it to the
        /// model-space insert, and it is reset to null after each run.
        /// </summary>
        private PartInfo CurrentPartInfo { get; set; } = null;
        private Products.Model.CatalogItemInfo SelectedPart { get; set; } = null;
        /// <summary>
        /// Read by the 2D handler; unlike the other fields it is not cleared after a run and keeps
        /// the last projection used.
        /// </summary>
        private Products.Views.Projection2D Projection = Products.Views.Projection2D.Undefined;
        /// <summary>
        /// Non-null only while Export runs; the export handler scales and writes into this database
        /// instead of the active document.
        /// </summary>
        private Teigha.DatabaseServices.Database Database { get; set; } = null;

        private PartBuilder()
        {
        }

        /// <summary>
        /// Paints the part and lets the user place each resulting solid with a jig. Failures are
        /// shown with the application version and part name, and a null part is reported as
        /// "nothing".
        /// </summary>
        public void Insert3D(Products.Model.CatalogItemInfo selectedPart, IEnumerable<IParameter> parameters)
        {
            try
            {
                SelectedPart = selectedPart;

                // construct
                var construction = Constructor.GetConstructionFor(selectedPart.DralavikPart, parameters);

                // create part info
                var pi = new PartInfo(SelectedPart.Name, parameters);
                CurrentPartInfo = pi;

                // paint
                var painter = DRALAVIK.Painter.Painter.Create(new DRALAVIK.BricsCAD.Painter.Builder());
                painter.CurrentConstructionName = pi.ToString();
                // The handler is attached before Paint so that solids produced while painting
                // reach it with SelectedPart and CurrentPartInfo already set.
                painter.NewSolid += InsertNewSolid3d;
                construction.Paint(painter);
            }
            catch (System.Exception e)
            {
                string methodName = "Insert Part";
                string Msg = "=========================================================================" + GlobalConsts.CRLF
                    + string.Format("AutoCAD version information: {0}{1}{1}", BricscadApplication.Version, GlobalConsts.CRLF)
                    + "DRALAVIK plugin function \"" + methodName + "\" " + "Selected part number is: " + (selectedPart?.Name ?? "nothing") + GlobalConsts.CRLF
                    + "=========================================================================" + GlobalConsts.CRLF;

                GlobalFunctions.ShowExceptionMessage(Msg, e);
            }
            finally
            {
                // Clearing the shared state in finally keeps a later paint from seeing this part's
                // name or info.
                SelectedPart = null;
                CurrentPartInfo = null;
            }
        }

        private void InsertNewSolid3d(DRALAVIK.Painter.Solid solid)
        {
            var s3d = solid.Element as Painter.Graphic;

            // The previous override cursor is saved so it can be restored after the user finishes
            // placing the part.
            var cursor = System.Windows.Input.Mouse.OverrideCursor;
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            // adjust to DrawingUnit setting
            double Scaling = UnitConverter.MM2AcadUnits(BricscadApplication.DocumentManager.MdiActiveDocument.Database);
            // Scaling is about the origin; with a factor of 0.001, for example, a 250 mm length
            // becomes 0.25 drawing units.
            s3d.TransformBy(Teigha.Geometry.Matrix3d.Scaling(Scaling, Teigha.Geometry.Point3d.Origin));

            // The jig starts at the origin, and the solid is added to model space only when the
            // drag ends with OK, at the position the jig reports.
            var Jig = new DralavikPartJig(s3d, SelectedPart.Name, Teigha.Geometry.Point3d.Origin);
            PromptResult result = BricscadApplication.DocumentManager.MdiActiveDocument.Editor.Drag(Jig);

            if (result.Status == PromptStatus.OK)
            {
                Teigha.Geometry.Point3d position = Jig.GetPosition();

                Document doc = BricscadApplication.DocumentManager.MdiActiveDocument;
                using (DatabaseAccess da = DatabaseAccess.Create(doc, false))
                {
                    BlockGroupUtils.AddEntityToModelSpace(da, new[] { s3d }, position, CurrentPartInfo);
                    doc.Editor.Regen();
                }
            }

            System.Windows.Input.Mouse.OverrideCursor = cursor;
        }

        /// <summary>
        /// Works like Insert3D but also records the requested projection, which the 2D handler uses
        /// to flatten each solid.
        /// </summary>
        public void Insert2D(Products.Model.CatalogItemInfo selectedPart, IEnumerable<IParameter> parameters, Products.Views.Projection2D projection)
        {
            try
            {
                SelectedPart = selectedPart;
                Projection = projection; 

                // construct
                var construction = Constructor.GetConstructionFor(selectedPart.DralavikPart, parameters);

                // create part info
                var pi = new PartInfo(SelectedPart.Name, parameters);
                CurrentPartInfo = pi;

                // paint 3D
                var painter = DRALAVIK.Painter.Painter.Create(new DRALAVIK.BricsCAD.Painter.Builder());
                painter.CurrentConstructionName = pi.ToString();
                painter.NewSolid += InsertNewSolid2d;
                construction.Paint(painter);
            }
            catch (System.Exception e)
            {
                string methodName = "Insert Part 2D (a)";
                string Msg = "=========================================================================" + GlobalConsts.CRLF
                    + string.Format("AutoCAD version information: {0}{1}{1}", BricscadApplication.Version, GlobalConsts.CRLF)
                    + "DRALAVIK plugin function \"" + methodName + "\" " + "Selected part number is: " + (selectedPart?.Name ?? "nothing") + GlobalConsts.CRLF
                    + "=========================================================================" + GlobalConsts.CRLF;

                GlobalFunctions.ShowExceptionMessage(Msg, e);
            }
            finally
            {
                SelectedPart = null;
                CurrentPartInfo = null;
            }
        }

        /// <summary>
        /// Scales each painted solid, projects it into 2D entities, and lets the user place those
        /// entities; the 3D solid itself is never inserted. Errors are reported with the part name,
        /// and the cursor is restored on both paths.
        /// </summary>
        private void InsertNewSolid2d(DRALAVIK.Painter.Solid solid)
        {
            var cursor = System.Windows.Input.Mouse.OverrideCursor;
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            try
            {
                // The using block disposes the scaled 3D graphic once its 2D entities have been
                // made and placed.
                using (var s3d = (solid.Element as Painter.Graphic))
                {
                    // adjust to DrawingUnit setting
                    var doc = BricscadApplication.DocumentManager.MdiActiveDocument;
                    double Scaling = UnitConverter.MM2AcadUnits(doc.Database);
                    var scaleMat = Teigha.Geometry.Matrix3d.Scaling(Scaling, Teigha.Geometry.Point3d.Origin);
                    s3d.TransformBy(scaleMat);

                    // initialize the part info with the projection
                    CurrentPartInfo.TwoD = Projection.ToString().ToUpperInvariant();

                    List<Teigha.DatabaseServices.Entity> entities2d = new List<Teigha.DatabaseServices.Entity>();

                    // project from 3D to 2D
                    using (var flat = new DRALAVIK.BricsCAD.Painter.Flat2D())
                        flat.MakeFlat(s3d, Projection.ToFlat2D(), ref entities2d);

                    var Jig = new DralavikPart2DJig(entities2d, SelectedPart.Name, Teigha.Geometry.Point3d.Origin);
                    PromptResult result = BricscadApplication.DocumentManager.MdiActiveDocument.Editor.Drag(Jig);

                    if (result.Status == PromptStatus.OK)
                    {
                        try 
                        {
                            using (DatabaseAccess da = DatabaseAccess.Create(doc, false))
                            {
                                BlockGroupUtils.AddEntityToModelSpace(da, entities2d, Jig.Position, CurrentPartInfo);
                                da.Commit();
                            }
                            doc.Editor.Regen();
                        } 
                        catch (System.Exception ex)
                        {
                            // Insert errors are wrapped with a context message and rethrown to the
                            // outer catch, which means the 2D settings are not stored when
                            // insertion fails.
                            throw new Exception(string.Format("Error during inserting block after jig drag: {0}", ex));
                        }
                        // The 2D settings are written to the active document only after a
                        // successful insert.
                        Settings.Instance.Settings2D.StoreToActiveDocument();
                    }

                    try
                    {
                        // The temporary entity objects are disposed whether or not the user placed
                        // them, and any error from disposing is ignored.
                        entities2d.ForEach(ent => ent.Dispose());
                        entities2d.Clear();
                        entities2d = null;
                    }
                    catch (System.Exception) 
                    { }

                    System.Windows.Input.Mouse.OverrideCursor = cursor;
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Input.Mouse.OverrideCursor = cursor;

                string methodName = "Insert Part 2D (b)";
                string Msg = "=========================================================================" + GlobalConsts.CRLF
                    + string.Format("AutoCAD version information: {0}{1}{1}", BricscadApplication.Version, GlobalConsts.CRLF)
                    + "DRALAVIK plugin function \"" + methodName + "\" " + "Selected part number is: " + (SelectedPart?.Name ?? "nothing") + GlobalConsts.CRLF
                    + "=========================================================================" + GlobalConsts.CRLF;

                GlobalFunctions.ShowExceptionMessage(Msg, ex);
            }
        }

        public void Export(Products.Model.CatalogItemInfo selectedPart, IEnumerable<IParameter> parameters, string ExportFolder)
        {
            // Invoking an empty delegate at Background priority returns only after queued
            // dispatcher work of higher priority has run, which lets the export window update
            // first.
            ExportWindow.Dispatcher.Invoke(DispatcherPriority.Background, 
                new Action(delegate { })); // only process pending events

            Teigha.DatabaseServices.Database oldDB = null;

            try
            {
                // A fresh database with a default drawing and no document serves as the export
                // target and is discarded afterwards.
                this.Database = new Teigha.DatabaseServices.Database(true, true);

                // temporarily switch active working database
                oldDB = Teigha.DatabaseServices.HostApplicationServices.WorkingDatabase;
                // The working database is switched so that code relying on it while the part is
                // drawn targets the export database instead of the open drawing.
                Teigha.DatabaseServices.HostApplicationServices.WorkingDatabase = this.Database;

                // do the actual drawing
                var partInfo = DrawPart(selectedPart, parameters);

                // determine the filename
                var di = Directory.CreateDirectory(ExportFolder);
                // The file is named after the part info's text with a .dwg extension.
                var fileName = Path.Combine(di.FullName, string.Format("{0}.dwg", partInfo));

                // store the active database as dwg
                this.Database.SaveAs(fileName, Teigha.DatabaseServices.DwgVersion.Current);

                // restore active working database
                Teigha.DatabaseServices.HostApplicationServices.WorkingDatabase = oldDB;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The working database is switched back before the export database is disposed.
                if (oldDB != null)
                    Teigha.DatabaseServices.HostApplicationServices.WorkingDatabase = oldDB;

                this.Database.Dispose();
                this.Database = null;
            }
        }

        /// <summary>
        /// Paints a part into the export database and returns its part info, which Export uses for
        /// the file name. CurrentPartInfo is set only while Paint runs.
        /// </summary>
        private PartInfo DrawPart(Products.Model.CatalogItemInfo selectedPart, IEnumerable<IParameter> parameters)
        {
            // construct
            var construction = Constructor.GetConstructionFor(selectedPart.DralavikPart, parameters);

            // prepare painter
            var painter = DRALAVIK.Painter.Painter.Create(new DRALAVIK.BricsCAD.Painter.Builder());

            // create part info
            var pi = new PartInfo(selectedPart.Name, parameters);
            try
            {
                CurrentPartInfo = pi;
                painter.CurrentConstructionName = pi.ToString();
                painter.NewSolid += ExportNewSolid3d;
                construction.Paint(painter);
            }
            finally
            {
                CurrentPartInfo = null;
            }

            return pi;
        }

        /// <summary>
        /// Export handler: scales each solid by the export database's own unit setting and adds it
        /// to model space at the origin, with no jig or user input.
        /// </summary>
        private void ExportNewSolid3d(DRALAVIK.Painter.Solid solid)
        {
            var s3d = solid.Element as Painter.Graphic;

            // adjust to DrawingUnit setting
            double scaling = UnitConverter.MM2AcadUnits(this.Database);
            s3d.TransformBy(Teigha.Geometry.Matrix3d.Scaling(scaling, Teigha.Geometry.Point3d.Origin));

            using (DatabaseAccess da = DatabaseAccess.Create(this.Database))
            {
                BlockGroupUtils.AddEntityToModelSpace(da, new[] { s3d }, Teigha.Geometry.Point3d.Origin, CurrentPartInfo);
            }
        }

    }
}
