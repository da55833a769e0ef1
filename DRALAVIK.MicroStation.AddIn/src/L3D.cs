/*
 * Wraps MicroStation elements as named solids that can be merged or cut in place, and provides a
 * command entry that starts L3D file selection. A Solid's Unite and Substract replace its own
 * element with the boolean result and return the same instance, so calls can be chained. If the
 * operation throws, the exception is written to the console and the element stays unchanged. The
 * import command turns any exception from file selection into a message that names the command.
 */
namespace DRALAVIK.MicroStation.AddIn
{
    using System;
    using System.Reflection;
    using System.Windows;
    using Bentley.DgnPlatformNET;
    using Bentley.DgnPlatformNET.Elements;
    using Bentley.GeometryNET;
    using DRALAVIK.Support.Classes;
    using DRALAVIK.Support.L3D;
    /// <summary>
    /// Pairs a graphic element with a type and name, which label the console log lines.
    /// </summary>
    class Solid
    {
        public Element element;
        public string Type { get; private set; }
        public string Name { get; private set; }
        public string ConstructionName { get; set; }
        public Solid(string type, string name, Element graphic)
        {
            this.Type = type;
            this.Name = name;
            this.element = graphic;
        }

        public override string ToString()
        {
            // Builds the label used in log lines, e.g. type "Box" and name "A" give
            // "Solid/Box(A)".
            return "Solid/" + Type + "(" + Name + ")";
        }

        public Solid Unite(Solid solid)
        {
            Console.WriteLine(ToString() + "." + MethodBase.GetCurrentMethod().Name + "(" + solid.ToString() + ")");
            try
            {
                // The assignment runs only if the call returns, so an exception keeps the previous
                // element.
                element = Extensions.ElementExtensionClass.Unite(element, solid.element);
                return this;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ToString() + "." + MethodBase.GetCurrentMethod().Name + "(" + solid.ToString() + ") Exception: " + ex.ToString());
                return this;
            }
        }

        public Solid Substract(Solid solid)
        {
            Console.WriteLine(ToString() + "." + MethodBase.GetCurrentMethod().Name + "(" + solid.ToString() + ")");
            try
            {
                element = Extensions.ElementExtensionClass.Subtract(element, solid.element);
                return this;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ToString() + "." + MethodBase.GetCurrentMethod().Name + "(" + solid.ToString() + ") Exception: " + ex.ToString());
                return this;
            }
        }
    }
    public sealed class L3D
    {
        /// <summary>
        /// Put into the exception message so the user can tell which command failed.
        /// </summary>
        private const string cmdName = "LICAD IMPORT L3D";

        public static void StartImportCommand(string unparsed)
        {
            try
            {
                L3DfileFuncs.SelectL3DFiles();
            }
            catch (Exception ex)
            {
                GlobalFunctions.ShowExceptionMessage("=========================================================================" + GlobalConsts.CRLF + "MicroStation version information: MicroStation CONNECT at least Update 13" + GlobalConsts.CRLF + GlobalConsts.CRLF +
                                                     "DRALAVIK plugin command \"" + cmdName + "\" caused exception" + GlobalConsts.CRLF + "=========================================================================" + GlobalConsts.CRLF, ex);
            }
        }
    }
}
