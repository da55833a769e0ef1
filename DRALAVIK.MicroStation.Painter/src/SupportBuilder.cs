/*
 * Builds one support as a single MicroStation cell and puts it into the active model. Build asks
 * the constructor for the support's construction, then paints each linked part of a construction
 * group through a Painter. Every solid the painter raises is recorded together with the part held
 * in Current. InsertSupport clones and places each part's element by that part's anchor. It adds
 * an optional hanger mark text and an optional pipe-center cross, wraps everything in one cell,
 * orients, scales and moves the cell by the support anchor. The cell then either goes into
 * interactive placement or is added to the model directly.
 */
using Bentley.Interop.MicroStationDGN;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model.Catalogs;
using Dravarix.Habitus.Model.Primitives;
using Dravarix.Dralavik.Constructor;
using DRALAVIK.Support.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Media3D;

namespace DRALAVIK.MicroStation.Painter
{
    ///
    /// <summary>
    /// A class to build supports and insert them into the active model
    /// </summary>
    ///
    public class SupportBuilder {

        #region fields

        private static readonly Bentley.Interop.MicroStationDGN.Application ComApp = Bentley.MicroStation.InteropServices.Utilities.ComApp;
        private static readonly Point3D Origin = new Point3D(0, 0, 0);
        private static readonly string DefaultLevelName = "Default";
        /// <summary>
        /// Value that the part counter is reset to at the start of each Build.
        /// </summary>
        private const int START_INDEX = 0;

        /// <summary>
        /// Counts painted parts during Build; it is passed nowhere else.
        /// </summary>
        private int index;

        #endregion

        #region properties ( PUBLIC )

        public String SupportName
        {
            get
            {
                // Uses the hanger mark number when it is neither null nor empty and otherwise
                // falls back to the drawing number. For example, a hanger mark of "" yields the
                // drawing number.
                return (Support?.HangerMarkNo != null && Support?.HangerMarkNo != "") ? Support.HangerMarkNo : Support.LicadDrwNo;
            }
        }
 
        /// <summary>
        /// At 1 the cell is not scaled. Any other value scales the cell uniformly about the origin
        /// and multiplies the anchor offset by the same factor.
        /// </summary>
        public double ScaleFactor { get; set; } = 1;

        /// <summary>
        /// When set, the anchor is shifted by the negative pipe position, so the pipe ends up at
        /// the origin.
        /// </summary>
        public bool AdjustPipeToOrigin { get; set; }

        public ISupport Support { get; set; }

        /// <summary>
        /// Part currently being painted. The NewSolid handler in Build reads it, so it must be set
        /// before that part is painted.
        /// </summary>
        private ConstructionPart Current { get; set; }

        #endregion


        #region ( Static ) property: UseZoomToSupport

        public static bool UseZoomToSupport { get; set; } = false;

        #endregion

        #region Events
        /// <summary>
        /// Receives the constructor's log messages, but only those raised while Build is fetching
        /// the construction.
        /// </summary>
        public event EventLog Log;
        #endregion

        #region Public
        public SupportBuilder() {
        }

        public SupportBuilder(ISupport support) {

            Support = support;
        }

        public void Build(ISupport support) {
            Support = support;
            Build();
        }

        /// <summary>
        /// Throws ArgumentException when Support is null. The log handler is attached just for the
        /// GetConstructionFor call, so later constructor messages are not forwarded.
        /// </summary>
        public void Build() {
            if (Support == null) {
                throw new ArgumentException("property Support can't be null");
            }
            Construction construction = null;
            Constructor.LogEvent += Constructor_LogEvent;
            construction = Constructor.GetConstructionFor(Support);
            Constructor.LogEvent -= Constructor_LogEvent;
            try {
                Anchor anchor = Anchor(construction);
                Painter painter = new Painter(anchor);
                List<System.Tuple<ConstructionPart, Solid>> parts = new List<System.Tuple<ConstructionPart, Solid>>();
                // The handler reads Current when the event fires, so each solid is paired with the
                // part being painted at that moment.
                painter.NewSolid += solid => parts.Add(new System.Tuple<ConstructionPart, Solid>(Current, solid));
                index = START_INDEX;
                // Only group members that are parts with a linked object are painted. Any other
                // construction yields no parts, and the cell then holds only the optional mark and
                // cross.
                if (construction is ConstructionGroup group) {
                    foreach (Construction member in group.Members) {
                        if (member is ConstructionPart part && part.LinkedObject != null) {
                            Console.WriteLine(String.Format("{0}.{1}() building part: {2}", this, MethodBase.GetCurrentMethod().Name, part.Name));
                            Current = part;
                            // Clears painter state left over from the previous part.
                            painter.Reset();
                            part.Paint(painter);
                            AddInsertionPosition(anchor.LocalToGlobal(part.Anchor));
                            index++;
                        }
                    }
                }
                // A pipe exactly at (0,0,0) is treated as unplaced and leads to interactive
                // placement instead of direct insertion.
                bool atOrigin = Support.Pipe.X == 0 && Support.Pipe.Y == 0 && Support.Pipe.Z == 0;
                InsertSupport(parts, anchor, atOrigin);
            } finally {
                Current = null;
            }
        }

