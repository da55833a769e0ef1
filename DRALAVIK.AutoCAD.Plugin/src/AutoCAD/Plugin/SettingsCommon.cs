/*
 * Exposes general plugin options as boolean properties that read and write the Common section of
 * the container's shared XML settings on every access. PropertyChanged is declared, but none of
 * these setters raise it.
 */
using DRALAVIK.Products;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;

namespace DRALAVIK.AutoCAD.Plugin
{
    public class SettingsCommon : INotifyPropertyChanged
    {
        private ISettingsContainer Container { get; set; }


        #region Constructor

        internal SettingsCommon(ISettingsContainer container)
        {
            Container = container;
        }

        public void Initialize()
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Throws NullReferenceException on any property access if the container's XmlSettings or
        /// its Common section is null.
        /// </summary>
        XmlPluginSettingsCommon Settings
        {
            get
            {
                return Container.XmlSettings.Common;
            }
        }
        #endregion Properties

        #region Notify Property Changed
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion Notify Property Changed


        /// <summary>
        /// Values pass straight through, so a change is visible at once to anything that reads the
        /// container's XmlSettings.Common.
        /// </summary>
        public bool ReOpenPlacePartDialog { get => Settings.ReOpenPlacePartDialog; set => Settings.ReOpenPlacePartDialog = value; }
        public bool PartAsBlock { get => Settings.PartAsBlock; set => Settings.PartAsBlock = value; }
        public bool IgnoreDuplicateBlockName { get => Settings.IgnoreDuplicateBlockName; set => Settings.IgnoreDuplicateBlockName = value; }
        public bool LoggingEnabled { get => Settings.LoggingEnabled; set => Settings.LoggingEnabled = value; }
    }
}
