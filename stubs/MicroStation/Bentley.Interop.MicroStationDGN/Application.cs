// Stand-in for MicroStation's COM object model (Bentley.Interop.MicroStationDGN application, model, commands):
// only the members this product calls. Elements, levels and colours are kept in lists; vector and matrix
// functions do plain arithmetic. Methods the product calls both with and without ref have both forms.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bentley.Interop.MicroStationDGN
{
    public enum MsdDrawingMode
    {
        Normal,
        MsdDrawingModeNormal = Normal
    }

    public enum MsdFillMode
    {
        msdFillModeFilled,
        msdFillModeNotFilled
    }

    public enum MsdMessageCenterPriority
    {
        Error,
        msdMessageCenterPriorityError = Error,
        msdMessageCenterPriorityInfo
    }

    public enum MsdConstants
    {
    }

    public class View
    {
    }

    public interface IPrimitiveCommandEvents
    {
        void Start();
        void Keyin(string keyin);
        void DataPoint(ref Point3d point, View view);
        void Reset();
        void Cleanup();
        void Dynamics(ref Point3d point, View view, MsdDrawingMode drawMode);
    }

    public class Level
    {
        internal Level(string name, int color) { Name = name; ElementColor = color; }
        internal string Name { get; }
        public int ElementColor { get; }
    }

    public class Levels
    {
        internal readonly List<Level> All = new List<Level> { new Level("Default", 0) };

        /// <summary>The level of that name, else the fallback.</summary>
        public Level Find(string name, Level fallback) => All.FirstOrDefault(l => l.Name == name) ?? fallback;
    }

    public class ModelReference
    {
        private static int nextId = 1;
        private readonly int id = nextId++;
        internal readonly List<Element> Elements = new List<Element>();
        internal readonly List<int> Colors = new List<int>();

        public Levels Levels { get; } = new Levels();
        public MeasurementUnit StorageUnit { get; set; } = new MeasurementUnit { Label = "m", UnitsPerMeter = 1 };
        public MeasurementUnit MasterUnit { get; set; } = new MeasurementUnit { Label = "m", UnitsPerMeter = 1 };
        public MeasurementUnit SubUnit { get; set; } = new MeasurementUnit { Label = "mm", UnitsPerMeter = 1000 };

        public void AddElement(Element element) { Elements.Add(element); }

        /// <summary>The index of the colour in the model's colour table, added when new.</summary>
        public int InternalColorFromRGBColor(int rgb)
        {
            if (!Colors.Contains(rgb)) Colors.Add(rgb);
            return Colors.IndexOf(rgb);
        }

        /// <summary>
        /// Gives a counter that starts at 1 and rises with each new model, where MicroStation
        /// returns a pointer to the native model reference.
        /// </summary>
        public int MdlModelRefP() => id;
    }

    /// <summary>Runs one primitive command at a time.</summary>
    public class CommandState
    {
        internal IPrimitiveCommandEvents Primitive;
        internal bool Dynamics;

        public string CommandName { get; set; }

        /// <summary>
        /// allowDefault is ignored, Start is called at once, and a primitive that is already
        /// running gets no Cleanup call; MicroStation cleans up the command being replaced.
        /// </summary>
        public void StartPrimitive(IPrimitiveCommandEvents command, bool allowDefault)
        {
            Primitive = command;
            command.Start();
        }

        /// <summary>
        /// Only sets a flag; nothing here ever calls the command's Dynamics, which MicroStation
        /// calls as the cursor moves while dynamics are on.
        /// </summary>
        public void StartDynamics() { Dynamics = true; }
        public void StopDynamics() { Dynamics = false; }
        /// <summary>
        /// Does nothing here; MicroStation restores its default cursor.
        /// </summary>
        public void SetDefaultCursor() { }
        /// <summary>
        /// Drops the primitive without calling its Cleanup, which MicroStation calls when the
        /// command ends.
        /// </summary>
        public void StartDefaultCommand() { Primitive = null; CommandName = null; }
    }

    public class MessageCenter
    {
        internal readonly List<string> Messages = new List<string>();

        public string StatusPrompt { get; set; }

        /// <summary>
        /// Only the message text is kept; details, priority and openAlertBox are ignored, so no
        /// alert box opens as it can in MicroStation.
        /// </summary>
        public void AddMessage(string message, string details, MsdMessageCenterPriority priority, bool openAlertBox) { Messages.Add(message); }
    }

    public class SmartSolid
    {
        /// <summary>A box centred on the origin: its eight corners.</summary>
        public SmartSolidElement CreateSlab(Element template, double x, double y, double z) =>
            new SmartSolidElement(from sx in new[] { -0.5, 0.5 } from sy in new[] { -0.5, 0.5 } from sz in new[] { -0.5, 0.5 }
                                  select new Point3d(sx * x, sy * y, sz * z));

        /// <summary>A cylinder along Z centred on the origin: both axis ends and a rim point on each face.</summary>
        public SmartSolidElement CreateCylinder(Element template, double radius, double height) =>
            new SmartSolidElement(new[] { new Point3d(0, 0, -height / 2), new Point3d(0, 0, height / 2), new Point3d(radius, 0, -height / 2), new Point3d(radius, 0, height / 2) });

        /// <summary>A torus about Z from the X axis: start, middle and end of its centre circle.</summary>
        public SmartSolidElement CreateTorus(Element template, double primaryRadius, double secondaryRadius, double sweepDegrees) =>
            new SmartSolidElement(new[] { 0, 0.5, 1 }.Select(f => f * sweepDegrees * Math.PI / 180).Select(a => new Point3d(primaryRadius * Math.Cos(a), primaryRadius * Math.Sin(a), 0)));

        /// <summary>The profile turned about the axis through center: the profile at start and end of the sweep.</summary>
        public Element RevolveProfile(Element profile, Point3d center, Vector3d axis, double sweepRadians, double thickness)
        {
            var end = Application.FixedPoint(Application.AxisRotation(axis, sweepRadians), center);
            return new SmartSolidElement(profile.Points.Concat(profile.Points.Select(p => end.Times(p))));
        }

        /// <summary>The outline and its copy moved by distance along the outline's normal.</summary>
        public SmartSolidElement ExtrudeClosedPlanarCurve(Element profile, double distance, double thickness, bool capped)
        {
            var n = profile is ComplexShapeElement shape ? shape.Normal : new Vector3d(0, 0, 1);
            var points = profile.Points.ToList();
            return new SmartSolidElement(points.Concat(points.Select(p => new Point3d(p.X + n.X * distance, p.Y + n.Y * distance, p.Z + n.Z * distance)))) { Capped = capped };
        }

        public SmartSolidElement SolidUnion(SmartSolidElement solid1, SmartSolidElement solid2)
        {
            var result = new SmartSolidElement(null);
            result.United.Add(solid1);
            result.United.Add(solid2);
            return result;
        }

        public SmartSolidElement SolidSubtract(SmartSolidElement solid1, SmartSolidElement solid2)
        {
            var result = new SmartSolidElement(null);
            result.United.Add(solid1);
            result.Subtracted.Add(solid2);
            return result;
        }

        /// <summary>One solid with the element's geometry.</summary>
        public ElementEnumerator ConvertToSmartSolidElement(Element element) =>
            new ElementEnumerator(new[] { new SmartSolidElement(element.Points) });
    }

    public class Application
    {
        public ModelReference ActiveModelReference { get; } = new ModelReference();
        public CommandState CommandState { get; } = new CommandState();
        public MessageCenter MessageCenter { get; } = new MessageCenter();
        public SmartSolid SmartSolid { get; } = new SmartSolid();
        /// <summary>
        /// Reports this stub assembly's version, not MicroStation's version string.
        /// </summary>
        public string Version => typeof(Application).Assembly.GetName().Version.ToString();

        internal readonly List<string> Status = new List<string>();
        internal MsdDrawingMode? LastRedrawAll;

        public void ShowStatus(string message) { Status.Add(message); }
        public void ShowError(string message) { Status.Add(message); }
        /// <summary>
        /// Records the mode without drawing anything, where MicroStation redraws its views.
        /// </summary>
        public void RedrawAllViews(MsdDrawingMode mode) { LastRedrawAll = mode; }

        public double Radians(double degrees) => degrees * Math.PI / 180;

        #region elements

        /// <summary>
        /// Each creator below that takes a template ignores it, and so are the fill mode,
        /// isPointCell and rotation arguments of CreateShapeElement1, CreateComplexShapeElement1,
        /// CreateCellElement1, CreateConeElement1 and CreateTextElement1; MicroStation takes
        /// symbology such as level and colour from the template.
        /// </summary>
        public LineElement CreateLineElement1(Element template, ref Point3d[] points) => new LineElement(points);
        public LineElement CreateLineElement2(Element template, Point3d start, Point3d end) => new LineElement(new[] { start, end });
        public LineElement CreateLineElement2(Element template, ref Point3d start, ref Point3d end) => CreateLineElement2(template, start, end);
        public ShapeElement CreateShapeElement1(Element template, ref Point3d[] points, MsdFillMode fill) => new ShapeElement(points, fill);
        public CurveElement CreateCurveElement1(Element template, Point3d[] points) => new CurveElement(points);

        public CellElement CreateCellElement1(string name, Element[] elements, Point3d origin, bool isPointCell) => new CellElement(name, elements, origin);
        public CellElement CreateCellElement1(string name, ref Element[] elements, ref Point3d origin, bool isPointCell) => CreateCellElement1(name, elements, origin, isPointCell);

        public ComplexShapeElement CreateComplexShapeElement1(ChainableElement[] chain, MsdFillMode fill) => new ComplexShapeElement(chain);
        public ComplexShapeElement CreateComplexShapeElement1(ref ChainableElement[] chain, MsdFillMode fill) => CreateComplexShapeElement1(chain, fill);

        /// <summary>
        /// The centre is dropped and only start and end are kept, whereas MicroStation uses the
        /// centre to shape the arc between them.
        /// </summary>
        public ArcElement CreateArcElement1(Element template, Point3d start, Point3d center, Point3d end) => new ArcElement(new[] { start, end });

        /// <summary>Start, middle and end of the arc.</summary>
        public ArcElement CreateArcElement2(Element template, Point3d center, double radius1, double radius2, Matrix3d rotation, double startRadians, double sweepRadians) =>
            new ArcElement(new[] { 0, 0.5, 1 }.Select(f => startRadians + f * sweepRadians).Select(a =>
            {
                var v = rotation.Times(new Vector3d(radius1 * Math.Cos(a), radius2 * Math.Sin(a), 0));
                return new Point3d(center.X + v.X, center.Y + v.Y, center.Z + v.Z);
            }));

        public ConeElement CreateConeElement1(Element template, double baseRadius, Point3d baseCenter, double topRadius, Point3d topCenter, Matrix3d rotation) =>
            new ConeElement(baseRadius, baseCenter, topRadius, topCenter);

        public TextElement CreateTextElement1(Element template, string text, ref Point3d origin, ref Matrix3d rotation) => new TextElement(text, origin);

        #endregion

        #region points and vectors

        public Point3d Point3dAdd(Point3d a, Point3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public Point3d Point3dSubtract(Point3d a, Point3d b) => new Point3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public Point3d Point3dFromVector3d(Vector3d v) => new Point3d(v.X, v.Y, v.Z);
        public Point3d Point3dFromVector3d(ref Vector3d v) => Point3dFromVector3d(v);
        public Point3d Point3dFromTransform3dTimesPoint3d(Transform3d transform, Point3d point) => transform.Times(point);

        public Vector3d Vector3dScale(Vector3d v, double scale) => new Vector3d(v.X * scale, v.Y * scale, v.Z * scale);
        public Vector3d Vector3dScale(ref Vector3d v, double scale) => Vector3dScale(v, scale);
        public Vector3d Vector3dSubtract(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public Vector3d Vector3dSubtract(ref Vector3d a, ref Vector3d b) => Vector3dSubtract(a, b);
        public Vector3d Vector3dFromMatrix3dTransposeTimesVector3d(ref Matrix3d matrix, ref Vector3d v) => matrix.Transposed.Times(v);
        public Vector3d Vector3dCrossProduct(Vector3d a, Vector3d b) => new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        public Vector3d Vector3dNegate(Vector3d v) => new Vector3d(-v.X, -v.Y, -v.Z);

        public Vector3d Vector3dNormalize(Vector3d v)
        {
            var len = v.Length;
            return len == 0 ? v : new Vector3d(v.X / len, v.Y / len, v.Z / len);
        }

        public double Vector3dAngleBetweenVectors(Vector3d a, Vector3d b)
        {
            var len = a.Length * b.Length;
            return len == 0 ? 0 : Math.Acos(Math.Max(-1, Math.Min(1, Matrix3d.Dot(a, b) / len)));
        }

        public double Vector3dDistanceXY(Vector3d a, Vector3d b) => Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));

        #endregion

        #region matrices and transforms

        public Matrix3d Matrix3dIdentity() => Matrix3d.Identity;
        public Matrix3d Matrix3dFromScale(double scale) => new Matrix3d(scale, 0, 0, 0, scale, 0, 0, 0, scale);
        public Matrix3d Matrix3dFromPoint3dColumns(Point3d x, Point3d y, Point3d z) => new Matrix3d(x.X, y.X, z.X, x.Y, y.Y, z.Y, x.Z, y.Z, z.Z);
        public Matrix3d Matrix3dFromVectorAndRotationAngle(Point3d axis, double radians) => AxisRotation(new Vector3d(axis.X, axis.Y, axis.Z), radians);
        public Transform3d Transform3dFromMatrix3d(Matrix3d matrix) => new Transform3d { Matrix = matrix };
        public Transform3d Transform3dFromMatrix3dPoint3d(Matrix3d matrix, Point3d translation) =>
            new Transform3d { Matrix = matrix, Translation = new Vector3d(translation.X, translation.Y, translation.Z) };
        public Transform3d Transform3dFromMatrix3dAndFixedPoint3d(Matrix3d matrix, Point3d fixedPoint) => FixedPoint(matrix, fixedPoint);

        /// <summary>Right-handed rotation about the axis (Rodrigues).</summary>
        internal static Matrix3d AxisRotation(Vector3d axis, double radians)
        {
            var len = axis.Length;
            double x = axis.X / len, y = axis.Y / len, z = axis.Z / len;
            double c = Math.Cos(radians), s = Math.Sin(radians), t = 1 - c;
            return new Matrix3d(t * x * x + c, t * x * y - s * z, t * x * z + s * y,
                                t * x * y + s * z, t * y * y + c, t * y * z - s * x,
                                t * x * z - s * y, t * y * z + s * x, t * z * z + c);
        }

        /// <summary>The matrix applied about the fixed point: p' = M (p - f) + f.</summary>
        internal static Transform3d FixedPoint(Matrix3d matrix, Point3d f)
        {
            var mf = matrix.Times(new Vector3d(f.X, f.Y, f.Z));
            return new Transform3d { Matrix = matrix, Translation = new Vector3d(f.X - mf.X, f.Y - mf.Y, f.Z - mf.Z) };
        }

        #endregion
    }
}
