/*
 * Copies a WPF Vector3D's components into an S3D Position or Vector, so the same components can
 * serve as either type.
 */
using System.Windows.Media.Media3D;

namespace DRALAVIK.S3D.Content.Support.Symbols.Geometry.Extensions;

using Ingr.SP3D.Common.Middle;

public static class Vector3Dextension
{
    public static Position ToPosition(this Vector3D v)
    {
        return new Position(v.X, v.Y, v.Z);
    }

    public static Vector ToVector(this Vector3D v3D)
    {
        return new Vector(v3D.X, v3D.Y, v3D.Z);
    }
}
