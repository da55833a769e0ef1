// Stand-in for MicroStation's API (Bentley.MstnPlatformNET, Bentley.MicroStation.InteropServices): only the members
// this product calls. The session holds one design file with one model; the COM application is one object.
using System;
using System.Runtime.CompilerServices;
using Bentley.DgnPlatformNET;

[assembly: InternalsVisibleTo("DRALAVIK.Tests")]

namespace Bentley.MstnPlatformNET
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddInAttribute : Attribute
    {
        public string MdlTaskID { get; set; }

        /// <summary>Manifest resource name of the add-in's key-in table.</summary>
        public string KeyinTree { get; set; }
    }

    public abstract class AddIn
    {
        protected AddIn(IntPtr mdlDesc) { }

        protected abstract int Run(string[] commandLine);
    }

    /// <summary>The active design file and model; the model's master unit is the metre with 10000 UORs to it.</summary>
    public class Session
    {
        private readonly DgnFile file = new DgnFile();
        private readonly DgnModel model;
        private static readonly Viewport viewport = new Viewport();

        private Session()
        {
            model = new DgnModel(new UnitDefinition(UnitBase.Meter, UnitSystem.Metric, 1, 1, "m"), 10000);
            file.Models.Add(model);
        }

        public static Session Instance { get; } = new Session();

        public DgnModel GetActiveDgnModel() => model;
        public DgnModelRef GetActiveDgnModelRef() => model;
        public DgnFile GetActiveDgnFile() => file;
        public static Viewport GetActiveViewport() => viewport;
    }

    public class MessageCenter
    {
        public static MessageCenter Instance { get; } = new MessageCenter();

        public string StatusWarning { get; set; }
    }

    public static class AccuSnap
    {
        public static bool SnapEnabled { get; set; }
        public static bool LocateEnabled { get; set; }
    }
}

namespace Bentley.MicroStation.InteropServices
{
    public static class Utilities
    {
        public static Bentley.Interop.MicroStationDGN.Application ComApp { get; } = new Bentley.Interop.MicroStationDGN.Application();
    }
}
