using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.LICAD.COM.Interop.Classes.Converters
{
    /// <summary>
    /// Read-only view of a pipe for automation clients; the interface setters accept values and
    /// discard them.
    /// </summary>
    internal class PipeX : Pipe, Interfaces.IOlePipe // extends the IPipe with further inheritances and enum types needed in the OCX interface
    {
        /// <summary>
        /// Constructor which creates ole interface style class based on Support classes.
        /// </summary>
        /// <param name="pipe">Pipe object holding all the Pipe parameters.</param>
        public PipeX(IPipe pipe) : base(pipe.Diameter, new Point(pipe.X, pipe.Y, pipe.Z), pipe.Orientation)
        {
            Temperature = pipe.Temperature;
            Insulation = pipe.Insulation;
            // Movement and orientation are shared with the source pipe, not copied.
            Movement = pipe.Movement;
            Orientation = pipe.Orientation;
            X = pipe.X;
            Y = pipe.Y;
            Z = pipe.Z;
        }

        #region Interfaces.IOlePipe
        double Interfaces.IOlePipe.Temperature { get => Temperature; set { } }
        double Interfaces.IOlePipe.Insulation { get => Insulation; set { } }
        /// <summary>
        /// A new point wrapper is built on every read.
        /// </summary>
        Interfaces.IOlePoint Interfaces.IOlePipe.Movement => new PointX(Movement);
        #endregion

        Interfaces.IOleCoorSys Interfaces.IOleConnectionPoint.Orientation => new CoorSysX(Orientation);

        double Interfaces.IOlePoint.X { get => X; set { } }
        double Interfaces.IOlePoint.Y { get => Y; set { } }
        double Interfaces.IOlePoint.Z { get => Z; set { } }
    }
}
