using System.Windows.Media.Media3D;

namespace DRALAVIK.MicroStation.AddIn
{
    /// <summary>
    /// Описывает точку пространства.
    /// Позволяет выполнять арифметические операции между точками и векторами.
    /// </summary>
    public class Point3d
    {
        /// <summary>
        /// Внутреннее представление
        /// </summary>
        internal Bentley.Interop.MicroStationDGN.Point3d val;

        /// <summary>
        /// Converts a <see cref="Point3d"/> to a <see cref="Bentley.Interop.MicroStationDGN.Point3d"/>
        /// </summary>
        /// <param name="pt">Point to convert</param>
        /// <returns>Converted point</returns>
        public static implicit operator Bentley.Interop.MicroStationDGN.Point3d(Point3d pt) { return pt.val; }

        /// <summary>
        /// Converts a <see cref="Point3D"/> to a <see cref="Point3d"/>
        /// </summary>
        /// <param name="pt">Point to convert</param>
        /// <returns>Converted point</returns>
        public static implicit operator Point3d(Point3D pt) { return new Point3d(pt.X, pt.Y, pt.Z); }

        /// <summary>
        /// Converts a <see cref="Bentley.Interop.MicroStationDGN.Point3d"/> to a <see cref="Point3d"/>
        /// </summary>
        /// <param name="pt">Point to convert</param>
        /// <returns>Converted point</returns>
        public static implicit operator Point3d(Bentley.Interop.MicroStationDGN.Point3d pt) { return new Point3d(pt.X, pt.Y, pt.Z); }

        /// <summary>
        /// Converts a <see cref="Vector3D"/> to a <see cref="Point3d"/>
        /// </summary>
        /// <param name="v">Verctor to convert</param>
        /// <returns>Converted point</returns>
        public static implicit operator Point3d(Vector3D v) { return new Point3d(v.X, v.Y, v.Z); }

        /// <summary>
        /// Возвращает сумму координат двух точек.
        /// </summary>
        /// <param name="pt1">координаты в первой точке</param>
        /// <param name="pt2">координаты во второй точке</param>
        /// <returns>сумма координат</returns>
        public static Point3d operator +(Point3d pt1, Point3d pt2)
        {
            // Addition goes through the MicroStation COM application, so it only works while
            // ComApp is available. A null argument throws when its val is read.
            var instance = BentleyInteropClasses.ComApp;
            return new Point3d(instance.Point3dAdd(pt1.val, pt2.val));
        }

        /// <summary>
        /// Возвращает разницу координат двух точек.
        /// </summary>
        /// <param name="pt1">координаты в первой точке</param>
        /// <param name="pt2">координаты во второй точке</param>
        /// <returns>разница координат</returns>
        public static Vector3d operator -(Point3d pt1, Point3d pt2)
        {
            // Computed locally from the coordinates, with no COM call. Example: (5;5;5) minus
            // (1;2;3) gives vector (4;3;2).
            return new Vector3d(pt1.X - pt2.X, pt1.Y - pt2.Y, pt1.Z - pt2.Z);
        }

        /// <summary>
        /// Возвращает разницу координат точки и вектора.
        /// </summary>
        /// <param name="pt1">координаты точки</param>
        /// <param name="v">координаты вектора</param>
        /// <returns>разница координат</returns>
        public static Point3d operator -(Point3d pt1, Vector3d v)
        {
            // Subtracting two points yields a Vector3d, so the difference is converted back to a
            // point. Example: (5;5;5) minus (1;2;3) gives (4;3;2).
            return (Point3d)(pt1 - (Point3d)v).AsPoint3d;
        }

        /// <summary>
        /// Возвращает сумму координат точки и вектора.
        /// </summary>
        /// <param name="pt1">координаты точки</param>
        /// <param name="v">координаты вектора</param>
        /// <returns>сумма координат</returns>
        public static Point3d operator +(Point3d pt1, Vector3d v)
        {
            // The vector is converted through COM and then added through COM, so this makes two
            // application calls.
            return pt1 + (Point3d)v;
        }

