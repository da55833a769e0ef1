/*
 * Wraps one deserialized XmlPart as an IPart whose properties all have private setters, so its
 * values are fixed once the constructor has run. The constructor copies each scalar field as is
 * and rebuilds the position, the optional offset and the coordinate system as Point and CoorSys
 * objects, so the geometry is held as interface types rather than XML types.
 */
using System;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.TeklaStructures.Utilities
{
    internal class Part : IPart
    {
        public string PartNo { get; private set; }

        public double E_Dim { get; private set; }

        public IPoint Position { get; private set; }

        public IPoint Offset3DFromPipeCenter { get; private set; }

        public ICoorSys CoorSys { get; private set; }

        public string Description { get; private set; }

        public string Dimension { get; private set; }

        public string OrderPartNo { get; private set; }

        public double Weight { get; private set; }

        public string Material { get; private set; }

        public int No { get; private set; }

        public int Ori { get; private set; }

        public int Rot90 { get; private set; }

        public int Ori_Bottom { get; private set; }

        public int TopCon { get; private set; }

        public int BotCon { get; private set; }

        public double Width { get; private set; }

        public double PipeDiameter { get; private set; }

        public double Preset { get; private set; }

        public double Length { get; private set; }

        public double DB_Width { get; private set; }

        public double ActTrvl { get; private set; }

        public bool WithLug { get; private set; }

        internal Part(XmlPart p)
        {
            // A null source is rejected before any property is assigned, so a Part is never left
            // half-filled.
            if (p == null) throw new ArgumentNullException(nameof(p));

            this.PartNo = p.PartNo;
            this.E_Dim = p.E_Dim;
            this.Position = new Point(p.Position);
            // The offset is optional: a null in the source stays null here, whereas Position and
            // CoorSys are wrapped without a null check.
            this.Offset3DFromPipeCenter = p.Offset3DFromPipeCenter == null ? null : new Point(p.Offset3DFromPipeCenter);
            this.CoorSys = new CoorSys(p.CoorSys);
            this.Description = p.Description;
            this.Dimension = p.Dimension;
            this.OrderPartNo = p.OrderPartNo;
            this.Weight = p.Weight;
            this.Material = p.Material;
            this.No = p.No;
            this.Ori = p.Ori;
            this.Rot90 = p.Rot90;
            this.Ori_Bottom = p.Ori_Bottom;
            this.TopCon = p.TopCon;
            this.BotCon = p.BotCon;
            this.Width = p.Width;
            this.PipeDiameter = p.PipeDiameter;
            this.Preset = p.Preset;
            this.Length = p.Length;
            this.DB_Width = p.DB_Width;
            this.ActTrvl = p.ActTrvl;
            this.WithLug = p.WithLug;
        }

        /// <summary>
        /// The doubled braces print literal braces, e.g. PartNo "P1" and E_Dim 250 give "Part {P1,
        /// E=250}".
        /// </summary>
        public override string ToString() => $"Part {{{this.PartNo}, E={this.E_Dim}}}";
    }
}
