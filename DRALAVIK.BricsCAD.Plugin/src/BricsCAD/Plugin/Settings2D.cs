/*
 * Exposes the 2D drawing options as typed properties over the TwoD section of the shared XML
 * settings. Every property goes to that section on each access, so nothing is cached here. Colours
 * and line types are kept there as enum names and converted in both directions. Initialize hands
 * this object to a static holder in the painter library, and UseLayer is the only property whose
 * setter raises PropertyChanged.
 */
using DRALAVIK.LICAD;
using System.ComponentModel;
using System;
using System.Runtime.CompilerServices;
using DRALAVIK.BricsCAD.Painter.Interface2D;
using DRALAVIK.BricsCAD.Painter;

namespace DRALAVIK.BricsCAD.Plugin
{
    public class Settings2D : INotifyPropertyChanged, ISettings2D
    {
        #region members

        /// <summary>
        /// Fixed key strings; no member of this class reads them.
        /// </summary>
        public const string Color = "Color";
        public const string LineTyp = "LineTyp";
        public const string LayerName = "LayerName";
        public const string UseActualLayer = "UseActualLayer";
        public const string Part = "Part";
        public const string CenterLine = "CenterLine";
        public const string HelpLine = "HelpLine";

        #endregion

        private ISettingsContainer Container { get; set; }

        internal Settings2D(ISettingsContainer container)
        {
            this.Container = container;
        }

        public void Initialize()
        {
            // static use from other assemblies
            Painter.Settings2D.Init(this);
        }
        
        /// <summary>
        /// Looked up through the container on every call, so a reloaded XmlPluginSettings object is
        /// picked up without rebuilding this section.
        /// </summary>
        private XmlPluginSettings2D Settings => Container.XmlSettings.TwoD;

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no argument is passed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        #region ISettings2D ----------------------------------------------------

        public void StoreToActiveDocument()
        {
        }

        public bool MakeBlock
        {
            get => this.Settings.MakeBlock;
            set => this.Settings.MakeBlock = value;
        }
        public bool UseLayer
        {
            get => this.Settings.UseLayer;
            set
            {
                this.Settings.UseLayer = value;
                // Raised after the stored value has changed, so listeners that read the property
                // see the new value.
                this.OnPropertyChanged(nameof(UseLayer));
            }
        }
        public LineColor PartColor
        {
            // Enum.Parse is case-sensitive and throws ArgumentException when the stored string
            // names no LineColor member, for example after a hand-edited file. The default
            // "ByLayer" parses to LineColor.ByLayer.
            get => (LineColor)Enum.Parse(typeof(LineColor), this.Settings.PartColor);
            // The setter is internal, so only code in this assembly can change the value. It
            // stores the member name: LineColor.Binary4 becomes "Binary4".
            internal set => this.Settings.PartColor = value.ToString();
        }
        public LineType PartLineType
        {
            get => (LineType)Enum.Parse(typeof(LineType), this.Settings.PartLineType);
            internal set => this.Settings.PartLineType = value.ToString();
        }
        public string PartLayerName
        {
            get => this.Settings.PartLayerName;
            internal set => this.Settings.PartLayerName = value;
        }
        public bool PartUseActualLayer
        {
            get => this.Settings.PartUseActualLayer;
            internal set => this.Settings.PartUseActualLayer = value;
        }
        public LineColor CenterLineColor
        {
            // Uses the same string conversion as PartColor; the default "Binary4" yields
            // LineColor.Binary4.
            get => (LineColor)Enum.Parse(typeof(LineColor), this.Settings.CenterLineColor);
            internal set => this.Settings.CenterLineColor = value.ToString();
        }
        public LineType CenterLineLineType
        {
            get => (LineType)Enum.Parse(typeof(LineType), this.Settings.CenterLineLineType);
            internal set => this.Settings.CenterLineLineType = value.ToString();
        }
        public string CenterlineLayerName
        {
            get => this.Settings.CenterlineLayerName;
            internal set => this.Settings.CenterlineLayerName = value;
        }
        public bool CenterlineUseActualLayer
        {
            get => this.Settings.CenterlineUseActualLayer;
            internal set => this.Settings.CenterlineUseActualLayer = value;
        }
        public LineColor HelpLineColor
        {
            get => (LineColor)Enum.Parse(typeof(LineColor), this.Settings.HelpLineColor);
            internal set => this.Settings.HelpLineColor = value.ToString();
        }
        public LineType HelpLineLineType
        {
            get => (LineType)Enum.Parse(typeof(LineType), this.Settings.HelpLineLineType);
            internal set => this.Settings.HelpLineLineType = value.ToString();
        }
        public string HelplineLayerName
        {
            get => this.Settings.HelplineLayerName;
            internal set => this.Settings.HelplineLayerName = value;
        }
        public bool HelplineUseActualLayer
        {
            get => this.Settings.HelplineUseActualLayer;
            internal set => this.Settings.HelplineUseActualLayer = value;
        }

        #endregion
    }
}
