using System.Collections.Generic;
using System.Windows.Media.Media3D;

using Dravarix.Habitus.Geometry;

namespace DRALAVIK.S3D.Content.Support.Symbols.Geometry.Extensions;

using Ingr.SP3D.Common.Middle;

/// <summary>
/// Extension methods to help manipulate Geometry3d instances.
/// </summary>
public static class Geometry3dExtensionClass
{
    /// <summary>
    /// Transforms the element by the given orientation.
    /// </summary>
    ///  <param name="element">the element to transform</param>
    ///  <param name="orientation">
    ///       The orientation containing the transformation.
    ///  </param>
    internal static void TransformBy(
        this Geometry3d element,
        Orientation     orientation)
    {
        // Only the rotation of the orientation goes into the matrix, so any origin it holds has no
        // effect.
        var s3dOrientation = orientation.ToMatrix4X4();
        element.Transform(s3dOrientation);
    }

    internal static void Move(
        this IEnumerable<Geometry3d> elements,
        double                       x,
        double                       y,
        double                       z)
    {
        // Each element is moved by the same offset, and an empty sequence leaves nothing changed.
        foreach (var e in elements)
        {
            Move(e, x, y, z);
        }
    }

    /// <summary>
    /// The move.
    /// </summary>
    ///  <param name="element">element to move</param>
    ///  <param name="pt">vector to move element by</param>
    internal static void Move(this Geometry3d element, Point3D pt)
    {
        element.Move(pt.X, pt.Y, pt.Z);
    }

    /// <summary>
    /// The move.
    /// </summary>
    ///  <param name="entity">element to move</param>
    ///  <param name="v">vector to move element by</param>
    internal static void Move(this Geometry3d entity, Vector v)
    {
        entity.Move(v.X, v.Y, v.Z);
    }

    /// <summary>
    /// The move.
    /// </summary>
    ///  <param name="entity">element to move</param>
    ///  <param name="pt">vector to move element by</param>
    internal static void Move(this Geometry3d entity, Position pt)
    {
        entity.Move(pt.X, pt.Y, pt.Z);
    }

    /// <summary>
    /// The move.
    /// </summary>
    ///  <param name="element">element to move</param>
    ///  <param name="x">The x.</param>
    ///  <param name="y">The y.</param>
    ///  <param name="z">The z.</param>
    internal static void Move(
        this Geometry3d element,
        double          x,
        double          y,
        double          z)
    {
        // A new Matrix4X4 is assumed to start as identity, so only the translation is applied.
        Matrix4X4 newPosition = new Matrix4X4();
        newPosition.Translate(new Vector(x, y, z));
        element.Transform(newPosition);
    }

    /// <summary>
    /// Rotate element about X axis
    /// </summary>
    ///  <param name="element">
    /// The element.
    /// </param>
    ///  <param name="angle">
    /// The angle in radians.
    /// </param>
    internal static void RotateAboutX(this Geometry3d element, double angle)
    {
        // The rotation axis passes through the world origin, not the element's own origin, so an
        // element away from the origin also moves.
        Matrix4X4 newPosition = new Matrix4X4();
        newPosition.Rotate(
            angle,
            new Vector(1, 0, 0),
            new Position(0, 0, 0));
        element.Transform(newPosition);
    }

    /// <summary>
    /// Rotate element about Y axis
    /// </summary>
    ///  <param name="element">
    /// The element.
    /// </param>
    ///  <param name="angle">
    /// The angle in radians.
    /// </param>
    internal static void RotateAboutY(this Geometry3d element, double angle)
    {
        Matrix4X4 newPosition = new Matrix4X4();
        newPosition.Rotate(angle, new Vector(0, 1, 0), new Position(0, 0, 0));
        element.Transform(newPosition);
    }

    /// <summary>
    /// Rotate element about Z axis
    /// </summary>
    ///  <param name="element">
    /// The element.
    /// </param>
    ///  <param name="angle">
    /// The angle in radians.
    /// </param>
    internal static void RotateAboutZ(this Geometry3d element, double angle)
    {
        Matrix4X4 newPosition = new Matrix4X4();
        newPosition.Rotate(angle, new Vector(0, 0, 1), new Position(0, 0, 0));
        element.Transform(newPosition);
    }

    /// <summary>
    /// Sets the level.
    /// </summary>
    ///  <param name="element">
    ///       The element.
    ///  </param>
    ///  <param name="LevelName">
    ///       Name of the level.
    ///  </param>
    internal static void SetLevel(this Geometry3d element, string LevelName)
    {
        // Returns early on null and otherwise leaves the element unchanged.
        if (element is null)
            return;
    }

    /// <summary>
    /// Sets the color of the Geometry3d.
    /// </summary>
    ///  <param name="element">
    ///       The element.
    ///  </param>
    ///  <param name="color">
    ///       The color.
    ///  </param>
    internal static void SetColor(this Geometry3d element, uint color)
    {
        // Returns early on null and otherwise leaves the element unchanged.
        if (element is null)
            return;
    }

}
