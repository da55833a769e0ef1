/*
 * Places copies of Element interactively as a MicroStation primitive command. Dynamics draws a
 * moved copy at the cursor in the drawing mode it is given. DataPoint draws one in normal mode and
 * adds it to the active model. Reset and Cleanup end the command the same way. Element must be set
 * before dynamics start, or nothing is drawn.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.Interop.MicroStationDGN;
using Bentley.MicroStation.InteropServices;

namespace DRALAVIK.MicroStation.Painter
{
  [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
  public abstract class ElementCursorBase : IPrimitiveCommandEvents
  {
    public Element Element { get; set; }

    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void Keyin(string Keyin)
    {
    }

    public void DataPoint(ref Bentley.Interop.MicroStationDGN.Point3d Point, View View)
    {
      DrawSolid(ref Point, View, MsdDrawingMode.Normal);
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    public abstract void Start();

    public void Reset()
    {
      DoResetOrCleanup();
    }

    public void Cleanup()
    {
      DoResetOrCleanup();
    }

    public void Dynamics(ref Bentley.Interop.MicroStationDGN.Point3d Point, View View, MsdDrawingMode DrawMode)
    {
      DrawSolid(ref Point, View, DrawMode);
    }

    /// <summary>
    /// Works on a clone moved by Point, so Element itself stays where it is and each data point
    /// adds a separate copy.
    /// </summary>
    private void DrawSolid(ref Bentley.Interop.MicroStationDGN.Point3d Point, View View, MsdDrawingMode DrawMode)
    {
      if (Element == null)
        return;

      Element elem = Element.Clone();

      if (!ReferenceEquals(elem, null))
      {
        elem.Move(Point);
        elem.Redraw(DrawMode);
        if (DrawMode == MsdDrawingMode.Normal)
          ComApp.ActiveModelReference.AddElement(elem);
      }
    }

    /// <summary>
    /// Stops dynamics before clearing Element, then hands control back to the default cursor and
    /// command.
    /// </summary>
    private void DoResetOrCleanup()
    {
      ComApp.CommandState.StopDynamics();
      Element = null;
      ComApp.CommandState.SetDefaultCursor();
      ComApp.CommandState.StartDefaultCommand();
    }

    private static readonly Application ComApp = Bentley.MicroStation.InteropServices.Utilities.ComApp;
  }
}