        /// <summary>
        /// Example with AdjustPipeToOrigin set: anchor position (300,0,50) and pipe (100,0,50) give
        /// (200,0,0). The orientation is kept.
        /// </summary>
        private Anchor Anchor(Construction construction) {
            if (AdjustPipeToOrigin) {
                System.Windows.Media.Media3D.Vector3D pipePos = new System.Windows.Media.Media3D.Vector3D(Support.Pipe.X, Support.Pipe.Y, Support.Pipe.Z);
                return new Anchor(construction.Anchor.Position - pipePos, construction.Anchor.Orientation);
            }
            return construction.Anchor;
        }
        #endregion

        #region Private

        /// <summary>
        /// Produces text such as "SupportBuilder (Warning) : message", using the severity's string
        /// form.
        /// </summary>
        private void Constructor_LogEvent(object sender, LogEventArgs e) {
                Log?.Invoke(String.Format("SupportBuilder ({0}) : {1}", e.Severity, e.Message));
        }

        private void InsertSupport(IEnumerable<System.Tuple<ConstructionPart, Solid>> parts, Anchor anchor, bool atOrigin) {
            List<Element> elements = new List<Element>();
            foreach (System.Tuple<ConstructionPart, Solid> part in parts) {
                // The clone is transformed and moved, so the Solid's own element keeps its
                // part-local position.
                Element element = part.Item2.AsElement.Clone();
                if (element != null) {
                    if (element is CellElement partCell) {
                        partCell.Name = "DRALAVIK Part: " + (part.Item1.LinkedObject as IPart)?.PartNo;
                    }
                    // Rotates about the origin first and then moves to the part position. In the
                    // reverse order the rotation would also swing the translated position.
                    Transform3d partTransform = part.Item1.Anchor.Orientation.ToTransform3d();
                    element.Transform(ref partTransform);
                    element.Move(part.Item1.Anchor.Position);
                    elements.Add(element);
                }
            }

            // Any exception while building the mark is shown to the user, and the support is still
            // inserted without it.
            if (Settings.Instance.HangerMarkVisible) {
                try {
                    string hangerMark = SupportName;
                    if (!String.IsNullOrEmpty(hangerMark)) {
                    Level hangerMarkLevel = FindLevel(Settings.Instance.HangermarkLevel);
                    Bentley.Interop.MicroStationDGN.Point3d textOrigin = Origin.ToPoint3d();
                    Matrix3d rotation = ComApp.Matrix3dIdentity();
                    TextElement text = ComApp.CreateTextElement1(null, hangerMark, ref textOrigin, ref rotation);
                    text.Level = hangerMarkLevel;
                    text.Color = hangerMarkLevel.ElementColor;
                    text.TextStyle.Height = Settings.Instance.HangermarkFontHeight;
                    text.TextStyle.Width = Settings.Instance.HangermarkFontHeight;
                    // Reset because the earlier call took the point by reference.
                    textOrigin = Origin.ToPoint3d();
                    // Turns the text half a turn about the X axis through the origin.
                    text.Rotate(ref textOrigin, Math.PI, 0, 0);
                    elements.Add(text);
                    }
                } catch (Exception ex) {
                    ComApp.ShowError(String.Format("Exception occured: {0} / {1}", ex, ex.Message));
                }
            }

            // Three lines along X, Y and Z, each CrossSize long and centered on the origin,
            // grouped into one cell on the configured level.
            if (Settings.Instance.PipeCenterPointVisible) {
                string crossName = "DRALAVIK: Pipe Center";
                List<LineElement> lines = new List<LineElement>();
                // Dividing by 2d keeps odd sizes exact: a size of 5 gives a half size of 2.5, not
                // 2.
                double halfSize = Settings.Instance.PipeCenterPointCrossSize / 2d;
                Bentley.Interop.MicroStationDGN.Point3d start = (Bentley.Interop.MicroStationDGN.Point3d)new Point3d(-halfSize, 0, 0);
                Bentley.Interop.MicroStationDGN.Point3d end = (Bentley.Interop.MicroStationDGN.Point3d)new Point3d(halfSize, 0, 0);
                lines.Add(ComApp.CreateLineElement2(null, ref start, ref end));
                start = (Bentley.Interop.MicroStationDGN.Point3d)new Point3d(0, -halfSize, 0);
                end = (Bentley.Interop.MicroStationDGN.Point3d)new Point3d(0, halfSize, 0);
                lines.Add(ComApp.CreateLineElement2(null, ref start, ref end));
                start = (Bentley.Interop.MicroStationDGN.Point3d)new Point3d(0, 0, -halfSize);
                end = (Bentley.Interop.MicroStationDGN.Point3d)new Point3d(0, 0, halfSize);
                lines.Add(ComApp.CreateLineElement2(null, ref start, ref end));
                Level crossLevel = FindLevel(Settings.Instance.PipeCenterPointLevel);
                Element[] crossElements = lines.ToArray();
                Bentley.Interop.MicroStationDGN.Point3d crossOrigin = Origin.ToPoint3d();
                CellElement cross = ComApp.CreateCellElement1(crossName, ref crossElements, ref crossOrigin, false);
                cross.Level = crossLevel;
                cross.Color = crossLevel.ElementColor;
                elements.Add(cross);
            }

            // All parts, the mark and the cross were built in support-local coordinates around the
            // origin. The support anchor's orientation, scale and position are applied to the
            // whole cell at once.
            Element[] supportElements = elements.ToArray();
            Bentley.Interop.MicroStationDGN.Point3d cellOrigin = Origin.ToPoint3d();
            CellElement supportCell = ComApp.CreateCellElement1("DRALAVIK Support: " + SupportName, ref supportElements, ref cellOrigin, false);
            Transform3d supportTransform = anchor.Orientation.ToTransform3d();
            supportCell.Transform(ref supportTransform);
            supportCell.Level = FindLevel(Settings.Instance.SupportLevel);
            Vector3d offset;
            if (ScaleFactor != 1) {
                cellOrigin = Origin.ToPoint3d();
                supportCell.ScaleUniform(ref cellOrigin, ScaleFactor);
                // The offset is scaled together with the geometry. For example, anchor position
                // (10,20,0) with factor 2 moves the cell by (20,40,0).
                offset = new Vector3d(anchor.Position.X, anchor.Position.Y, anchor.Position.Z) * ScaleFactor;
            } else {
                offset = new Vector3d(anchor.Position.X, anchor.Position.Y, anchor.Position.Z);
            }
            Bentley.Interop.MicroStationDGN.Point3d position = offset.AsPoint3d;
            supportCell.Move(ref position);
            // The cell is handed to a placement command with dynamics and is not added here;
            // placement is left to the user.
            if (atOrigin) {
                ComApp.CommandState.StartPrimitive(new ElementCursor() { Element = supportCell }, false);
                ComApp.CommandState.CommandName = "Place DRALAVIK support " + SupportName;
                ComApp.CommandState.StartDynamics();
                return;
            }
            supportCell.Redraw(MsdDrawingMode.Normal);
            ComApp.ActiveModelReference.AddElement(supportCell);
        }

        private void AddInsertionPosition(Anchor anchor) {
        }

        /// <summary>
        /// Looks up a level by name. If it is missing, an error message is posted and the "Default"
        /// level is looked up instead. The result of that second lookup is returned without a
        /// further check.
        /// </summary>
        private Level FindLevel(string levelName) {
            Level level = ComApp.ActiveModelReference.Levels.Find(levelName, null);
            if (level == null) {
                string message = "Cannot find level \"" + levelName + "\" trying \"" + DefaultLevelName + "\"";
                ComApp.MessageCenter.AddMessage(message, "from DRALAVIK.MicroStation.Painter", MsdMessageCenterPriority.Error, false);
                level = ComApp.ActiveModelReference.Levels.Find(DefaultLevelName, null);
            }
            return level;
        }
        #endregion
    }
}
