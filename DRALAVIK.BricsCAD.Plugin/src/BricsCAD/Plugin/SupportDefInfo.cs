/*
 * Plain data holder for a support definition: pipe centre, orientation, one or two connection
 * points with normals, pipe diameter and kind, a trapeze offset and a width. The constructor sets
 * points to the origin, vectors to zero length, numbers to zero and strings to empty, so no string
 * starts out null. ConfigNo keeps the int default of 0.
 */
using System;
using Teigha.Geometry;
namespace DRALAVIK.BricsCAD.Plugin
{
    internal class SupportDefInfo : ISupportDefInfo
    {
        public string HangerMarkNo { get; set; }
        /// <summary>
        /// Configuration Number
        /// </summary>
        public int ConfigNo { get; set; }
        /// <summary>
        /// center point of pipe - pipe alias Part[0] alias helper part
        /// </summary>
        public Point3d PipeCenter { get; set; }
        public Vector3d SupportOrientation { get; set; }
        public Point3d ConPoint { get; set; }
        public Vector3d ConPointNormal { get; set; }
        public Point3d ConPoint2 { get; set; }
        public Vector3d ConPoint2Normal { get; set; }
        public double PipeDiameter { get; set; }
        public double Trapeze2Zoffset { get; set; }
        /// <summary>
        /// LoadMask.Width
        /// </summary>
        public double Width { get; set; }
        public string PipeKind { get; set; }

        internal SupportDefInfo()
        {
            // A zero vector, which carries no direction until a caller assigns one.
            Vector3d vector = new Vector3d(0, 0, 0);

            this.PipeCenter = Point3d.Origin;
            this.SupportOrientation = vector;
            this.ConPoint = Point3d.Origin;
            this.ConPointNormal = vector;
            this.ConPoint2 = Point3d.Origin;
            this.ConPoint2Normal = vector;
            this.PipeDiameter = 0.0;
            this.Trapeze2Zoffset = 0.0;
            this.Width = 0;
            this.PipeKind = String.Empty;
            this.HangerMarkNo = String.Empty;
        }

    }
}
