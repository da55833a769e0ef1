/*
 * Opens the part placement and part export dialogs as single, reusable windows. Each window is
 * built on first use together with its control, and a close request is turned into a hide. Later
 * calls therefore show the same window and control again, or focus the window if it is already
 * visible. Placing a part hands the selected part and its parameters to PartBuilder and may reopen
 * the placement window. The export control's events save the chosen directory to the settings or
 * pass the part to PartBuilder for export.
 */
namespace DRALAVIK.AutoCAD3D.Plugin
{
    using System.Windows;
    using Dravarix.Dralavik.Constructor;
    using Dravarix.Dralavik.Constructor.SingleParts;
    using DRALAVIK.Products.Model;
    using DRALAVIK.Products.Views;
    using DRALAVIK.Products.Views.ExportControl;
    using DRALAVIK.Products.Views.SelectPartControl;

    /// <summary>
    /// Class that contains all the functionality to show and handle dialogs.
    /// </summary>
    internal static class Dialogs
    {
        /// <summary>
        /// Both stay null until their method is first called, then live for the rest of the
        /// session, since closing only hides them.
        /// </summary>
        private static Window InsertWindowInstance;
        private static Window ExportWindowInstance;

        #region Public Methods and Operators

        /// <summary>
        /// Displays a dialog that lets a user place a part into the drawing.
        /// </summary>
        public static void PlaceSupport()
        {
            if(InsertWindowInstance == null)
            {
                var InsertControl = new SelectPartControl( Constructor.Direction.In, PluginSettings.Instance.SelectedProducts, Updater );
                InsertWindowInstance = new Window
                {
                    Title = "DRALAVIK - " + Properties.Resources.PlaceSupport,
                    ResizeMode = ResizeMode.CanResize,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    MinWidth = 900,
                    MinHeight = 550,
                    Content = InsertControl
                };

                InsertWindowInstance.Closing += ( sender, e ) =>
                {
                    // Cancelling the close keeps the window usable. A WPF window that has been
                    // closed cannot be shown again, so without this the next Show call would fail.
                    e.Cancel = true;
                    (sender as Window).Hide();
                };

                InsertControl.PlaceThePartIntoTheDrawing += ( SelectedPart, Parameters ) =>
                {
                    // The window is hidden while the part is inserted and shown again only when
                    // ReOpenPlacePartDialog is set; otherwise the next PlaceSupport call shows it.
                    InsertWindowInstance.Hide();
                    PartBuilder.Instance.Insert( SelectedPart, Parameters );
                    if(PluginSettings.Instance.ReOpenPlacePartDialog)
                    {
                        InsertWindowInstance.Show();
                    }
                };
            }
            
            // IsVisible is false after Hide, so a hidden window is shown again instead of focused.
            if(InsertWindowInstance.IsVisible)
            {
                InsertWindowInstance.Focus();
            }
            else
            {
                InsertWindowInstance.Show();
                GlobalFunctions.BringLICADInsertBoxToFront();
            }
        }//PlaceSupport()
        
        /// <summary>
        /// Displays a dialog that lets the user export some parts.
        /// </summary>
        public static void ExportSupport()
        {
            if(ExportWindowInstance == null)
            {
                // The selected products are read from the settings only here, when the window is
                // first built; Direction.Out and the two strings are fixed arguments.
                var ExportControl = new ExportControl(PluginSettings.Instance.SelectedProducts, Constructor.Direction.Out, "AutoCAD", "3D");
                ExportWindowInstance = new Window
                {
                    Title = "DRALAVIK - " + Properties.Resources.ExportSupport,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    MinWidth = 900,
                    MinHeight = 550,
                    ResizeMode = ResizeMode.CanResize,
                    Content = ExportControl
                };

                ExportWindowInstance.Closing += ( sender, e ) =>
                {
                    e.Cancel = true;
                    (sender as Window).Hide();
                };

                ExportControl.ExportDirectoryChanged += ( directory ) =>
                {
                    // Each directory change is saved to the user settings immediately, not
                    // deferred to Terminate.
                    PluginSettings.Instance.ExportPath = directory;
                    PluginSettings.Instance.SaveUserSettings();
                };

                // The export folder comes from the control with each request and is passed through
                // unchanged.
                ExportControl.ExportPart += ( SelectedPart, Parameters, ExportFolder ) =>
                {
                    PartBuilder.Instance.Export( SelectedPart, Parameters, ExportFolder );
                };
            }

            if(ExportWindowInstance.IsVisible)
            {
                ExportWindowInstance.Focus();
            }
            else
            {
                ExportWindowInstance.Show();
            }
        }

        #endregion

    }
}
