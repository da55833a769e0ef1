/*
 * Builds a WPF Matrix3D that carries one coordinate frame onto another. The frame's origin is
 * moved to the world origin, rotated by two chained rotations, then moved to the target origin.
 * The first rotation turns the source Z axis onto the target Z axis. The second rotation then
 * turns the already rotated source X axis onto the target X axis. The overloads only unpack
 * Orientation or Anchor values into the eight-argument form.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;

using Dravarix.Habitus.Geometry;

namespace DRALAVIK.S3D.Content.Support.Symbols.Geometry.Extensions;

public class Matrix3Dextensions
{
    /// <summary>
    /// Radians-to-degrees factor, needed because the WPF Quaternion constructor takes its angle in
    /// degrees.
    /// </summary>
    private const double _180OverPI = 57.29577951308232;

    public static Matrix3D AlignCoordinateSystem(
        Point3D                                                      fromOrigin,
        Vector3D                                                     fromXAxis,
        Vector3D                                                     fromYAxis,
        Vector3D                                                     fromZAxis,
        Point3D                                                      toOrigin,
        Vector3D                                                     toXAxis,
        Vector3D                                                     toYAxis,
        Vector3D                                                     toZAxis)
    {
        // The axis for the first rotation is perpendicular to both Z axes. When the Z axes are
        // parallel or opposite, the cross product is zero, so fromYAxis is used as the axis
        // instead.
        Vector3D rotAxis = Vector3D.CrossProduct(fromZAxis, toZAxis);
        rotAxis = rotAxis.Normalized();
        if (rotAxis.Equals(new Vector3D(0, 0, 0)))
        {
            rotAxis = fromYAxis;
        }

        // The dot product is clamped, so rounding just above 1 does not give NaN. For example, axes at
        // 90 degrees give 1.5708 rad, which is 90 degrees.
        var rot1Angle = Math.Acos(Math.Max(-1.0, Math.Min(1.0, Vector3D.DotProduct(fromZAxis, toZAxis))))
                      * _180OverPI;
        var  quat1  = new Quaternion(rotAxis, rot1Angle);
        // The X axis is carried through the first rotation, so the second rotation is measured
        // from where X actually lands.
        Vector3D newXAxis = fromXAxis.RotateAround(ref rotAxis, rot1Angle);

        // Same scheme as for Z, applied to X. When X is already aligned or exactly reversed,
        // toZAxis is the fallback axis, which keeps the aligned Z axis in place.
        rotAxis = Vector3D.CrossProduct(newXAxis, toXAxis);
        var normRotAxis = rotAxis.Normalized();
        if (normRotAxis.Equals(new Vector3D(0, 0, 0)))
        {
            normRotAxis = toZAxis;
        }

        var rot2Angle =
            Math.Acos(Math.Max(-1.0, Math.Min(1.0, Vector3D.DotProduct(newXAxis, toXAxis)))) * _180OverPI;
        // Both rotations are combined into one quaternion, so the matrix applies them as a single
        // rotation about the world origin.
        var quatResult = new Quaternion(normRotAxis, rot2Angle) * quat1;

        // WPF Translate and Rotate append to the matrix in order: shift the source origin to zero,
        // rotate, then shift to toOrigin.
        var res = Matrix3D.Identity;
        res.Translate(
            new Vector3D(-fromOrigin.X, -fromOrigin.Y, -fromOrigin.Z));
        res.Rotate(quatResult);
        res.Translate(new Vector3D(toOrigin.X, toOrigin.Y, toOrigin.Z));
        return res;
    }

    public static Matrix3D AlignCoordinateSystem(
        Point3D     fromOrigin,
        Orientation orientation1,
        Point3D     toOrigin,
        Orientation orientation2)
    {
        return AlignCoordinateSystem(
            fromOrigin,
            orientation1.X,
            orientation1.Y,
            orientation1.Z,
            toOrigin,
            orientation2.X,
            orientation2.Y,
            orientation2.Z);
    }

    public static Matrix3D AlignCoordinateSystem(
        Anchor anchor1,
        Anchor anchor2)
    {
        return AlignCoordinateSystem(
            anchor1.Position,
            anchor1.Orientation,
            anchor2.Position,
            anchor2.Orientation);
    }
}
