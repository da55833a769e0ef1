/*
 * Plain data holders for support design parts. DesignParts carries an optional collection of
 * IPart, and Part and Point implement IPart and IPoint with settable properties. Their defaults
 * give a new part empty strings, a point at the origin and a fresh coordinate system instead of
 * nulls.
 */
using DRALAVIK.Support.Interface;
using System.Collections.Generic;

namespace DRALAVIK.TeklaStructures.Support.DesignData
{
    public class DesignParts
    {
        /// <summary>
        /// Stays null until a collection is assigned, so readers must check before enumerating.
        /// </summary>
        public IEnumerable<IPart>? Parts { get; set; }
    }

    public class Part : IPart
    {
        public string PartNo { get; set; } = string.Empty;
        /// <summary>
        /// A new Point has X, Y and Z all zero, so an unset position reads as the origin.
        /// </summary>
        public IPoint Position { get; set; } = new Point();
        public ICoorSys CoorSys { get; set; } = new DRALAVIK.Support.Classes.CoorSys();

        public string Description { get; set; } = string.Empty;
        public string Dimension { get; set; } = string.Empty;
        public string OrderPartNo { get; set; } = string.Empty;
        public string Material { get; set; } = string.Empty;

        public double E_Dim { get; set; }

        /// <summary>
        /// Unlike Position, this has no default and is null until set.
        /// </summary>
        public IPoint? Offset3DFromPipeCenter { get; set; }

        public double Weight { get; set; }
        public int No { get; set; }
        public int Ori { get; set; }
        public int Rot90 { get; set; }
        public int Ori_Bottom { get; set; }
        public int TopCon { get; set; }
        public int BotCon { get; set; }
        public double Width { get; set; }
        public double PipeDiameter { get; set; }
        public double Preset { get; set; }
        public double Length { get; set; }
        public double DB_Width { get; set; }
        public double ActTrvl { get; set; }
        public bool WithLug { get; set; }
    }

    public class Point : IPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }
}
