/*
 * Places a catalog part interactively as a MicroStation primitive command. StartCommand starts the
 * single Part instance, and Start opens the selection window modally, then sets the scale to
 * convert millimetres to UORs. When the window reports a selection, Insert builds the construction
 * and paints it through a Painter whose NewSolid event stores the solid, then starts dynamics.
 * Each mouse move then draws a scaled, moved clone of that solid, and a data point adds the clone
 * to the active model. Reset and Cleanup stop dynamics, drop the solid and return to the default
 * command.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using DRALAVIK.Products.Model;
using DRALAVIK.Products.Views;
using DRALAVIK.MicroStation.Painter;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model.Primitives;
using Dravarix.Dralavik.Constructor;
using Dravarix.Dralavik.Constructor.SingleParts;

//  **********  Implements PrimitiveCommandHandler ***********
using Bentley.Interop.MicroStationDGN;
using msconst = Bentley.Interop.MicroStationDGN.MsdConstants;
using msd = Bentley.Interop.MicroStationDGN;


namespace DRALAVIK.MicroStation.AddIn.Command
{
    //  this class is contains all neccessary bentley interface methods and the functionality for placing the individual parts

    public class Part :
        Bentley.Interop.MicroStationDGN.IPrimitiveCommandEvents
    {

        //Holds the single instance of this command
        private static Part instance;

        /// <summary>
        /// The window is built once in the constructor and reused; its Closing handler hides it
        /// instead of closing it, so ShowDialog can be called on it again.
        /// </summary>
        private readonly SelectPart InsertPartWindow;

        public static Part Instance
        {
            get
            {
                
                // The window and its event handlers are created only on this first access, once
                // per process.
                if (instance == null)
                {
                    instance = new Part();
                }

                return instance;

            }
        }



        //  We need a public startcommand static function for integration of this function in the ribbon
        public static void StartCommand(string uparsed = "")
        {
            BentleyInteropClasses.ComApp.CommandState.StartPrimitive(Instance, false); //  not independant
            BentleyInteropClasses.ComApp.CommandState.CommandName = "DRALAVIK part"; // headline for the dialog box
        }
        
        
        // construction of the part being displayed
        private DRALAVIK.MicroStation.Painter.Solid CurrentSolid
        {
            get;
            set;
        }

        public double ScaleFactor
        {
            get;
            set;
        } = 1d;

        //  private Constructor for Singleton, prevents anyone from creating a new instance by calling new()
        private Part()
        {
            System.Console.WriteLine($"{this}()");  //  Add-In debug tracing

            InsertPartWindow = new SelectPart
            {
                Title = "DRALAVIK MicroStation Addin - Place part",
            };

            InsertPartWindow.Closing += (sender, e) =>
            {
                // Cancelling the close keeps the window object alive for reuse, and a close by the
                // user also ends this command.
                e.Cancel = true;
                (sender as Window).Hide();
                BentleyInteropClasses.ComApp.CommandState.StartDefaultCommand();
            };

            InsertPartWindow.Selected += (SelectedPart, Parameters) =>
            {
                Instance.Insert(SelectedPart, Parameters);
            };
        }



        public void Insert(CatalogItemInfo selectedPart, IEnumerable<IParameter> parameters)
        {
            try
            {
                InsertPartWindow.Hide();
                // NewSolid is subscribed before Paint, so the solid produced while painting lands
                // in CurrentSolid; without it DrawSolid would have nothing to draw.
                var painter = new DRALAVIK.MicroStation.Painter.Painter(null);
                painter.NewSolid += (solid) => { CurrentSolid = solid; };


                var construction = Constructor.GetConstructionFor(selectedPart.DralavikPart, parameters);
                painter.CurrentConstructionName = "DRALAVIK Part: " + selectedPart.DralavikPart.Caption;


                construction.Paint(painter);
                BentleyInteropClasses.ComApp.CommandState.StartDynamics();
            }
            catch (Exception ex)
            {
                var titleOfTool = "Insert Part";
                var sb = new StringBuilder();
                sb.AppendLine(@"=========================================================================");
                sb.AppendLine("MicroStation version information: " + BentleyInteropClasses.ComApp.Version);
                sb.AppendLine();
                // selectedPart may be null here, in which case the message says "nothing" instead
                // of a name.
                sb.AppendLine("DRALAVIK plugin command \"" + titleOfTool + "\" Selected part number is: " + (selectedPart?.Name ?? "nothing"));
                sb.AppendLine(@"=========================================================================");
                GlobalFunctions.ShowExceptionMessage(sb.ToString(), ex);
            }
        }

        public void DrawSolid(ref msd.Point3d Point, msd.View View, msd.MsdDrawingMode DrawMode)
        {
            if (CurrentSolid == null)
            {
                return;
            }
            // A clone is drawn so the stored solid keeps its original size and position for the
            // next call. With ScaleFactor 10, the clone is first scaled tenfold about the origin
            // and then moved to the cursor point; moving first would scale the placement position
            // as well.
            var dynamicElement = CurrentSolid.AsElement.Clone();
            if (dynamicElement != null)
            {
                dynamicElement.ScaleUniform(Point3d.Origin, ScaleFactor);
                dynamicElement.Move(Point);
                dynamicElement.Redraw(DrawMode);
                // Only a draw in normal mode, as DataPoint passes, adds the element to the model;
                // the dynamics modes only show it temporarily.
                if (DrawMode == msd.MsdDrawingMode.MsdDrawingModeNormal)
                {
                    BentleyInteropClasses.ComApp.ActiveModelReference.AddElement(dynamicElement);

                    if (PluginSettings.Instance.ReOpenPlacePartDialog)
                    {
                        // Views are redrawn first so the placed part is visible before the modal
                        // dialog blocks.
                        BentleyInteropClasses.ComApp.RedrawAllViews(msd.MsdDrawingMode.MsdDrawingModeNormal);
                        this.InsertPartWindow.ShowDialog();
                    }
                }

            }
        }





        #region IPrimitiveCommandEvents - Members
        //  Called on keyin - MsdPrimitiveCommandOptions.HandleAllKeyins must be true
        public void Keyin(string Keyin)
        {
        }

        //  Called after entry by user
        public void DataPoint(ref msd.Point3d Point, msd.View View)
        {
            DrawSolid(ref Point, View, msd.MsdDrawingMode.MsdDrawingModeNormal);
        }

        //  Called on reset
        public void Reset()
        {
            DoResetOrCleanup();
        }

        //  Called by the system
        public void Cleanup()
        {
            DoResetOrCleanup();
        }

        //  Called while moving mouse
        public void Dynamics(ref msd.Point3d Point, msd.View View, msd.MsdDrawingMode DrawMode)
        {
            DrawSolid(ref Point, View, DrawMode);        
        }

        //  Called on start - MsdPrimitiveCommandOptions.NotifyOnStart must be true
        public void Start()
        {
            InsertPartWindow.ShowDialog();
            // ShowDialog is modal, so this line runs only once the window has been hidden, either
            // by Insert or by the Closing handler.
            ScaleFactor = UnitConverter.Millimeter2Uors; // our unit of measurement is millimeters, and the parts need to be converted to UORs
        }

        #endregion IPrimitiveCommandEvents - Members


        private void DoResetOrCleanup()
        {
            BentleyInteropClasses.ComApp.CommandState.StopDynamics();
            // With no solid stored, DrawSolid does nothing until the next Insert.
            CurrentSolid = null;
            BentleyInteropClasses.ComApp.CommandState.SetDefaultCursor();
            BentleyInteropClasses.ComApp.CommandState.StartDefaultCommand();
        }
    }
}
