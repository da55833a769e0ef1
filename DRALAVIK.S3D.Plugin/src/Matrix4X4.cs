using Ingr.SP3D.Common.Middle;

namespace DRALAVIK.S3D.Plugin
{
    internal class Matrix4x4
    {
        /// <summary>
        /// Calculation of the rotation matrix from 2 or 3 vectors
        /// </summary>
        /// <param name="xDir">X-Direction row ( can be null )</param>
        /// <param name="yDir">Y-Direction row</param>
        /// <param name="zDir">Z-Direction row ( can be null )</param>
        internal static Matrix4X4 RotationMatrixFrom3Vectors(Vector xDir, Vector yDir, Vector zDir)
        {
            if (xDir == null)
            {
                // xDir and zDir are rebuilt from yDir, so the rows form a right-handed set: x = y
                // × z, and z is replaced afterwards with x × y.
                xDir = yDir.Cross(zDir);
                zDir = xDir.Cross(yDir);
            }
            else
            {
                // zDir must be non-null here. yDir is recomputed from z × x and then zDir from x ×
                // y, so any yDir passed in is ignored.
                yDir = zDir.Cross(xDir);
                zDir = xDir.Cross(yDir);
            }
            // The direction vectors become rows 0 to 2. Translation is zero and the homogeneous
            // entry at index 15 is 1.
            var M = new Matrix4X4();
            M.SetIndexValue(0, xDir.X);
            M.SetIndexValue(1, xDir.Y);
            M.SetIndexValue(2, xDir.Z);
            M.SetIndexValue(3, 0.0);

            M.SetIndexValue(4, yDir.X);
            M.SetIndexValue(5, yDir.Y);
            M.SetIndexValue(6, yDir.Z);
            M.SetIndexValue(7, 0.0);

            M.SetIndexValue(8, zDir.X);
            M.SetIndexValue(9, zDir.Y);
            M.SetIndexValue(10, zDir.Z);
            M.SetIndexValue(11, 0.0);

            M.SetIndexValue(12, 0.0);
            M.SetIndexValue(13, 0.0);
            M.SetIndexValue(14, 0.0);
            M.SetIndexValue(15, 1.0);

            return M;
        }
    }
}
