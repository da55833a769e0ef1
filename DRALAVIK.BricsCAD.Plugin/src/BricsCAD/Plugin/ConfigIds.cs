namespace DRALAVIK.BricsCAD.Plugin
{
    /// <summary>
    /// Support configuration ids as stored under "ConfigNo" (a 100 offset is stripped before they are compared).
    /// </summary>
    internal enum ConfigIds
    {
        Config1_Spring_Roller_Damper = 1,
        Config2_Hydraulic_Snubber = 2,
        Config3_Rigid = 3,
        Config4_VerticalI_Shape = 4,
        Config5_Spring = 5,
        Config4_Horizontal_I_Shape = 6,
        Config5_Horizontal_Spring = 7,
    }
}
