/*
 * Internal contracts for support definitions. ISupportDef supplies per-configuration info, pipe
 * lookup or selection, and anchor calculation during a DralavikSupportJig. ISupportDefInfo exposes
 * one configuration's hanger mark, geometry and dimensions.
 */
using DRALAVIK.BricsCAD.Plugin.Jig;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Dravarix.Habitus.Geometry;


namespace DRALAVIK.BricsCAD.Plugin
{
    /// <summary>
    /// just template for DRALAVIK support definition (parameter that are automatically set from DRALAVIK OLE2)
    /// </summary>
    internal interface ISupportDef
    {
        ISupportDefInfo GetInfo(int ConfigNo);
        ObjectId GetPipeOid(DatabaseAccess dba, Point3d center, Vector3d axis, double diameter);
        bool SelectPipeOid(string prompt, bool ignoreKeys);
        Anchor CalculateNewAnchor(Anchor source, Vector3d v, DralavikSupportJig jig);

    }

    /// <summary>
    /// Every member is get-only, so consumers can read a configuration through this interface but
    /// cannot change it.
    /// </summary>
    internal interface ISupportDefInfo
    {
        string HangerMarkNo { get; }

        int ConfigNo { get; }

        Point3d PipeCenter { get; }

        Vector3d SupportOrientation { get; }

        Point3d ConPoint { get; }

        Vector3d ConPointNormal { get; }

        Point3d ConPoint2 { get; }

        Vector3d ConPoint2Normal { get; }

        double PipeDiameter { get; }

        double Trapeze2Zoffset { get; }

        double Width { get; }

        string PipeKind { get; }
    }
}
