/*
 * Converts WPF and 2D points into S3D Position values, component by component.
 */
using System.Windows.Media.Media3D;

namespace DRALAVIK.S3D.Content.Support.Symbols.Geometry.Extensions;

using Ingr.SP3D.Common.Middle;

using Dravarix.Habitus.Geometry;

public static class PositionExtension
{
    public static Position ToPosition(this Point3D point3D)
    {
        return new Position(point3D.X, point3D.Y, point3D.Z);
    }

    public static Position ToPosition(this Point2D point2D)
    {
        // The 2D point is placed on the plane Z = 0.
        return new Position(point2D.X, point2D.Y, 0);
    }
}
