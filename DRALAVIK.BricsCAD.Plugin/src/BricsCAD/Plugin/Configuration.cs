/*
 * Lazy, thread-safe singleton holding the DrawingSettings of the active document. The first access
 * to Instance builds them from the active document, or leaves them null when none is open. It also
 * subscribes to document activation, so the settings are rebuilt for each newly activated
 * document, or set to null when the event carries none.
 */
using System;
using System.Threading;

namespace DRALAVIK.BricsCAD.Plugin
{
    using _AcAp = Bricscad.ApplicationServices.Application;

    public sealed class Configuration
    {
        public static Configuration Instance => _instance.Value;

        private static readonly Lazy<Configuration> _instance = new Lazy<Configuration>(() => new Configuration(), LazyThreadSafetyMode.ExecutionAndPublication);

        public DrawingSettings? CurrentDrawingSettings { get; private set; } = null;

        private Configuration() // Private constructor so that class cannot be initialized externally
        {
            // Init on current document ...
            Bricscad.ApplicationServices.Document? Doc = _AcAp.DocumentManager.MdiActiveDocument;
            if (Doc != null)
            {
                CurrentDrawingSettings = new DrawingSettings(Doc);
            }

            // Catch activation of another document ...
            _AcAp.DocumentManager.DocumentActivated +=
                new Bricscad.ApplicationServices.DocumentCollectionEventHandler(
                (sender, e) => { Instance.CurrentDrawingSettings = e.Document != null ? new DrawingSettings(e.Document) : null; });
        }
    }
}
