using Dravarix.Habitus.Geometry;

namespace DRALAVIK.S3D.Content.Support.Symbols.Geometry.Extensions;

using Ingr.SP3D.Common.Middle;

/// <summary>
/// Extension methods for the Orientation.
/// </summary>
public static class Ibw_OrientationExtension
{
    /// <summary>
    /// Converts the rotation of the orientation to a Matrix4X4.
    /// </summary>
    internal static Matrix4X4 ToMatrix4X4(this Orientation orientation)
        => orientation.RotationMatrix.ToMatrix4X4();
}
