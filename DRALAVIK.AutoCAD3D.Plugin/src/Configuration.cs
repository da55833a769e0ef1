/*
 * Gives the plugin one Configuration, created lazily and thread-safely, that hands out a
 * DrawingSettings for the active drawing. Only the last document is remembered: a different active
 * document gets a new DrawingSettings, and so does a return to an earlier one, whose project
 * configuration is then read from the drawing again. With no active drawing the caller gets null.
 */
using Autodesk.AutoCAD.ApplicationServices;

namespace DRALAVIK.AutoCAD3D.Plugin {
    public sealed class Configuration {
        private static readonly System.Lazy<Configuration> _instance = new System.Lazy<Configuration>(() => { return new Configuration(); }, System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
        private Configuration() { }
        public static Configuration Instance {
            get {
                return _instance.Value;
            }
        }

        private Document document;
        private DrawingSettings drawingSettings;

        public DrawingSettings CurrentDrawingSettings {
            get {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                if (doc == null) return null;
                if (!doc.Equals(document)) {
                    drawingSettings = new DrawingSettings(doc);
                    document = doc;
                }
                return drawingSettings;
            }
        }
    }
}
