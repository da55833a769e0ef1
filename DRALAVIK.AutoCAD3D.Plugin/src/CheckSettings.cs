/*
 * CheckAll runs a single check, CheckDoc4DralavikSupportLayer, and passes its OnlyInfo flag
 * through unchanged.
 */
namespace DRALAVIK.AutoCAD3D.Plugin {
    public partial class CheckSettings {
        public static void CheckAll(bool OnlyInfo) {
            CheckDoc4DralavikSupportLayer(OnlyInfo);
        }
        public static void CheckDbSettings(bool OnlyInfo) {
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument == null)
                return;
        }
        public CheckSettings() { }
    }
}
