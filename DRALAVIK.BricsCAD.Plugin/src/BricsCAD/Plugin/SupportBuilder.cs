/*
 * Turns an ISupport into BricsCAD entities. Build asks the Constructor for a construction group
 * and paints each linked part with a Painter. The Painter's NewSolid event collects each produced
 * entity, together with the part being painted, into the static Parts list, and then the support's
 * previous block is removed. For L3D imports with interactive mode on and the pipe at the origin,
 * the user drags a united preview to choose the position, and the anchor is recalculated. Last, an
 * optional hanger mark text is added and all entities become a support block group. Parts,
 * CurrentConstructionPart and the selected pipe id live for one Build call and are cleared in its
 * finally block.
 */
using Bricscad.ApplicationServices;
using Dravarix.Dralavik.Constructor;
using Dravarix.Dralavik.Constructor.Concept;
using Dravarix.Dralavik.Constructor.Generator;
using Dravarix.Dralavik.Constructor.Solution;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model;
using Dravarix.Habitus.Model.Catalogs;
using Dravarix.Habitus.Model.Primitives;
using DRALAVIK.BricsCAD.Plugin.Properties;
using DRALAVIK.LICAD;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using DRALAVIK.Support.Interface;
using DRALAVIK.Utilities.Logging;
using DRALAVIK.BricsCAD.Painter;
using System.Diagnostics;
using DRALAVIK.Support.L3D;
using Bricscad.Runtime;
using DRALAVIK.Support;

namespace DRALAVIK.BricsCAD.Plugin
{
    public static class SupportBuilder
    {
        /// <summary>
        /// Receives the Constructor's log messages, prefixed with "SupportBuilder" and their
        /// severity.
        /// </summary>
        public static event EventLog Log;
        /// <summary>
        /// Zooming to the new support needs both this flag and the ZoomToSupport setting, and
        /// happens only when no drag took place.
        /// </summary>
        public static bool UseZoomToSupport { get; set; } = false;
        /// <summary>
        /// Build sets this when the user cancels the drag; while it is true, BuildFromL3D returns
        /// without building. BuildFromOLE ignores it.
        /// </summary>
        public static bool SkipNextL3D { get; set; } = false;

        public static void BuildFromL3D(ISupport support)
        {
            if (SkipNextL3D)
                return;

            SupportBuilder.Build(support, fromL3D: true);
        }
        public static void BuildFromOLE(ISupport support)
        {
            SupportBuilder.Build(support, fromL3D: false);
        }

        private static void Constructor_LogEvent(Object sender, LogEventArgs e) => SupportBuilder.Log?.Invoke($"SupportBuilder ({e.Severity}) : {e.Message}");

