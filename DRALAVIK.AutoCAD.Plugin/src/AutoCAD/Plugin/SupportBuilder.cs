/*
 * Builds the AutoCAD block for one pipe support. A construction is obtained for the support, and
 * each linked part is painted into solids, which the NewSolid handler collects together with the
 * part that produced them. An optional interactive drag then places the support, and the solids
 * plus an optional hanger-mark text are handed to the block group. The L3D and OLE entry points
 * share one build routine and differ only in the interactive step and the block tag. Parts,
 * CurrentConstructionPart and GlobalObjects.SelectedPipeOid are static state shared between Build
 * and the painter callback, and the finally block of Build clears them.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model.Catalogs;
using Dravarix.Dralavik.Constructor;
using DRALAVIK.AutoCAD.Painter;
using DRALAVIK.Painter;
using DRALAVIK.Support.Interface;
using DRALAVIK.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using HabitusModel = Dravarix.Habitus.Model;

namespace DRALAVIK.AutoCAD.Plugin
{
    public static class SupportBuilder
    {
        /// <summary>
        /// Event that is vent on new log entry.
        /// </summary>
        public static event EventLog? Log;

        /// <summary>
        /// Has effect only together with Settings3D.ZoomToSupport, and is ignored when the user has
        /// just placed the support by dragging.
        /// </summary>
        public static bool UseZoomToSupport { get; set; } = false;

        /// <summary>
        /// Set to true when the user cancels the interactive drag; while it stays true, every
        /// BuildFromL3D call returns at once and builds nothing.
        /// </summary>
        public static bool SkipNextL3D { get; set; } = false;

        /// <summary>
        /// Creates a new support from an LD3 import. This method is called from LD3 Import Tool for each import line.
        /// </summary>
        /// <param name="support"></param>
        public static void BuildFromL3D(ISupport support)
        {
            if (SkipNextL3D)
                return;
            //The last parameter fromL3D make the difference between L3D and OLE creation of support.
            Build(support, true);
        }

        /// <summary>
        /// Creates a new support from an external library.
        /// </summary>
        /// <param name="support"></param>
        public static void BuildFromOLE(ISupport support)
        {
            //The last parameter fromL3D make the difference between L3D and OLE creation of support.
            Build(support, false);
        }

        #region Private

        private static void Constructor_LogEvent(object sender, Dravarix.Dralavik.Constructor.LogEventArgs e)
        {
            // Forwards a constructor message with a prefix; e.g. severity Warning and message "x"
            // give "SupportBuilder (Warning) : x"; with no Log subscriber nothing happens.
            SupportBuilder.Log?.Invoke("SupportBuilder" + $" ({e.Severity}) : {e.Message}");
        }

        private static void Build(ISupport support, bool fromL3D)
        {
            // The caller's cursor is saved here and restored in the finally block, whichever way
            // Build leaves the try block.
            Cursor mouseCursor = Mouse.OverrideCursor;

            // Indicate that the program will be ocupate for a while ...
            Mouse.OverrideCursor = Cursors.Wait;

            HabitusModel.Catalogs.Construction? construction = null;


            // The handler is attached only around GetConstructionFor, so constructor log messages
            // are forwarded through Log just for this call.
            Dravarix.Dralavik.Constructor.Constructor.LogEvent += new EventHandler<LogEventArgs>(Constructor_LogEvent);
            construction = Dravarix.Dralavik.Constructor.Constructor.GetConstructionFor(support);
            Dravarix.Dralavik.Constructor.Constructor.LogEvent -= Constructor_LogEvent;

            try
            {
                // A construction that is null or not a group builds nothing; the finally block
                // still runs.
                if (construction is HabitusModel.Catalogs.ConstructionGroup constructionGroup)
                {
                    using DatabaseAccess databaseAccess = DatabaseAccess.Create(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument, false);
                    // Factor from millimetres to drawing units; e.g. with 0.001 a 250 mm part
                    // becomes 0.25 units.
                    double mmInAcadUnit = UnitConverter.MM2AcadUnits(databaseAccess.Database);
                    DRALAVIK.Painter.Painter painter = DRALAVIK.Painter.Painter.Create(new DRALAVIK.AutoCAD.Painter.Builder());
                    painter.SurfaceMapName = "Dralavik";
                    // Each solid the painter reports is appended to Parts by Painter_NewSolid,
                    // which needs Parts and CurrentConstructionPart set before Paint runs.
                    painter.NewSolid += Painter_NewSolid;
                    Parts = new List<Tuple<Entity, HabitusModel.Catalogs.ConstructionPart>>();
                    foreach (HabitusModel.Catalogs.Construction? member in constructionGroup.Members)
                    {
                        painter.Reset();
                        if (member is HabitusModel.Catalogs.ConstructionPart constructionPart)
                        {
                            // Parts without a linked object add no solids and never become
                            // CurrentConstructionPart.
                            if (constructionPart.LinkedObject == null)
                                continue;
                            CurrentConstructionPart = constructionPart;
                            constructionPart.Paint(painter);
                        }
                    }

                    // Runs after all parts are painted and before the new block is added by
                    // AddEntitiesAsSupport.
                    BlockGroupSingleton.Instance.DeleteDralavikBlock(databaseAccess, support);

                    // Becomes true only after a successful drag, and then suppresses the final
                    // zoom.
                    bool okSupportDirectionYesNoCancel = false;
                    if (fromL3D && Settings.Instance.Settings3D.L3DImportInteractive)
                    {
                        Point3d pipePoint = new Point3d(support.Pipe.X, support.Pipe.Y, support.Pipe.Z);
                        // Interactive placement only happens when the pipe point is exactly the
                        // origin and at least one solid was painted to drag.
                        if (pipePoint == Point3d.Origin && Parts.Count > 0)
                        {
                            // The Point3d.Origin indicates that the pipe has no route. 
                            // In this case we need the oportunity to let the user find the main pipe interactively
                            using var entityTemp = (Solid3d)Parts.First().Item1.Clone();
                            // Each clone is positioned in construction space before the union.
                            AdjustPartAsEntity(entityTemp, Parts.First().Item2);
                            // The remaining solids are united into the first clone, giving one
                            // solid for the jig; working on clones leaves the painted entities in
                            // Parts unchanged for the block.
                            foreach (var part in Parts.Skip(1))
                            {
                                using var entity = (Solid3d)part.Item1.Clone();
                                AdjustPartAsEntity(entity, part.Item2);
                                entityTemp.BooleanOperation(BooleanOperationType.BoolUnite, entity);
                            }

                            // Part anchors were applied in millimetres above; scaling now converts
                            // to drawing units, which is why the construction anchor position is
                            // scaled by the same factor before the move below.
                            Matrix3d m = Matrix3d.Scaling(mmInAcadUnit, Point3d.Origin);
                            entityTemp.TransformBy(m);

                            Transform.TransformBy(entityTemp, construction.Anchor.Orientation);
                            Transform.Move(entityTemp, Transform.Scale(construction.Anchor.Position, mmInAcadUnit));
                            ISupportDef supportDef = SupportDef.Create();

                            // If no pipe is selected, Build returns without building anything, and
                            // the finally block resets the shared state.
                            if (!supportDef.SelectPipeOid(support.HangerMarkNo, true))
                                return;

                            Jig.DralavikSupportJig jig = new(entityTemp, support, Point3d.Origin, GlobalObjects.SelectedPipeOid, databaseAccess);

                            var res = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Drag(jig);
                            if (res.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                            {
                                // The drop point is converted back to millimetres; e.g. with
                                // mmInAcadUnit 0.001 a jig position (2.5, 0, 0) gives (2500, 0,
                                // 0), and move, the vector from there to the origin, is (-2500, 0,
                                // 0).
                                Point3d newPos = Transform.ToPoint3d(Transform.Scale(Transform.ToPoint3D(jig.Position), (1.0 / mmInAcadUnit)));
                                Vector3d move = newPos.GetVectorTo(Point3d.Origin);
                                construction.Anchor = supportDef.CalculateNewAnchor(construction.Anchor, move, jig);
                                okSupportDirectionYesNoCancel = true;
                            }
                            else
                            {
                                // Cancelling the drag builds nothing for this support and, through
                                // SkipNextL3D, makes later L3D builds return early too.
                                SkipNextL3D = true;
                                return;
                            }
                        }
                    }

                    // When no pipe was picked interactively, the pipe is looked up from the
                    // support's pipe point, x direction and diameter.
                    if (GlobalObjects.SelectedPipeOid.IsNull)
                    {
                        ISupportDef sd = SupportDef.Create();
                        GlobalObjects.SelectedPipeOid = sd.GetPipeOid(
                            databaseAccess,
                            Transform.ToPoint3d(support.Pipe),
                            Transform.ToVector3d(support.Pipe.Orientation.xDir),
                            support.Pipe.Diameter
                            );
                    }

                    // Null when hanger marks are turned off in the settings.
                    Entity SupportText = AddTextToSupport(support);
                    // The label is tagged with the first part's definition, so it is only added
                    // when at least one solid was painted.
                    if (SupportText != null && Parts.Count > 0)
                        Parts.Add(new Tuple<Entity, HabitusModel.Catalogs.ConstructionPart>(SupportText, Parts[0].Item2));

                    // Create the block and add supports entities:
                    var extend = BlockGroupSingleton.Instance.AddEntitiesAsSupport(
                        databaseAccess,
                        constructionGroup,
                        Parts,
                        // Supports built by LICAD are marked so that ERASE reaches LICAD too.
                        fromL3D ? System.Reflection.Assembly.GetExecutingAssembly().GetName().Name : "LICAD_OLE"
                        );
                    // Zooms to the new block only when both zoom flags are on and the user did not
                    // just place the support by dragging.
                    if (Settings.Instance.Settings3D.ZoomToSupport && UseZoomToSupport && !okSupportDirectionYesNoCancel)
                    {
                        ZoomExtensions.ZoomTo(extend);
                    }
                }
            }
            finally
            {
                // Resetting here means the next Build starts without a preselected pipe or
                // leftover parts.
                GlobalObjects.SelectedPipeOid = ObjectId.Null;
                CurrentConstructionPart = null;
                Parts = null;
                Mouse.OverrideCursor = mouseCursor;
            }
        }

        /// <summary>
        /// Places one part's solid in construction space with the part's own anchor, orientation
        /// first and position second; it is called before the millimetre-to-drawing-unit scaling,
        /// so anchor values are used in millimetres.
        /// </summary>
        static void AdjustPartAsEntity(Autodesk.AutoCAD.DatabaseServices.Entity entity, HabitusModel.Catalogs.ConstructionPart partDef)
        {
            // Rotate and move each part of the support:
            Anchor anchor = partDef.Anchor;
            Transform.TransformBy(entity, anchor.Orientation);
            Transform.Move(entity, anchor.Position);
        }

        /// <summary>
        /// The part being painted; each solid reported during its Paint call is tagged with it.
        /// </summary>
        static HabitusModel.Catalogs.ConstructionPart CurrentConstructionPart { get; set; }
        /// <summary>
        /// Solids collected during one Build, each paired with the part that produced it; the
        /// hanger-mark text is appended later with the first part's definition.
        /// </summary>
        static List<Tuple<Entity, HabitusModel.Catalogs.ConstructionPart>> Parts { get; set; }

        static void Painter_NewSolid(DRALAVIK.Painter.Solid solid)
        {
            Graphic graphic = solid.Element as Graphic;
            // A solid without geometry (a skipped primitive) adds no part.
            if (graphic == null) return;
            // Paired with CurrentConstructionPart, which Build sets just before each Paint call.
            Parts.Add(new Tuple<Entity, HabitusModel.Catalogs.ConstructionPart>(graphic as Entity, CurrentConstructionPart));
        }

        /// <summary>
        /// Returns null when ShowHangermark is off; otherwise returns a centred label whose text is
        /// the trimmed hanger mark, else the trimmed drawing number, else a resource message.
        /// </summary>
        static DBText AddTextToSupport(ISupport p_support)
        {
            DBText? sText = null;
            if (Settings.Instance.Settings3D.ShowHangermark)
            {
                string text = p_support.HangerMarkNo.Trim();

                if (string.IsNullOrEmpty(text))
                    text = p_support.LicadDrwNo.Trim();

                if (string.IsNullOrEmpty(text))
                    text = Properties.Resources.NO_HANGER_MARK_SPECIFIED;

                //--------------------------------------------
                sText = new DBText();
                sText.TextString = text;
                // A layer that cannot be set is reported, the text keeps its current layer, and
                // the build continues.
                try
                { sText.Layer = Settings.Instance.Settings3D.LayerHangermark; }
                catch (System.Exception e)
                {
                    DRALAVIK.Utilities.Logging.Logger.ShowExceptionMessage("Layer of hanger mark text can't be set!", e);

                }
                sText.Height = Settings.Instance.Settings3D.HangermarkFontHeight;
                sText.HorizontalMode = TextHorizontalMode.TextCenter;
                sText.VerticalMode = TextVerticalMode.TextVerticalMid;
                // Zangle is in degrees; e.g. 90 becomes π/2 radians.
                sText.Rotation = p_support.Pipe.Zangle * Math.PI / 180.0;

                // With centre and middle alignment the alignment point places the text; both
                // points sit at the origin, the same point the parts are built around.
                sText.AlignmentPoint = Point3d.Origin;
                sText.Position = Point3d.Origin;
            }
            return sText;
        }

        #endregion Private

    }
}
