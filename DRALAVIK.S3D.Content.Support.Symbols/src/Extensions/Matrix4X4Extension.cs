/*
 * Copies a WPF Matrix3D into an S3D Matrix4X4 by flat index, row by row.
 */
using System;
using System.Windows.Media.Media3D;

namespace DRALAVIK.S3D.Content.Support.Symbols.Geometry.Extensions;

using Ingr.SP3D.Common.Middle;

using Matrix4X4 = Ingr.SP3D.Common.Middle.Matrix4X4;

public static class Matrix4X4Extension
{
    /// <summary>
    /// Converts a Matrix3D to an S3D Matrix4x4. S3D Matrix4X4 operates on Worldspace.
    /// </summary>
    ///  <param name="m3D">The <see cref="Matrix3D"/> to be converted.</param>
    ///  <returns>The converted matrix as Matrix4X4.</returns>
    public static Matrix4X4 ToMatrix4X4(this Matrix3D m3D)
    {
        try
        {
            // Indices 0 to 11 take the first three rows, including M14, M24 and M34. Indices 12 to
            // 14 take the offsets, because WPF stores translation in the fourth row. Index 15
            // takes M44.
            var res = new Matrix4X4();
            res.SetIndexValue(0, m3D.M11);
            res.SetIndexValue(1, m3D.M12);
            res.SetIndexValue(2, m3D.M13);
            res.SetIndexValue(3, m3D.M14);
            res.SetIndexValue(4, m3D.M21);
            res.SetIndexValue(5, m3D.M22);
            res.SetIndexValue(6, m3D.M23);
            res.SetIndexValue(7, m3D.M24);
            res.SetIndexValue(8, m3D.M31);
            res.SetIndexValue(9, m3D.M32);
            res.SetIndexValue(10, m3D.M33);
            res.SetIndexValue(11, m3D.M34);
            res.SetIndexValue(12, m3D.OffsetX);
            res.SetIndexValue(13, m3D.OffsetY);
            res.SetIndexValue(14, m3D.OffsetZ);
            res.SetIndexValue(15, m3D.M44);
            return res;
        }
        catch (Exception)
        {
            return new Matrix4X4();
        }
    }
}
