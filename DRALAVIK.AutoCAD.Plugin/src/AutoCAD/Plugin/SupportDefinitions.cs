/*
 * Declares the internal contracts for support definitions. ISupportDefInfo exposes the read-only
 * mark, configuration number, pipe and connection-point geometry, sizes and pipe kind of one
 * configuration. ISupportDef returns that info by configuration number, finds or prompts for the
 * pipe, and computes a new anchor for the jig.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Dravarix.Habitus.Geometry;

using DRALAVIK.AutoCAD.Plugin.Jig;
using DRALAVIK.AutoCAD.Plugin.SupportClasses;
using DRALAVIK.Support.Classes;

namespace DRALAVIK.AutoCAD.Plugin;

#region Support definition information
/// <summary>
/// Interface for support definition information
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
#endregion



#region Support definition

/// <summary>
/// Interface for support definition
/// </summary>
internal interface ISupportDef
{
    ISupportDefInfo GetInfo(int ConfigNo);
    ObjectId GetPipeOid(DatabaseAccess dba, Point3d center, Vector3d axis, double diameter);
    /// <summary>
    /// The interface fixes only the prompt and the ignoreKeys flag passed in; what the bool result
    /// means is left to each implementation.
    /// </summary>
    bool SelectPipeOid(string prompt, bool ignoreKeys);
    Anchor CalculateNewAnchor(Anchor source, Vector3d v, DralavikSupportJig jig);
}
#endregion
