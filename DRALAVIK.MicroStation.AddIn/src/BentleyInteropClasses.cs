/*
 * Holds one shared handle to the MicroStation COM application, read once when the class
 * initializes.
 */
using Bentley.MicroStation.InteropServices;

namespace DRALAVIK.MicroStation.AddIn
{
    public static class BentleyInteropClasses
    {
        public static readonly Bentley.Interop.MicroStationDGN.Application ComApp = Bentley.MicroStation.InteropServices.Utilities.ComApp;
    }
}
