using System.Windows.Media.Media3D;
using Dravarix.Habitus.Model.Primitives;

namespace DRALAVIK.Painter.Extensions
{
    public  static class IBW_Extension
    {
        internal static Point3D ToPoint3d(this Dravarix.Habitus.Geometry.Point2D p)
        {
            return new Point3D(p.X, p.Y, 0);
        }

        /// <summary>
        /// Different anchors cannot give us full information about Geometry.
        /// Inverted axis with different directions and bottom center produce same resulting cylinder. 
        /// </summary>
        /// <param name="data1">first cylinder</param>
        /// <param name="data2">second cylinder</param>
        /// <returns>true - cylinders are same</returns>
        internal static bool Matching(this CylinderData data1, CylinderData data2)
        {
            // Exact floating-point comparison; tiny rounding differences make cylinders count as
            // different.
            if ((data1.Height == data2.Height) &&
                (data1.Diameter == data2.Diameter))
            {
                if ((data1.BottomCenter == data2.BottomCenter) &&
                    (data1.Axis == data2.Axis))
                    return true;

                if ((data1.Axis * -1 == data2.Axis) &&
                    (data1.BottomCenter == data2.BottomCenter + data2.Axis * data2.Height))
                    return true;
            }

            return false;
        }
    }
}
