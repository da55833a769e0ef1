/*
 * Exposes four general plugin switches as boolean properties that read and write the Common
 * section of the shared XML settings on every access. None of the setters raise PropertyChanged,
 * so bound views do not refresh by themselves.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DRALAVIK.BricsCAD.Plugin
{
    public class SettingsCommon : INotifyPropertyChanged
    {
        private ISettingsContainer Container { get; set; }

        internal SettingsCommon(ISettingsContainer container)
        {
            this.Container = container;
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Fetched from the container each time, so it always reflects the currently loaded
        /// settings object.
        /// </summary>
        private XmlPluginSettingsCommon Settings => Container.XmlSettings.Common;

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
        
        public bool ReOpenPlacePartDialog
        {
            get => this.Settings.ReOpenPlacePartDialog;
            set => this.Settings.ReOpenPlacePartDialog = value;
        }
        public bool PartAsBlock
        {
            get => this.Settings.PartAsBlock;
            set => this.Settings.PartAsBlock = value;
        }
        public bool IgnoreDuplicateBlockName
        {
            get => this.Settings.IgnoreDuplicateBlockName;
            set => this.Settings.IgnoreDuplicateBlockName = value;
        }
        public bool LoggingEnabled
        {
            get => this.Settings.LoggingEnabled;
            set => this.Settings.LoggingEnabled = value;
        }

    }
}
