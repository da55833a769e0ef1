// Stand-in for the Tekla Structures Open API (assembly Tekla.Structures.Model): only the members this repo calls.
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    /// <summary>An object that can be inserted into the open model and carry user properties.</summary>
    public abstract class ModelObject
    {
        public Identifier Identifier { get; set; } = new Identifier();

        internal Dictionary<string, object> UserProperties { get; private set; } = new Dictionary<string, object>();

        /// <summary>The points that place the object; moving the object moves them.</summary>
        internal virtual IEnumerable<Point> Points => Enumerable.Empty<Point>();

        internal bool IsInModel => ModelDatabase.Current?.Objects.Contains(this) ?? false;

        public virtual bool Insert()
        {
            var db = ModelDatabase.Current;
            if (db == null || IsInModel) return false;
            Identifier = new Identifier { ID = ++db.LastId };
            db.Objects.Add(this);
            db.Saved = false;
            return true;
        }

        public bool Delete()
        {
            var db = ModelDatabase.Current;
            if (db == null || !db.Objects.Remove(this)) return false;
            db.Saved = false;
            return true;
        }

        public bool SetUserProperty(string name, string value) => SetProperty(name, value);

        public bool SetUserProperty(string name, double value) => SetProperty(name, value);

        public bool SetUserProperty(string name, int value) => SetProperty(name, value);

        private bool SetProperty(string name, object value)
        {
            UserProperties[name] = value;
            return true;
        }

        public bool GetUserProperty(string name, ref string value)
        {
            if (!(UserProperties.TryGetValue(name, out var stored) && stored is string s)) return false;
            value = s;
            return true;
        }

        /// <summary>A copy that is not yet in the model, with its own points.</summary>
        internal virtual ModelObject Clone()
        {
            var copy = (ModelObject)MemberwiseClone();
            copy.Identifier = new Identifier();
            copy.UserProperties = new Dictionary<string, object>(UserProperties);
            return copy;
        }
    }

    public abstract class Boolean : ModelObject
    {
        public ModelObject Father { get; set; }
    }

    public class BooleanPart : Boolean
    {
        public enum BooleanTypeEnum { BOOLEAN_ADD, BOOLEAN_CUT }

        public BooleanTypeEnum Type { get; set; }

        internal Part OperativePart { get; private set; }

        public bool SetOperativePart(Part part)
        {
            OperativePart = (Part)part.Clone();
            return true;
        }

        internal override IEnumerable<Point> Points => OperativePart?.Points ?? Enumerable.Empty<Point>();
    }

    public class Profile
    {
        public string ProfileString { get; set; } = string.Empty;
    }

    public class Material
    {
        public string MaterialString { get; set; } = string.Empty;
    }

    public class Position
    {
        /// <summary>
        /// Only some of Tekla's values exist here (Tekla also has BEHIND, LEFT, RIGHT, BACK and
        /// BELOW), and Tekla's depth, plane and rotation offsets are absent.
        /// </summary>
        public enum DepthEnum { MIDDLE, FRONT }
        public enum PlaneEnum { MIDDLE }
        public enum RotationEnum { FRONT, TOP }

        public DepthEnum Depth { get; set; }
        public PlaneEnum Plane { get; set; }
        public RotationEnum Rotation { get; set; }
    }

    public abstract class Part : ModelObject
    {
        public Material Material { get; set; } = new Material();
        public Profile Profile { get; set; } = new Profile();
        public Position Position { get; set; } = new Position();
        public string Finish { get; set; } = string.Empty;
        public string Class { get; set; } = string.Empty;
    }

    public class Beam : Part
    {
        /// <summary>
        /// Tekla's Beam has public StartPoint and EndPoint properties; here they are internal
        /// fields that callers outside the stub can set only through the constructor.
        /// </summary>
        internal Point StartPoint = new Point(), EndPoint = new Point();

        public Beam() { }

        public Beam(Point startPoint, Point endPoint)
        {
            StartPoint = startPoint.Clone();
            EndPoint = endPoint.Clone();
        }

        internal override IEnumerable<Point> Points => new[] { StartPoint, EndPoint };

        internal override ModelObject Clone()
        {
            var copy = (Beam)base.Clone();
            copy.StartPoint = StartPoint.Clone();
            copy.EndPoint = EndPoint.Clone();
            return copy;
        }
    }

    public class Chamfer
    {
        public enum ChamferTypeEnum { CHAMFER_ARC_POINT, CHAMFER_ROUNDING, CHAMFER_ARC }

        /// <summary>
        /// These are public in Tekla's Chamfer; here they are internal, so only the constructor
        /// sets them.
        /// </summary>
        internal double X, Y;
        internal ChamferTypeEnum Type;

        public Chamfer(double x, double y, ChamferTypeEnum type)
        {
            X = x; Y = y; Type = type;
        }
    }

    /// <summary>
    /// Tekla's ContourPoint derives from Point; this stub instead holds a copy of the given point
    /// and the chamfer in internal fields.
    /// </summary>
    public class ContourPoint
    {
        internal Point Point;
        internal Chamfer Chamfer;

        public ContourPoint(Point point, Chamfer chamfer)
        {
            Point = point.Clone();
            Chamfer = chamfer;
        }
    }

    /// <summary>Base of the parts given by a contour: PolyBeam and ContourPlate.</summary>
    public abstract class ContourPart : Part
    {
        /// <summary>
        /// Tekla exposes these points through a public Contour object; here they are an internal
        /// list that callers fill through AddContourPoint.
        /// </summary>
        internal List<ContourPoint> Contour = new List<ContourPoint>();

        public bool AddContourPoint(ContourPoint contourPoint)
        {
            Contour.Add(contourPoint);
            return true;
        }

        internal override IEnumerable<Point> Points => Contour.Select(c => c.Point);

        internal override ModelObject Clone()
        {
            var copy = (ContourPart)base.Clone();
            copy.Contour = Contour.Select(c => new ContourPoint(c.Point, c.Chamfer)).ToList();
            return copy;
        }
    }

    public class PolyBeam : ContourPart
    {
    }

    public class ContourPlate : ContourPart
    {
    }

    /// <summary>A plug-in component: its name and number select the plug-in, its attributes are handed to it.</summary>
    public class Component : ModelObject
    {
        public string Name { get; set; } = string.Empty;

        public int Number { get; set; }

        internal Dictionary<string, object> Attributes { get; private set; } = new Dictionary<string, object>();

        internal ComponentInput Input { get; private set; }

        public bool SetAttribute(string name, string value) => SetValue(name, value);

        public bool SetAttribute(string name, double value) => SetValue(name, value);

        public bool SetAttribute(string name, int value) => SetValue(name, value);

        private bool SetValue(string name, object value)
        {
            Attributes[name] = value;
            return true;
        }

        public bool SetComponentInput(ComponentInput input)
        {
            Input = input;
            return true;
        }

        /// <summary>A component needs its name and its input to be inserted.</summary>
        public override bool Insert() => !string.IsNullOrEmpty(Name) && Input != null && base.Insert();

        internal override IEnumerable<Point> Points => Input?.Positions ?? Enumerable.Empty<Point>();
    }

    public class ComponentInput
    {
        internal readonly List<Point> Positions = new List<Point>();

        public bool AddOneInputPosition(Point position)
        {
            Positions.Add(position.Clone());
            return true;
        }
    }
}
