using Bentley.Interop.MicroStationDGN;
using System.Windows.Media.Media3D;

namespace DRALAVIK.MicroStation.AddIn
{
    /// <summary>
    /// A 3d vector implementation with less hustle.
    /// </summary>
    public class Vector3d
    {
        /// <summary>
        /// The value to base everything on.
        /// </summary>
        internal Bentley.Interop.MicroStationDGN.Vector3d val;

        /// <summary>
        /// Converts into Bentley.Vector3d
        /// </summary>
        /// <param name="vector">The vector to convert.</param>
        /// <returns></returns>
        public static implicit operator Bentley.Interop.MicroStationDGN.Vector3d(Vector3d vector)
        {
            return vector.val;
        }

        public static implicit operator Vector3d(Vector3D v)
        {
            return new Vector3d(v.X, v.Y, v.Z);
        }

        public static implicit operator Vector3d(Bentley.Interop.MicroStationDGN.Vector3d v)
        {
            return new Vector3d(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// Scales vector.
        /// </summary>
        /// <param name="vector">The vector to scale.</param>
        /// <param name="scale">The scale factor.</param>
        /// <returns></returns>
        public static Vector3d operator *(Vector3d vector, double scale)
        {
            Bentley.Interop.MicroStationDGN.Application app = BentleyInteropClasses.ComApp;
            // The implicit conversion yields a local copy, which can be passed by ref without
            // touching this vector.
            Bentley.Interop.MicroStationDGN.Vector3d val = vector;

            // Always returns a new vector and leaves the operand unchanged.
            return new Vector3d(app.Vector3dScale(ref val, scale));
        }

        /// <summary>
        /// Subtracts the difference of both vectors into a new vector.
        /// </summary>
        /// <param name="v1">The vector from which to subtract the second vector.</param>
        /// <param name="v2">The vector to subtract from the 1st.</param>
        /// <returns></returns>
        public static Vector3d operator -(Vector3d v1, Vector3d v2)
        {
            Bentley.Interop.MicroStationDGN.Application app = BentleyInteropClasses.ComApp;
            // Both operands are copied into locals because the COM call takes its arguments by
            // ref.
            Bentley.Interop.MicroStationDGN.Vector3d val1 = v1.val;
            Bentley.Interop.MicroStationDGN.Vector3d val2 = v2.val;

            return new Vector3d(app.Vector3dSubtract(ref val1, ref val2));
        }

        /// <summary>
        /// Returns from a given vector, which is oriented in terms of a given matrix, the equivalent vector relative to the standard orientation.
        /// </summary>
        /// <param name="vector">The vector to transform.</param>
        /// <param name="matrix">The orientation matrix.</param>
        /// <returns>A vector relative to the standard orientation</returns>
        public static Vector3d operator *(Vector3d vector, Matrix3d matrix)
        {
            Bentley.Interop.MicroStationDGN.Application app = BentleyInteropClasses.ComApp;
            // The matrix is copied into a local because the COM call takes it by ref.
            var mat = matrix;
            Bentley.Interop.MicroStationDGN.Vector3d val = vector;

            // Multiplies by the transpose of the matrix; the returned Bentley vector is wrapped
            // again through the implicit conversion.
            return app.Vector3dFromMatrix3dTransposeTimesVector3d(ref mat, ref val);
        }

        #region properties

        /// <summary>
        /// Gives a null vector.
        /// </summary>
        public static Vector3d Null
        {
            // Each read builds a new instance, so callers can never change a shared zero vector.
            get
            {
                return new Vector3d(0, 0, 0);
            }
        }

        /// <summary>
        /// Gives a vector pointing to the unit x vector.
        /// </summary>
        public static Vector3d XAxis
        {
            get
            {
                return new Vector3d(1, 0, 0);
            }
        }

        /// <summary>
        /// Gives a vector pointing to the unit y vector.
        /// </summary>
        public static Vector3d YAxis
        {
            get
            {
                return new Vector3d(0, 1, 0);
            }
        }

        /// <summary>
        /// Gives a vector pointing to the unit z vector.
        /// </summary>
        public static Vector3d ZAxis
        {
            get
            {
                return new Vector3d(0, 0, 1);
            }
        }

        /// <summary>
        /// Gives the x value of the vector.
        /// </summary>
        public double X
        {
            get
            {
                return val.X;
            }
        }

        /// <summary>
        /// Gives the y value of the vector.
        /// </summary>
        public double Y
        {
            get
            {
                return val.Y;
            }
        }

        /// <summary>
        /// Gives the z value of the vector.
        /// </summary>
        public double Z
        {
            get
            {
                return val.Z;
            }
        }

        /// <summary>
        /// Gives true if all values are 0, else false.
        /// </summary>
        public bool IsZero
        {
            get
            {
                // Exact comparison, so a component such as 1e-12 left over from arithmetic counts
                // as non-zero.
                return val.X == 0.0 && val.Y == 0.0 && val.Z == 0.0;
            }
        }

        /// <summary>
        /// Gives the inner MWD vector3d.
        /// </summary>
        public Bentley.Interop.MicroStationDGN.Vector3d AsVector3d
        {
            // Returns a copy of the inner value; changing it does not change this vector.
            get
            {
                return val;
            }
        }

        /// <summary>
        /// Gives the value as Bentley.Point3d.
        /// </summary>
        public Bentley.Interop.MicroStationDGN.Point3d AsPoint3d
        {
            get
            {
                Bentley.Interop.MicroStationDGN.Application app = BentleyInteropClasses.ComApp;
                // Copied into a local because the COM call takes it by ref; the local hides the
                // field of the same name.
                Bentley.Interop.MicroStationDGN.Vector3d val = this.val;

                return app.Point3dFromVector3d(ref val);
            }
        }
        #endregion

        /// <summary>
        /// Initialize as null vector.
        /// </summary>
        public Vector3d()
        {
            // Takes the inner value of a new zero vector through the implicit conversion.
            this.val = Null;
        }

        /// <summary>
        /// Initialize with x,y,z values
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public Vector3d(double x, double y, double z)
        {
            this.val = new Bentley.Interop.MicroStationDGN.Vector3d() { X = x, Y = y, Z = z };
        }

        /// <summary>
        /// Initialize with a given value.
        /// </summary>
        /// <param name="vector3d">The vector to convert.</param>
        public Vector3d(Bentley.Interop.MicroStationDGN.Vector3d vector3d)
        {
            this.val = vector3d;
        }

        /// <summary>
        /// Creates a string representation of this vector.
        /// </summary>
        /// <returns>A string.</returns>
        public override string ToString()
        {
            // Components are joined with semicolons, giving for example "V(1;0;2.5)".
            return "V(" + val.X + ";" + val.Y + ";" + val.Z + ")";
        }
    }
}
