using System;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.Support.Classes
{
    /// <summary>
    /// The pipe at the support: centre point, orientation (xDir along the pipe) and process data.
    /// </summary>
    public class Pipe : ConnectionPoint, IPipe
    {
        public Pipe(double diameter, IPoint position, ICoorSys orientation) : base(position, orientation)
        {
            Diameter = diameter;
        }

        public Pipe(double diameter, IPoint position, IVector xDir) : base(position, xDir)
        {
            Diameter = diameter;
        }

        public Pipe(double diameter, IPoint position, ICoorSys orientation, double load, int insulation, int temperature, bool isHotLoad)
            : this(diameter, position, orientation)
        {
            Load = load;
            Insulation = insulation;
            Temperature = temperature;
            IsHotLoad = isHotLoad;
        }

        public double Diameter { get; set; }
        public int Temperature { get; set; }
        public int Insulation { get; set; }
        public IVector Movement { get; set; } = Vector.Null;
        public double Load { get; set; }
        public bool IsHotLoad { get; set; }

        /// <summary>
        /// Angle of the pipe axis (xDir) in the XY plane, in degrees.
        /// </summary>
        public double Zangle => Math.Atan2(Orientation.xDir.Y, Orientation.xDir.X) * 180.0 / Math.PI;

        public override string ToString() => "Pipe{D=" + Diameter + "," + base.ToString() + "}";
    }
}
