using System.Windows.Media.Media3D;
using Dravarix.Habitus.Model.Primitives;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using DRALAVIK.Painter;
using Matrix3d = Autodesk.AutoCAD.Geometry.Matrix3d;
using Matrix3D = System.Windows.Media.Media3D.Matrix3D;
using Dravarix.Habitus.Geometry;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace DRALAVIK.AutoCAD.Painter {
  /// <summary>
  /// Static helpers that apply AutoCAD matrices to entities in place.
  /// </summary>
  public class Transform {
    #region Extensions
    /// <summary>
    /// Applies a transform to a planar region.
    /// </summary>
    /// <param name="entity">The entity to transform.</param>
    /// <param name="matrix">The transformation matrix to apply.</param>
    public static void TransformBy(Entity entity, Matrix3d matrix) => entity.TransformBy(matrix);
    #endregion

    #region Rotation
    /// <summary>
    /// Rotates an entity around a given axis.
    /// </summary>
    /// <param name="representation">The entity to rotate.</param>
    /// <param name="rotation">The angle of rotation.</param>
    /// <param name="axis">The axis around which the entity is rotated.</param>
    public static void RotateAboutAxis(Entity representation, Axes axis, double rotation) {
      Vector3d vector = GetVector(axis);
      RotateAboutAxis(representation, rotation, vector);
    }

    /// <summary>
    /// The angle is passed straight to Matrix3d.Rotation, which takes radians, so callers must pass
    /// radians despite the parameter name.
    /// </summary>
    private static void RotateAboutAxis(Entity representation, double rotationDegrees, Vector3d rotationVector) {
      var rotationCenter = Geometry.GetRotationCenter(representation);
      Matrix3d matAlign = Matrix3d.Rotation(rotationDegrees, rotationVector, rotationCenter);
      representation.TransformBy(matAlign);
    }

    /// <summary>
    /// Rotates an entity around a given axis
    /// </summary>
    /// <param name="representation">The entity to rotate.</param>
    /// <param name="radians">The angle of rotation in radians.</param>
    /// <param name="axis">The axis around which the entity is rotated.</param>
    public static void RotateAboutAxisRadian(Entity representation, double radians, Vector3d axis, bool rotateAroundCenter = true) {
      Matrix3d matAlign;

      // With rotateAroundCenter false the pivot is the world origin, so an entity away from the
      // origin also moves.
      if (rotateAroundCenter) {
        var rotationCenter = Geometry.GetRotationCenter(representation);
        matAlign = Matrix3d.Rotation(radians, axis, rotationCenter);
      } else {
        matAlign = Matrix3d.Rotation(radians, axis, Point3d.Origin);
      }

      representation.TransformBy(matAlign);
    }

    /// <summary>
    /// Rotates an entity around the x axis.
    /// </summary>
    /// <param name="representation">The entity to rotate.</param>
    /// <param name="rotation">The angle of rotation.</param>
    public static void RotateAboutX(Entity representation, double rotation) {
      Vector3d vector = GetVector(Axes.X);
      RotateAboutAxis(representation, rotation, vector);
    }

    /// <summary>
    /// Rotates an entity around the y axis.
    /// </summary>
    /// <param name="representation">The entity to rotate.</param>
    /// <param name="rotation">The angle of rotation.</param>
    public static void RotateAboutY(Entity representation, double rotation) {
      Vector3d vector = GetVector(Axes.Y);
      RotateAboutAxis(representation, rotation, vector);
    }

    #endregion
    #region Movement

    public static void Move(Entity representation, double xShift, double yShift, double zShift) {
      var shiftVector = new Vector3d(xShift, yShift, zShift);
      representation.TransformBy(Matrix3d.Displacement(shiftVector));
    }

    /// <summary>
    /// Moves an entity by a given shift vector.
    /// </summary>
    /// <param name="representation">The entity to move.</param>
    /// <param name="shiftVector">The vector indicating the shift magnitude in each direction.</param>
    public static void Move(Entity representation, Vector3d shiftVector) => representation.TransformBy(Matrix3d.Displacement(shiftVector));

    /// <summary>
    /// Moves an entity by a given shift vector.
    /// </summary>
    /// <param name="representation">The entity to move.</param>
    /// <param name="shiftVector">The vector indicating the shift magnitude in each direction.</param>
    public static void Move(Geometry representation, Vector3d shiftVector) => representation.Solid.TransformBy(Matrix3d.Displacement(shiftVector));
    #endregion

    #region Mirroring
    /// <summary>
    /// Mirrors an <see cref="Entity"/> using a given plane.
    /// </summary>
    /// <param name="representation">The entity to mirror.</param>
    /// <param name="planeOrigin">The origin from which the plane starts.</param>
    /// <param name="normal">The normal which reflects the plane.</param>
    public static void MirrorAbout(Entity representation, Point3d planeOrigin, Vector3d normal) {
      Matrix3d mat = Matrix3d.Mirroring(new Autodesk.AutoCAD.Geometry.Plane(planeOrigin, normal));
      representation.TransformBy(mat);
    }

    /// <summary>
    /// Mirrors an entity about the x axis.
    /// </summary>
    /// <param name="representation">The entity to mirror.</param>
    public static void MirrorAboutX(Entity representation) {
      var vector = GetVector(Axes.X);
      var matrix = Matrix3d.Mirroring(new Line3d(Point3d.Origin, vector));
      representation.TransformBy(matrix);
    }

    /// <summary>
    /// Mirrors an entity about the y axis.
    /// </summary>
    /// <param name="representation">The entity to mirror.</param>
    public static void MirrorAboutY(Entity representation) {
      var vector = GetVector(Axes.Y);
      var matrix = Matrix3d.Mirroring(new Line3d(Point3d.Origin, vector));
      representation.TransformBy(matrix);
    }
    #endregion

    #region Utilities

    /// <summary>
    /// Applies a template transformation to an entity
    /// </summary>
    /// <param name="representation">The model body to transform.</param>
    /// <param name="matrix">The transformation matrix to apply.</param>
    public static void Generic(Entity representation, Matrix3d matrix) => representation.TransformBy(matrix);

    /// <summary>
    /// Applies an inverse transformation to a model body. 
    /// </summary>
    /// <param name="representation">The model body to transform.</param>
    /// <param name="matrix">The transformation matrix to apply.</param>
    public static void Invert(Entity representation, Matrix3d matrix) => representation.TransformBy(matrix.Inverse());

    public static void ScaleBy(Entity representation, double f) {
      // Scales about the world origin, so an entity off the origin also changes position.
      var matrix = Matrix3d.Scaling(f, Point3d.Origin);
      representation.TransformBy(matrix);
    }

    /// <summary>
    /// Gets a <see cref="Vector3d"/> from an enum.
    /// </summary>
    /// <param name="axis">The axis identifier.</param>
    /// <returns>A <see cref="Vector3d"/> according to the given axis.</returns>
    /// <exception cref="ArgumentException">Occurs, if the axis parameter has an invalid value.</exception>
    private static Vector3d GetVector(Axes axis) {
      return axis switch {
        Axes.Y => Vector3d.YAxis,
        Axes.X => Vector3d.XAxis,
        Axes.Z => Vector3d.ZAxis,
        _ => throw new ArgumentException("Invalid axis"),
      };
    }
    #endregion

    /// <summary>
    /// Copies the WPF matrix into AutoCAD order: WPF keeps the translation in the last row
    /// (OffsetX/Y/Z) while Matrix3d keeps it in the last column, so the values are transposed here.
    /// </summary>
    public static void TransformBy(Entity geometry, Matrix3D transform) {
      Matrix3d matrix = new Matrix3d(new double[] {
        transform.M11, transform.M21, transform.M31, transform.OffsetX,
        transform.M12, transform.M22, transform.M32, transform.OffsetY,
        transform.M13, transform.M23, transform.M33, transform.OffsetZ,
        transform.M14, transform.M24, transform.M34, transform.M44
      });

      geometry.TransformBy(matrix);
    }

    /// <summary>
    ///  If val is smaller than "epsilon" this returns true 
    /// </summary>
    public static bool IsZero(double val, double epsilon = 1e-9) => Math.Abs(val) < epsilon;

    public static Point3d ToPoint3d(Point3D p3D) => new Point3d(p3D.X, p3D.Y, p3D.Z);

    public static Vector3d ToVector3d(Vector3D v3D) => new Vector3d(v3D.X, v3D.Y, v3D.Z);
    /// <summary>
    /// Returns the 2D offset from center to p, e.g. p (5,3) and center (2,1) give (3,2).
    /// </summary>
    public static Vector2d ToVector3d(Point2D p, Point2D center) => new Vector2d(p.X - center.X, p.Y - center.Y);
  }
}
