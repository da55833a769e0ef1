/*
 * Exposes the MicroStation COM application object in one place, so helpers share one handle for
 * interop calls.
 */
using Bentley.Interop.MicroStationDGN;
using Bentley.MicroStation.InteropServices;

namespace DRALAVIK.MicroStation.Painter
{
  public static class BentleyInteropClasses
  {
    public static readonly Application ComApp = Bentley.MicroStation.InteropServices.Utilities.ComApp;
  }
}
