// Stand-in for BricsCAD's .NET API (Teigha.Geometry): only the members the plug-in calls, with plain real arithmetic.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Teigha.Geometry
{
  public struct Vector3d
  {
    public double X { get; }
    public double Y { get; }
    public double Z { get; }

    public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }

    public static Vector3d XAxis => new Vector3d(1, 0, 0);
    public static Vector3d YAxis => new Vector3d(0, 1, 0);
    public static Vector3d ZAxis => new Vector3d(0, 0, 1);

    public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

    public Vector3d GetNormal() { double l = Length; return l == 0 ? this : this / l; }

    public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

    public Vector3d Negate() => new Vector3d(-X, -Y, -Z);

    public Vector3d MultiplyBy(double f) => new Vector3d(X * f, Y * f, Z * f);

    /// <summary>Vectors take the linear part of the matrix only.</summary>
    public Vector3d TransformBy(Matrix3d m)
    {
      var e = m.Elements;
      return new Vector3d(e[0] * X + e[1] * Y + e[2] * Z, e[4] * X + e[5] * Y + e[6] * Z, e[8] * X + e[9] * Y + e[10] * Z);
    }

    internal double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;

    public static Vector3d operator *(Vector3d v, double f) => v.MultiplyBy(f);
    public static Vector3d operator *(double f, Vector3d v) => v.MultiplyBy(f);
    public static Vector3d operator /(Vector3d v, double f) => new Vector3d(v.X / f, v.Y / f, v.Z / f);
    public static Vector3d operator -(Vector3d v) => v.Negate();
    public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);
    public override bool Equals(object obj) => obj is Vector3d v && v == this;
    public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 31) ^ (Z.GetHashCode() * 961);
    public override string ToString() => ToString(CultureInfo.CurrentCulture);
    public string ToString(IFormatProvider provider) => string.Format(provider, "({0},{1},{2})", X, Y, Z);
  }

  public struct Point3d
  {
    public double X { get; }
    public double Y { get; }
    public double Z { get; }

    public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }

    public static Point3d Origin => new Point3d(0, 0, 0);

    public Point3d TransformBy(Matrix3d m)
    {
      var e = m.Elements;
      return new Point3d(e[0] * X + e[1] * Y + e[2] * Z + e[3], e[4] * X + e[5] * Y + e[6] * Z + e[7], e[8] * X + e[9] * Y + e[10] * Z + e[11]);
    }

    public Vector3d GetVectorTo(Point3d p) => new Vector3d(p.X - X, p.Y - Y, p.Z - Z);

    public Vector3d GetAsVector() => new Vector3d(X, Y, Z);

    public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
    public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
    public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Point3d operator *(Point3d p, double f) => new Point3d(p.X * f, p.Y * f, p.Z * f);
    public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    public static bool operator !=(Point3d a, Point3d b) => !(a == b);
    public override bool Equals(object obj) => obj is Point3d p && p == this;
    public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 31) ^ (Z.GetHashCode() * 961);
    public override string ToString() => ToString(CultureInfo.CurrentCulture);
    public string ToString(IFormatProvider provider) => string.Format(provider, "({0},{1},{2})", X, Y, Z);
  }

  public struct Point2d
  {
    public double X { get; }
    public double Y { get; }

    public Point2d(double x, double y) { X = x; Y = y; }

    public override string ToString() => string.Format(CultureInfo.CurrentCulture, "({0},{1})", X, Y);
  }

  /// <summary>
  /// A 4x4 matrix, row-major: the translation stands in elements 3, 7 and 11.
  /// </summary>
  public struct Matrix3d
  {
    private readonly double[] elements;

    public Matrix3d(double[] data)
    {
      if (data == null || data.Length != 16) throw new ArgumentException("16 values expected", nameof(data));
      elements = (double[])data.Clone();
    }

    internal double[] Elements => elements ?? Identity.elements;

    public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

    public static Matrix3d Displacement(Vector3d v) => new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });

    public static Matrix3d Scaling(double f, Point3d center)
      => new Matrix3d(new double[] { f, 0, 0, center.X * (1 - f), 0, f, 0, center.Y * (1 - f), 0, 0, f, center.Z * (1 - f), 0, 0, 0, 1 });

    /// <summary>Rotation by angle (radians, right hand) about the axis through center.</summary>
    public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
    {
      var n = axis.GetNormal();
      double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
      double x = n.X, y = n.Y, z = n.Z;
      var r = new Matrix3d(new double[]
      {
        t * x * x + c, t * x * y - s * z, t * x * z + s * y, 0,
        t * x * y + s * z, t * y * y + c, t * y * z - s * x, 0,
        t * x * z - s * y, t * y * z + s * x, t * z * z + c, 0,
        0, 0, 0, 1
      });
      return Displacement(center.GetAsVector()) * r * Displacement(center.GetAsVector().Negate());
    }

    /// <summary>Maps the "from" coordinate system onto the "to" coordinate system.</summary>
    public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
                                                 Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis)
      => FromAxes(toOrigin, toXAxis, toYAxis, toZAxis) * FromAxes(fromOrigin, fromXAxis, fromYAxis, fromZAxis).Inverse();

    /// <summary>World to the plane through the origin with this normal; the plane's X axis follows the arbitrary axis rule.</summary>
    public static Matrix3d WorldToPlane(Vector3d normal)
    {
      var z = normal.GetNormal();
      var x = (Math.Abs(z.X) < 1.0 / 64 && Math.Abs(z.Y) < 1.0 / 64 ? Vector3d.YAxis.CrossProduct(z) : Vector3d.ZAxis.CrossProduct(z)).GetNormal();
      var y = z.CrossProduct(x);
      return FromAxes(Point3d.Origin, x, y, z).Inverse();
    }

    private static Matrix3d FromAxes(Point3d o, Vector3d x, Vector3d y, Vector3d z)
      => new Matrix3d(new double[] { x.X, y.X, z.X, o.X, x.Y, y.Y, z.Y, o.Y, x.Z, y.Z, z.Z, o.Z, 0, 0, 0, 1 });

    public Matrix3d Inverse()
    {
      // Gauss-Jordan elimination with partial pivoting
      var a = (double[])Elements.Clone();
      var inv = (double[])Identity.elements;
      for (int col = 0; col < 4; col++)
      {
        int pivot = col;
        for (int row = col + 1; row < 4; row++)
          if (Math.Abs(a[row * 4 + col]) > Math.Abs(a[pivot * 4 + col])) pivot = row;
        if (Math.Abs(a[pivot * 4 + col]) < 1e-300) throw new InvalidOperationException("matrix is singular");
        for (int k = 0; k < 4; k++)
        {
          (a[col * 4 + k], a[pivot * 4 + k]) = (a[pivot * 4 + k], a[col * 4 + k]);
          (inv[col * 4 + k], inv[pivot * 4 + k]) = (inv[pivot * 4 + k], inv[col * 4 + k]);
        }
        double d = a[col * 4 + col];
        for (int k = 0; k < 4; k++) { a[col * 4 + k] /= d; inv[col * 4 + k] /= d; }
        for (int row = 0; row < 4; row++)
        {
          if (row == col) continue;
          double f = a[row * 4 + col];
          for (int k = 0; k < 4; k++) { a[row * 4 + k] -= f * a[col * 4 + k]; inv[row * 4 + k] -= f * inv[col * 4 + k]; }
        }
      }
      return new Matrix3d(inv);
    }

    public static Matrix3d operator *(Matrix3d a, Matrix3d b)
    {
      var x = a.Elements; var y = b.Elements;
      var r = new double[16];
      for (int i = 0; i < 4; i++)
        for (int j = 0; j < 4; j++)
          for (int k = 0; k < 4; k++)
            r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
      return new Matrix3d(r);
    }

    public override string ToString() => string.Join(",", Elements);
  }

  public class Point3dCollection : List<Point3d>, IDisposable
  {
    public Point3dCollection() { }

    public Point3dCollection(Point3d[] points) : base(points) { }

    public void Dispose() { }
  }

  public struct CoordinateSystem3d
  {
    public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis)
    {
      Origin = origin; Xaxis = xAxis; Yaxis = yAxis; Zaxis = xAxis.CrossProduct(yAxis);
    }

    public Point3d Origin { get; }
    public Vector3d Xaxis { get; }
    public Vector3d Yaxis { get; }
    public Vector3d Zaxis { get; }
  }
}
