/*
 * Holds a single, lazily created Configuration that keeps DrawingSettings for the active document.
 * The settings are built on first access and replaced on every DocumentActivated event, or set to
 * null when the event carries no document.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Threading;

namespace DRALAVIK.AutoCAD.Plugin
{
    public sealed class Configuration
    {
        private static readonly Lazy<Configuration> _instance =
            new Lazy<Configuration>(() => new Configuration(), LazyThreadSafetyMode.ExecutionAndPublication);

        public static Configuration Instance { get { return _instance.Value; } }
        public DrawingSettings? CurrentDrawingSettings { get; private set; } = null;

        private Configuration()
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                CurrentDrawingSettings = new DrawingSettings(doc);
            }

            // The handler is never removed, so every later document switch rebuilds the settings
            // through Instance.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated +=
                (sender, e) => Instance.CurrentDrawingSettings = e.Document != null? new DrawingSettings(e.Document): null;
           
        }
    }
}
