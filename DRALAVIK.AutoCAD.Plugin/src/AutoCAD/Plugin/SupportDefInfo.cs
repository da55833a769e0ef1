/*
 * Holds the values that describe one support: pipe centre, diameter and kind, support orientation,
 * two connection points with their normals, width, a trapeze offset and the hanger mark. Its
 * constructor is internal, so only this assembly creates instances.
 */
using Autodesk.AutoCAD.Geometry;


using AcDb = Autodesk.AutoCAD.DatabaseServices;

namespace DRALAVIK.AutoCAD.Plugin
{
    /// <summary>
    /// Implements <see cref="ISupportDefInfo"/> also encapsuling some properties which will
    /// nor be available out of the assembly.
    /// </summary>
    internal class SupportDefInfo : ISupportDefInfo
    {
        public string HangerMarkNo { get; set; }

        public int ConfigNo { get; set; }

        public Point3d PipeCenter { get; set; }

        public Vector3d SupportOrientation { get; set; }

        public Point3d ConPoint { get; set; }

        public Vector3d ConPointNormal { get; set; }

        public Point3d ConPoint2 { get; set; }

        public Vector3d ConPoint2Normal { get; set; }

        public double PipeDiameter { get; set; }

        public double Trapeze2Zoffset { get; set; }

        public double Width { get; set; }

        public string PipeKind { get; set; }
    

        /// <summary>
        /// Sets every point to the origin, every vector to zero length, numbers to zero and strings
        /// to empty, so no property of a new instance is null.
        /// </summary>
        internal SupportDefInfo()
        {
            Vector3d zero = new(0.0, 0.0, 0.0);
            PipeCenter = Point3d.Origin;
            SupportOrientation = zero;
            ConPoint = Point3d.Origin;
            ConPointNormal = zero;
            ConPoint2 = Point3d.Origin;
            ConPoint2Normal = zero;
            PipeDiameter = 0;
            Trapeze2Zoffset = 0;
            Width = 0;
            PipeKind = string.Empty;
            HangerMarkNo = string.Empty;
        }
    }
}
