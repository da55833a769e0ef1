/*
 * Extension helpers that lift a 2D point into 3D at Z = 0 and test whether two cylinder
 * descriptions describe the same body, even when one is stored from the opposite end.
 */
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model.Catalogs;
using Dravarix.Habitus.Model.Primitives;
using Dravarix.Habitus.Structures;

namespace DRALAVIK.MicroStation.Painter.Extensions {
    public static class IBW_Extension {

        internal static Point3d ToPoint3d(this Point2D p) {
            return new Point3d(p.X, p.Y, 0);
        }

        internal static bool Matching(this CylinderData data1, CylinderData data2) {
            if (data1.Height == data2.Height && data1.Diameter == data2.Diameter) {
                // Both cylinders start at the same bottom center and point along the same axis.
                if ((data1.BottomCenter == data2.BottomCenter) && (data1.Axis == data2.Axis)) {
                    return true;
                }
                // The reversed case: data2 with bottom (0,0,0), axis (0,0,1) and height 5 ends at
                // (0,0,5), so data1 with bottom (0,0,5) and axis (0,0,-1) matches it.
                if ((data1.Axis * -1 == data2.Axis) && (data1.BottomCenter == data2.BottomCenter + data2.Axis * data2.Height)) {
                    return true;
                }
            }
            return false;
        }
    }
}
