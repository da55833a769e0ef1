using System.Linq;
using System.Threading.Tasks;
using Bentley.MstnPlatformNET;
using Dravarix.Dralavik.Constructor;

namespace DRALAVIK.MicroStation.AddIn {
    /// <summary>
    /// Provides support for extending MicroStation design files with custom data and behavior.
    /// Defines a taskID required to run the AddIn in MicroStation. 
    /// </summary>
    [Bentley.MstnPlatformNET.AddInAttribute(MdlTaskID = "LISEGAADDIN", KeyinTree = "DRALAVIK.MicroStation.AddIn.commands.xml")]
    public class AddIn : Bentley.MstnPlatformNET.AddIn {
        #region Attributes

        /// <summary>
        /// Holds the single instance created by the host; it stays null until the constructor runs.
        /// </summary>
        private static AddIn s_App;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AddIn"/> class.
        /// </summary>
        /// <param name="mdlDesc"></param>
        public AddIn(System.IntPtr mdlDesc) : base(mdlDesc) {
            // Assigned before the settings and catalogue load start, so Instance is already set if
            // anything reached during those steps reads it.
            s_App = this;
            
            // Loads (and parses) the static plugin-settings.
            PluginSettings.Instance.Initialize();
            DRALAVIK.MicroStation.Painter.Settings.Init(PluginSettings.Instance);

            // Loads the DRALAVIK single-part catalog asynchronously, so the MicroStation user can work immediately
            // and has not to wait until the comfort functions of this plugin could be used. 
            LoadCatalog();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the DRALAVIK single-part catalog asynchronously. 
        /// </summary>
        private async void LoadCatalog() => await Task.Run(() => Constructor.Types.FirstOrDefault());

        #endregion

        #region Properties

        /// <summary>
        /// Returns null if read before the host has constructed the add-in.
        /// </summary>
        internal static AddIn Instance => s_App;

        #endregion

        #region System.Application (commandline)

        /// <summary>
        /// Run
        /// </summary>
        /// <param name="commandLine"></param>
        protected override int Run(string[] commandLine) => 0;

        #endregion
    }
}