        /// <summary>
        /// Возвращает масштабированную точку.
        /// </summary>
        /// <param name="pt1">координаты точки</param>
        /// <param name="scale">масштаб</param>
        /// <returns>масштабированную точку</returns>
        public static Point3d operator *(Point3d pt1, double scale)
        {
            // Scales relative to the origin. Example: (1;2;3) times 2 gives (2;4;6). A scale of 0
            // gives the origin, and a negative scale mirrors the point through it.
            return new Point3d(pt1.X * scale, pt1.Y * scale, pt1.Z * scale);
        }

        /// <summary>
        /// Converts a <see cref="Vector3d"/> into a <see cref="Point3d"/>
        /// </summary>
        /// <param name="v">Вектор с разницей координат</param>
        /// <returns>координаты</returns>
        public static explicit operator Point3d(Vector3d v)
        {
            // Unlike the implicit Vector3D conversion, this one needs the MicroStation
            // application.
            var instance = BentleyInteropClasses.ComApp;
            Bentley.Interop.MicroStationDGN.Vector3d vval = v.val;
            return new Point3d(instance.Point3dFromVector3d(vval));
        }

        /// <summary>
        /// Start point of 3D-coordinates.
        /// </summary>
        public static Point3d Origin { get { return new Point3d(0, 0, 0); } }
        /// <summary>
        /// This is the same as Origin. Each call builds a new point, so changing X, Y or Z on a
        /// returned value never affects later calls.
        /// </summary>
        public static Point3d Zero { get { return new Point3d(0, 0, 0); } }

        /// <summary>
        /// Get or set X-coordinate of the point.
        /// </summary>
        public double X { get { return val.X; } set { val.X = value; } }

        /// <summary>
        /// Get or set Y-coordinate of the point.
        /// </summary>
        public double Y { get { return val.Y; } set { val.Y = value; } }

        /// <summary>
        /// Get or set Z-coordinate of the point.
        /// </summary>
        public double Z { get { return val.Z; } set { val.Z = value; } }

        /// <summary>
        /// Create a <see cref="Point3d"/> from individual coordinates.
        /// </summary>
        /// <param name="x">X-coordinate of 3d-point</param>
        /// <param name="y">Y-coordinate of 3d-point</param>
        /// <param name="z">Z-coordinate of 3d-point</param>
        public Point3d(double x, double y, double z)
        {
            val = new Bentley.Interop.MicroStationDGN.Point3d { X = x, Y = y, Z = z };
        }

        /// <summary>
        /// Create point from COM value.
        /// </summary>
        /// <param name="point3d">COM value</param>
        public Point3d(Bentley.Interop.MicroStationDGN.Point3d point3d)
        {
            val = point3d;
        }

        /// <summary>
        /// Create a <see cref="Point3d"/> that equals <see cref="Origin"/>.
        /// </summary>
        public Point3d()
        {
            // Origin is a fresh point on every call, so this instance does not share its
            // coordinates with another Point3d.
            val = Origin;
        }

        /// <summary>
        /// Create a <see cref="Point3d"/> from <see cref="Point3D"/>.
        /// </summary>
        /// <param name="p">Point to copy from</param>
        public Point3d(Point3D p) : this(p.X, p.Y, p.Z) { }

        /// <summary>
        /// Create a <see cref="Point3d"/> from <see cref="Vector3D"/>.
        /// </summary>
        /// <param name="v">Vector to copy from</param>
        public Point3d(Vector3D v) : this(v.X, v.Y, v.Z) { }

        /// <summary>
        /// The 2D point is placed in the XY plane with Z = 0.
        /// </summary>
        public Point3d(Dravarix.Habitus.Geometry.Point2D p) : this(p.X, p.Y, 0.0) { }

        public override string ToString()
        {
            // Numbers use the current culture. The ';' separator keeps coordinates readable where
            // the decimal mark is a comma, as in "P(1,5;2;0)".
            return string.Format("P({0};{1};{2})", val.X, val.Y, val.Z);
        }
    }
}
