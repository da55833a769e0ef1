using System.Windows;
#if AUTOCAD
using DRALAVIK.AutoCAD.Plugin;
#else
using DRALAVIK.BricsCAD.Plugin;
#endif
using DRALAVIK.Products.Views;

namespace DRALAVIK.Plugin
{
    /// <summary>
    /// Each dialog is created once, on first access, and reused afterwards, so the window keeps its
    /// state between openings.
    /// </summary>
    static class Dialogs
    {
        private static Window InsertWindowInstance;
        private static Window ExportWindowInstance;
        private static Window Insert2DWindowInstance;

        public static Window InsertPart2DWindow
        {
            get
            {
                if (Insert2DWindowInstance == null)
                {
                    var w = new SelectPart() { Is2D = true };
                    // Closing is cancelled and the window only hidden. A WPF window cannot be
                    // shown again once it has been closed, and the cached instance must stay
                    // usable.
                    w.Closing += (sender, e) =>
                    {
                        e.Cancel = true;
                        (sender as Window).Hide();
                    };
                    // The window is hidden so it does not cover the drawing while the part is
                    // placed. It is shown again only when ReOpenPlacePartDialog is set.
                    w.Selected2D += (SelectedPart, Parameters, Projection) =>
                      {
                          // This uses the cached field rather than w. The field is assigned before
                          // the getter returns, and so before any selection can raise this event.
                          Insert2DWindowInstance.Hide();
                          PartBuilder.Instance.Insert2D(SelectedPart, Parameters, Projection);
                          if (Settings.Instance.SettingsCommon.ReOpenPlacePartDialog)
                          {
                              Insert2DWindowInstance.Show();
                          }
                      };

                    Insert2DWindowInstance = w;
                }

                return Insert2DWindowInstance;
            }
        }
        public static Window InsertPartWindow
        {
            get
            {
                if (InsertWindowInstance == null)
                {
                    var w = new SelectPart();
                    w.Closing += (sender, e) =>
                    {
                        e.Cancel = true;
                        (sender as Window).Hide();
                    };
                    w.Selected += (SelectedPart, Parameters) =>
                    {
                        InsertWindowInstance.Hide();
                        PartBuilder.Instance.Insert3D(SelectedPart, Parameters);

                        if (Settings.Instance.SettingsCommon.ReOpenPlacePartDialog)
                        {
                            InsertWindowInstance.Show();
                        }
                    };

                    InsertWindowInstance = w;
                }

                return InsertWindowInstance;
            }

        }

        public static Window ExportWindow
        {
            get
            {
                if (ExportWindowInstance == null)
                {
                    // The export folder is read from settings only once, at creation. Later
                    // changes come back through ExportDirectoryChanged.
                    var w = new SelectPart() 
                    { 
                        IsExportDialog = true, 
                        ExportDirectory = Settings.Instance.Settings3D.ExportPath 
                    };

                    w.Closing += (sender, e) =>
                    {
                        e.Cancel = true;
                        (sender as Window).Hide();
                    };

                    // Each change of directory is saved to the user settings at once, so it
                    // persists even if no export follows.
                    w.ExportDirectoryChanged += (directory) =>
                        {
                            Settings.Instance.Settings3D.ExportPath = directory;
                            Settings.Instance.SaveUserSettings();
                        };
                    
                    // The export window stays open after exporting, unlike the insert windows.
                    w.Export += (SelectedPart, Parameters, ExportFolder) =>
                    {
                        PartBuilder.Instance.Export(SelectedPart, Parameters, ExportFolder);
                    };

                    ExportWindowInstance = w;
                }

                return ExportWindowInstance;
            }
        }
    }
}
