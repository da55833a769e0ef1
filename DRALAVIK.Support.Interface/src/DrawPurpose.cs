namespace DRALAVIK.Support.Interface;

/// <summary>
/// Why a host draws an element. The MicroStation add-in casts it to the host's own enum
/// (CreateLicadTool.OnDynamicFrame), so the numbers are the host's.
/// </summary>
public enum DrawPurpose {
    ConstructionModify = 1
}
