/*
 * Supplies the fixed control value passed to the HLR engine in Flat2D.
 */
namespace DRALAVIK.AutoCAD.Painter
{
    internal static class MyHlrControl
    {
        internal static int CtrlToUse => 16909;
    }
}
