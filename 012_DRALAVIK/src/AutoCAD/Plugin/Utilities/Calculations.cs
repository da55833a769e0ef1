using System;
using Teigha.Geometry;

namespace DRALAVIK.AutoCAD.Plugin.Utilities
{
    public static class Calculations
    {
        public enum Orientation { Horizontal, Vertical }

        /// <summary>
        /// A vector within 45° of +Z or −Z is vertical; anything else is horizontal. For example,
        /// 30° from Z is vertical, 90° is horizontal and 160° is vertical.
        /// </summary>
        public static Orientation GetVectorOrientation(Teigha.Geometry.Vector3d v)
        { 

            double angle = Teigha.Geometry.Vector3d.ZAxis.GetAngleTo(v);
            angle = Math.Abs(angle);
            double c = (Math.PI / 4);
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
