using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.LICAD.COM.Interop.Classes.Converters
{
    /// <summary>
    /// Snapshot copy of a calculated part, exposing it under the server's field names.
    /// </summary>
    internal class PartX : Part, Interfaces.IOlePart // extends the IPart with further inheritances and enum types needed in the OCX interface
    {
        public PartX(IPart part)
        {
            PartNo = part.PartNo;
            E_Dim = part.E_Dim;
            // Position is copied into a new point, so later changes to the source part's position
            // do not show here.
            Position = new Point(part.Position.X, part.Position.Y, part.Position.Z);
            Description = part.Description;
            Dimension = part.Dimension;
            OrderPartNo = part.OrderPartNo;
            Ori = part.Ori;
            Rot90 = part.Rot90;
            BotCon = part.BotCon;
            PipeDiameter = part.PipeDiameter;
            Width = part.Width;
            Weight = part.Weight;
            Material = part.Material;
            No = part.No;
            ActTrvl = part.ActTrvl;
            Length = part.Length;
            WithLug = part.WithLug;
            Width = part.Width;
            DB_Width = part.DB_Width;
            Preset = part.Preset;
            CoorSys = part.CoorSys;
        }

        #region Interfaces.IOLePart members

        /// <summary>
        ///  defines rotation around the transverse axis of the part ( X )
        /// </summary>
        public int L3D_KIPP => Ori;

        /// <summary>
        /// defines rotation around the longitudinal axis of the part ( Y )
        /// </summary>
        public int L3D_DREH90 => Rot90;

        /// <summary>
        ///  defines rotation around the vertical axis of the part ( Z )
        /// </summary>
        public int L3D_UANSCHL => BotCon;

        public double L3D_ROHR => PipeDiameter;

        /// <summary>
        /// Width is truncated toward zero when exposed as an integer.
        /// </summary>
        public int L3D_BRT => (int)Width;

        /// <summary>
        /// third coordinate of part layout
        /// </summary>
        public double L3D_X => Position.X;

        /// <summary>
        /// second coordinate of part layout
        /// </summary>
        public double L3D_Y => Position.Y;

        /// <summary>
        /// first coordinate of part layout
        /// </summary>
        public double L3D_Z => Position.Z;

        /// <summary>
        /// defines type of lugs - not required longer - use empty element instead
        /// </summary>
        public int L3D_LG => 0;

        /// <summary>
        /// Same truncation as the plain width.
        /// </summary>
        public int L3D_BRT_DB => (int)DB_Width;

        /// <summary>
        /// Each read returns a new wrapper built from the current coordinate system.
        /// </summary>
        public Interfaces.IOlePoint xDir => new PointX(CoorSys.xDir);

        public Interfaces.IOlePoint yDir => new PointX(CoorSys.yDir);

        public Interfaces.IOlePoint zDir => new PointX(CoorSys.zDir);

        Interfaces.IOlePoint Interfaces.IOlePart.Position => new PointX(Position);

        #endregion
    }
}
