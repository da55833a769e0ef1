/*
 * Turns a support description into AutoCAD solids and inserts them into the active drawing as one
 * support. Build asks the Constructor for a construction and paints each linked part through an
 * AcadPainter. Every solid the AcadBuilder raises reaches Builder_NewSolid3d, which adds it to the
 * static Parts list tagged with CurrentConstructionPart; both fields are meaningful only during a
 * Build call and are cleared afterwards. For interactive L3D imports at the origin, copies of the
 * solids are united into a preview that the user drags to place the support, and cancelling sets
 * SkipNextL3D. An optional hanger mark text joins the parts before they are added to the drawing.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model.Catalogs;
using Dravarix.Habitus.Model.Primitives;
using Dravarix.Dralavik.Constructor;
using DRALAVIK.AutoCAD3D.Plugin.Jig;
using DRALAVIK.Support.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DRALAVIK.AutoCAD3D.Plugin
{
    public static class SupportBuilder
    {
        public static event EventLog Log;

        private static ConstructionPart CurrentConstructionPart { get; set; }

        private static List<Tuple<Entity,ConstructionPart>> Parts { get; set; }

        public static bool UseZoomToSupport { get; set; } = false;

        public static bool SkipNextL3D { get; set; } = false;

        public static void BuildFromL3D(ISupport support)
        {
            // Set when the user cancels the placement jig; while it stays set, L3D builds are
            // skipped entirely.
            if (SkipNextL3D)
            {
                return;
            }
            Build(support, true);
        }

        public static void BuildFromOLE(ISupport support)
        {
            Build(support);
        }

        private static void Constructor_LogEvent(object sender, LogEventArgs e)
        {
            Log?.Invoke($"SupportBuilder ({e.Severity}) : {e.Message}");
        }

        private static void Build(ISupport support, bool fromL3D = false)
        {
            Construction construction = null;
            // The handler is attached only around GetConstructionFor, so constructor messages are
            // forwarded through Log during this call alone.
            Constructor.LogEvent += Constructor_LogEvent;
            construction = Constructor.GetConstructionFor(support);
            Constructor.LogEvent -= Constructor_LogEvent;
            try
            {
                // Constructions that are not a group produce nothing and go straight to the
                // cleanup below.
                if (construction is ConstructionGroup group)
                {
                    AcadBuilder builder = new AcadBuilder();
                    AcadPainter painter = new AcadPainter(builder)
                    { SurfaceMapName = "Dralavik" };

                    // Parts starts empty for each build and is filled by the NewSolid3d handler
                    // while painting.
                    Parts = new List<Tuple<Entity, ConstructionPart>>();
                    builder.NewSolid3d += Builder_NewSolid3d;

                    foreach (var part in group.Members)
                    {
                        painter.Reset();
                        // Members without a linked object are skipped. CurrentConstructionPart
                        // must be set before Paint because the handler reads it to tag each solid
                        // it receives.
                        if (part is ConstructionPart BasePart && BasePart.LinkedObject != null)
                        {
                            CurrentConstructionPart = BasePart;
                            BasePart.Paint(painter);
                        }
                    }

                    // Removes any existing block for this support before new entities are added.
                    Model.BlockGroup_Utils.DeleteDralavikBlock(support);

                    bool ObjectMoved = false;

                    // Interactive placement happens only for L3D imports, when the setting is on,
                    // when the pipe coordinates are exactly the origin, and when at least one
                    // solid was painted.
                    if (fromL3D
                        && PluginSettings.Instance.L3DImportInteractive
                        && new Point3d(support.Pipe.X, support.Pipe.Y, support.Pipe.Z) == Point3d.Origin
                        && Parts.Count > 0)
                    {
                        //- make a pass only if part origin is on point 0,0,0 and a solid was painted to drag
                        Solid3d solid = (Solid3d)Parts.First().Item1.Clone();
                        // Each clone is moved into its part's anchor frame and then united into
                        // the first, giving one preview solid; the originals in Parts stay
                        // unchanged for insertion.
                        AdjustPartAsEntity(solid, Parts.First().Item2);
                        foreach (var tuple in Parts.Skip(1))
                        {
                            Solid3d subsolid = (Solid3d)tuple.Item1.Clone();
                            AdjustPartAsEntity(subsolid, tuple.Item2);
                            solid.BooleanOperation(BooleanOperationType.BoolUnite, subsolid);
                        }

                        // The preview is then placed by the group anchor, matching where the
                        // support would land.
                        Transform.TransformBy(solid, group.Anchor.Orientation);
                        Transform.Move(solid, group.Anchor.Position);

                        DralavikSupportJig jig = new DralavikSupportJig(solid, support, Point3d.Origin);
                        if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Drag(jig).Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                        {
                            Point3d point = jig.Position;
                            // delta points from the picked point back to the origin, so
                            // subtracting it shifts the anchor by the pick. For example, picking
                            // (5,2,0) gives delta (-5,-2,0), and the anchor moves by +5,+2,0.
                            Vector3d delta = point.GetVectorTo(Point3d.Origin);
                            group.Anchor = new Anchor(Transform.ToPoint3D(Transform.ToPoint3d(group.Anchor.Position) - delta), group.Anchor.Orientation);
                            // Recording the move disables the zoom step below.
                            ObjectMoved = true;
                        }
                        else
                        {
                            //- jig-exit-cancel
                            SkipNextL3D = true;
                            // The finally block still runs and clears the static state; nothing is
                            // added to the drawing.
                            return;
                        }
                    }

                    Entity text = AddTextToSupport(support);
                    // The text is grouped with the first part's definition, so it is only added
                    // when at least one solid was painted.
                    if (text != null && Parts.Count > 0)
                        Parts.Add(new Tuple<Entity,ConstructionPart>(text, Parts[0].Item2));

                    // Adds every collected entity to the active database as a support named after
                    // this assembly, and returns their extents for zooming.
                    Extents3d extents = Model.BlockGroup_Utils.AddEntitiesAsSupport(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database, group, Parts, Assembly.GetExecutingAssembly().GetName().Name);

                    //Zoom to support
                    if (PluginSettings.Instance.ZoomToSupport && UseZoomToSupport && !ObjectMoved)
                    {
                        // Zooming requires both the user setting and the static switch, and is
                        // skipped after a jig placement.
                        Tools.Zoom.ZoomTo(extents);
                    }
                }
            }
            finally
            {
                //- cleanup
                CurrentConstructionPart = null;
                // Clearing the list keeps parts from one build from leaking into the next.
                Parts = null;
            }
        }

        private static void AdjustPartAsEntity(Entity entity, ConstructionPart partDef)
        {
            Anchor anchor = partDef.Anchor;
            Transform.TransformBy(entity, anchor.Orientation);
            Transform.Move(entity, anchor.Position);
        }

        private static void Builder_NewSolid3d(Solid3d entity)
        {
            // Every new solid gets part data from the current part's linked object; the as-cast
            // yields null when that object is not an IPart.
            PartInfo info = new PartInfo((CurrentConstructionPart.LinkedObject as IPart));
            AddXData(entity, info);
            Parts.Add(new Tuple<Entity, ConstructionPart>(entity, CurrentConstructionPart));
        }

        private static void AddXData(Entity entity, PartInfo info)
        {
            if (info != null)
            {
                XData.AddToDralavikPart(entity, info);
            }
        }

        /// <summary>
        /// Creates the hanger mark text if it is enabled in the settings
        /// </summary>
        private static Entity AddTextToSupport(ISupport support)
        {
            DBText text = null;

            if (PluginSettings.Instance.ShowHangermark)
            {
                // A blank mark falls back to the drawing number, and then to a resource
                // placeholder, each checked after trimming.
                string HangerMarkNo = support.HangerMarkNo.Trim();
                if (string.IsNullOrEmpty(HangerMarkNo)) { HangerMarkNo = support.LicadDrwNo.Trim(); }
                if (string.IsNullOrEmpty(HangerMarkNo)) { HangerMarkNo = Properties.Resources.NO_HANGER_MARK_SPECIFIED; }

                text = new DBText();
                text.TextString = HangerMarkNo;

                try
                {
                    // If the layer cannot be set, the error is shown but the text is still
                    // created.
                    text.Layer = PluginSettings.Instance.LayerHangermark;
                }
                catch (Exception ex)
                {
                    DRALAVIK.Utilities.Logging.Logger.ShowExceptionMessage("Layer of hanger mark text can't be set !", ex);
                }
                text.Height = PluginSettings.Instance.HangermarkFontHeight;
                text.HorizontalMode = TextHorizontalMode.TextCenter;
                text.VerticalMode = TextVerticalMode.TextVerticalMid;
                // Zangle is treated as degrees, so 90 becomes about 1.5708 radians.
                text.Rotation = support.Pipe.Zangle * (Math.PI / 180.0);
                // Both the alignment point and the position are set to the origin because the text
                // is centred; the support's transform places it later with the parts.
                text.AlignmentPoint = Point3d.Origin;
                text.Position = Point3d.Origin;
            }

            // Returns null when hanger marks are turned off.
            return text;
        }
    }
}