        /// <summary>
        /// Main method: Building up the support and export it to the DWG-file
        /// </summary>
        /// <param name="support"></param>
        /// <returns></returns>
        private static void Build(ISupport support, bool fromL3D)
        {
            // Saved so the finally block can restore it after the wait cursor.
            var oldCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            Construction construction = null;

            // So we get connected to the Constructor's LogEvent before we start doing anything
            Dravarix.Dralavik.Constructor.Constructor.LogEvent += Constructor_LogEvent;

            // The handler is attached only around this call, so log messages are forwarded just
            // while the construction is being made.
            construction = Dravarix.Dralavik.Constructor.Constructor.GetConstructionFor(support);

            Dravarix.Dralavik.Constructor.Constructor.LogEvent -= Constructor_LogEvent;

            try
            {
                // Anything other than a ConstructionGroup builds nothing; the finally block still
                // resets the shared state.
                if (construction is ConstructionGroup constructionGroup)
                {
                    using (var dbAccess = DatabaseAccess.Create(Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument, false))
                    {
                        // Factor from millimetres to drawing units. It scales the drag preview and
                        // converts the dragged position back.
                        double scaleToAciduUnits = UnitConverter.MM2AcadUnits(dbAccess.Database);

                        DRALAVIK.Painter.Painter painter = DRALAVIK.Painter.Painter.Create(new DRALAVIK.BricsCAD.Painter.Builder());
                        painter.SurfaceMapName = "Dralavik";
                        painter.NewSolid += Painter_NewSolid;
                        // A fresh list for each build; Painter_NewSolid appends to it while parts
                        // are painted.
                        SupportBuilder.Parts = new List<Tuple<Entity, ConstructionPart>>();

                        foreach (var member in constructionGroup.Members)
                        {
                            // Reset before every member so state from the previous part does not
                            // carry over.
                            painter.Reset();

                            if (member is ConstructionPart part)
                            {
                                if (part.LinkedObject == null)   // catches most situations where L3d object is missing from scene (there are exceptions when pipe clamp is used)
                                {
                                    continue;
                                }
                                // Must be set before Paint, because Painter_NewSolid pairs each
                                // new solid with this value.
                                SupportBuilder.CurrentConstructionPart = part;
                                part.Paint(painter);
                            }
                        }

                        // If the old block cannot be deleted, the build stops here and nothing is
                        // added.
                        if (!BlockGroupSingleton.Instance.DeleteDralavikBlock(dbAccess, support))
                        { 
                            return;
                        }


                        bool wasDragged = false;

                        if (fromL3D && Settings.Instance.Settings3D.L3DImportInteractive)
                        {
                            var point = new Point3d(support.Pipe.X, support.Pipe.Y, support.Pipe.Z);

                            // The drag is offered only when the pipe point is exactly the origin
                            // and at least one solid was painted to drag. Any other position is
                            // used as given.
                            if(point == Point3d.Origin && SupportBuilder.Parts.Count > 0)
                            {
                                using Solid3d pipeInnerCylinder = (Solid3d)SupportBuilder.Parts.First().Item1.Clone();

                                // Works on a clone so the entity in Parts stays untouched for the
                                // final block. The clone is moved from part-local to construction
                                // coordinates.
                                SupportBuilder.AdjustPartAsEntity(pipeInnerCylinder, SupportBuilder.Parts.First().Item2);

                                foreach (var item in SupportBuilder.Parts.Skip(1))
                                {
                                    using Solid3d innerSolid = (Solid3d)item.Item1.Clone();

                                    SupportBuilder.AdjustPartAsEntity(innerSolid, item.Item2);

                                        // Each placed clone is merged into the first, giving one
                                        // solid for the preview.
                                        pipeInnerCylinder.BooleanOperation(BooleanOperationType.BoolUnite, innerSolid);
                                }

                            // Scaled about the origin first, then rotated and moved by the group
                            // anchor. The anchor position is scaled too because it is in
                            // millimetres.
                            Matrix3d matrix = Matrix3d.Scaling(scaleToAciduUnits, Point3d.Origin);
                                pipeInnerCylinder.TransformBy(matrix);

                                Transform.TransformBy(pipeInnerCylinder, constructionGroup.Anchor.Orientation);

                                Transform.Move(pipeInnerCylinder, Transform.Scale(constructionGroup.Anchor.Position, scaleToAciduUnits));

                                var supportDef = SupportDef.Create();

                                // Without a selected pipe the build stops. The selection reaches
                                // the jig through GlobalObjects.SelectedPipeOid.
                                if (supportDef.SelectPipeOid(support.HangerMarkNo, true))
                                {
                                    // startpoint
                                    var drapStartPoint = new Point3d(support.Pipe.X, support.Pipe.Y, support.Pipe.Z);
                                    var jig = new DRALAVIK.BricsCAD.Plugin.Jig.DralavikSupportJig(pipeInnerCylinder, support, drapStartPoint, GlobalObjects.SelectedPipeOid, dbAccess);
                                    Bricscad.EditorInput.PromptResult prDrag = Application.DocumentManager.MdiActiveDocument.Editor.Drag(jig);
                                    if (prDrag.Status == Bricscad.EditorInput.PromptStatus.OK)
                                    {
                                        // Converts the dragged position back to millimetres.
                                        // Example: a factor of 1 and a drag to (100, 0, 0) give
                                        // jigPosition (100, 0, 0) and translation (-100, 0, 0),
                                        // the vector from there back to the origin.
                                        Point3d jigPosition = Transform.ToPoint3d(Transform.Scale(Transform.ToPoint3D(jig.Position), (1.0 / scaleToAciduUnits)));

                                        Vector3d translation = jigPosition.GetVectorTo(Point3d.Origin);

                                        constructionGroup.Anchor = supportDef.CalculateNewAnchor(constructionGroup.Anchor, translation, jig);

                                        wasDragged = true;
                                    }
                                    else
                                    {
                                        // Cancelling stops this build and makes later BuildFromL3D
                                        // calls return at once.
                                        SkipNextL3D = true;
                                        return;
                                    }
                                }
                                else
                                {
                                    return;
                                }
                            }

                        }
                        
                        // Null when no drag selected a pipe. In that case the pipe is looked up
                        // from the support's position, x direction and diameter.
                        if(GlobalObjects.SelectedPipeOid.IsNull)
                        {
                            var supportDef = SupportDef.Create();

                            GlobalObjects.SelectedPipeOid = supportDef.GetPipeOid(dbAccess
                                                                                , Transform.ToPoint3d(support.Pipe)
                                                                                , Transform.ToVector3d(support.Pipe.Orientation.xDir)
                                                                                , support.Pipe.Diameter);
                        }

                        // Null when hanger marks are switched off.
                        var entity = AddTextToSupport(support);
                        if(entity != null)
                        {
                            // The hanger mark belongs to no part: it goes into the support block as it is.
                            SupportBuilder.Parts.Add(new Tuple<Entity, ConstructionPart>(entity, null));
                        }

                        // Supports built from LICAD over OLE are marked "LICAD_OLE", so erasing one removes it from LICAD too.
                        var extent = BlockGroupSingleton.Instance.AddEntitiesAsSupport(dbAccess, constructionGroup, SupportBuilder.Parts, fromL3D ? Assembly.GetExecutingAssembly().GetName().Name : "LICAD_OLE");
                        // The wasDragged check leaves the view where the user just placed the
                        // support.
                        if (Settings.Instance.Settings3D.ZoomToSupport && SupportBuilder.UseZoomToSupport && wasDragged != true)
                            ZoomExtensions.ZoomTo(extent);

                    }
                }
            }
            finally
            {
                // Cleared in every case, early returns included, so the next build starts with no
                // pipe selected and no leftover parts.
                GlobalObjects.SelectedPipeOid = Teigha.DatabaseServices.ObjectId.Null;

                SupportBuilder.CurrentConstructionPart = null;
                SupportBuilder.Parts = null;
                Mouse.OverrideCursor = oldCursor;
            }
        }

