/*
 * Classifies a 3D vector as vertical when it lies within 45 degrees of the Z axis in either
 * direction, and as horizontal otherwise.
 */
using System;
using Autodesk.AutoCAD.Geometry;

namespace DRALAVIK.AutoCAD.Plugin.Utilities
{
    public static class Calculations
    {
        public enum Orientation { Horizontal, Vertical }

        public static Orientation GetVectorOrientation(Vector3d v)
        { 

            double angle = Vector3d.ZAxis.GetAngleTo(v);
            angle = Math.Abs(angle);
            double c = (Math.PI / 4);
            // Boundaries are exclusive: (1,0,1) lies exactly π/4 from Z and is classed horizontal.
            if (0 <= angle && angle < c)
            {
                return (Orientation.Vertical);
            }
            if ((Math.PI + c) < angle && angle <= (2 * Math.PI))
            {
                return (Orientation.Vertical);
            }
            if ((Math.PI - c) < angle && angle < (Math.PI + c))
            {
                return (Orientation.Vertical);
            }
            return (Orientation.Horizontal);
        }
    }
}
