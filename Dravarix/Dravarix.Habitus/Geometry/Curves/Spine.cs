using System.Windows.Media.Media3D;

namespace Dravarix.Habitus.Geometry.Curves
{
    /// <summary>Straight path of a profile swept from Start to End; YDirection steers the profile frame.</summary>
    public class Spine
    {
        public Spine(Point3D start, Point3D end, Vector3D yDirection)
        {
            Start = start;
            End = end;
            YDirection = yDirection;
        }

        public Point3D Start { get; }
        public Point3D End { get; }
        public Vector3D YDirection { get; }
    }
}
