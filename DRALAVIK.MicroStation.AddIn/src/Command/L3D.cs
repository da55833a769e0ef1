/*
 * Runs the L3D file selection and import command, and turns any exception into a report headed by
 * the MicroStation version and the command name.
 */
using Bentley.Interop.MicroStationDGN;
using Bentley.MicroStation.InteropServices;
using System;
using System.Text;

namespace DRALAVIK.MicroStation.AddIn.Command
{
    public sealed class L3D
    {
        /// <summary>
        /// Only used to name the command in the error report.
        /// </summary>
        const string cmdName = "LICAD IMPORT L3D";

        /// <summary>
        /// The unparsed argument is not read.
        /// </summary>
        public static void StartCommand(string unparsed)
        {
            try
            {
                L3DfileFuncs.SelectL3DFiles();
            }
            catch (Exception ex)
            {
                // The banner text is handed to ShowExceptionMessage together with the caught
                // exception.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("=========================================================================");
                sb.AppendLine("MicroStation version information: " + BentleyInteropClasses.ComApp.Version);
                sb.AppendLine();
                sb.AppendLine("DRALAVIK plugin command \"" + cmdName + "\" caused exception");
                sb.AppendLine("=========================================================================");

                GlobalFunctions.ShowExceptionMessage(sb.ToString(), ex);
            }
        }
    }
}