        /// <summary>
        /// adjust from local position to world position
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="partDef"></param>
        private static void AdjustPartAsEntity(Entity entity, ConstructionPart partDef)
        {    
            // Rotates by the part's orientation before moving to its position. Values stay in
            // millimetres, because Build scales the united solid afterwards.
            Anchor anchor = partDef.Anchor;
            
            // vector
            Transform.TransformBy(entity, anchor.Orientation);
            // position
            Transform.Move(entity, anchor.Position);
        }

        /// <summary>
        /// Static state that is valid only during a Build call; Build sets and clears both.
        /// </summary>
        private static ConstructionPart CurrentConstructionPart { get; set; }
        private static List<Tuple<Entity, ConstructionPart>> Parts { get; set; }

        private static void Painter_NewSolid(DRALAVIK.Painter.Solid solid)
        {
            // Raised only while Build paints, when Parts is a live list. The entity is paired with
            // the part currently being painted.
            var graphic = solid.Element as DRALAVIK.BricsCAD.Painter.Graphic;

            SupportBuilder.Parts.Add(new Tuple<Entity, ConstructionPart>(graphic, SupportBuilder.CurrentConstructionPart));
        }

        private static DBText AddTextToSupport(ISupport support)
        {
            DBText return_value = null;

            if (Settings.Instance.Settings3D.ShowHangermark)
            {
                // The text falls back from the hanger mark number to the drawing number and then
                // to a resource message. Example: HangerMarkNo "  " trims to empty, so LicadDrwNo
                // "D12" is used instead.
                var supportText = support.HangerMarkNo.Trim();
                if (string.IsNullOrEmpty(supportText))
                    supportText = support.LicadDrwNo.Trim();
                if (string.IsNullOrEmpty(supportText))
                    supportText = Resources.NO_HANGER_MARK_SPECIFIED;

                return_value = new DBText() 
                {   
                    TextString = supportText
                };

                try 
                {
                    // A failure here is reported and the text keeps its previous layer, so the
                    // rest of the build continues.
                    return_value.Layer = Settings.Instance.Settings3D.LayerHangermark;
                }
                catch (Exception x)
                {
                    Logger.ShowExceptionMessage("Layer of hanger mark text can't be set!", x);
                }
                return_value.Height = Settings.Instance.Settings3D.HangermarkFontHeight;
                return_value.HorizontalMode = TextHorizontalMode.TextCenter;
                return_value.VerticalMode = TextVerticalMode.TextVerticalMid;

                // Zangle is in degrees and Rotation takes radians: 90 gives about 1.5708.
                return_value.Rotation = support.Pipe.Zangle * (Math.PI / 180.0);
                
                // Both points are set to the origin and the text is centred both ways, so the mark
                // is centred on the origin.
                return_value.AlignmentPoint = Point3d.Origin;
                return_value.Position = Point3d.Origin;
            }

            return return_value;

        }
    }
}
