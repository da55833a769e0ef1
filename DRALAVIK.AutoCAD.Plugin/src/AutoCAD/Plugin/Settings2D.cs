/*
 * Exposes the 2D drawing settings as typed properties over the TwoD section of the container's
 * shared XML settings. Every access reads or writes that section, with no copies kept here.
 * Enumerated values such as colors and line types are stored as their names and parsed back on
 * each read. Initialize hands this instance to the painter's 2D settings, and only UseLayer raises
 * PropertyChanged.
 */
using DRALAVIK.AutoCAD.Painter;
using DRALAVIK.AutoCAD.Painter.Interface2D;
using DRALAVIK.Painter;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DRALAVIK.AutoCAD.Plugin
{
    public class Settings2D : INotifyPropertyChanged, ISettings2D
    {
        /// <summary>
        /// Each constant's value equals its own identifier; for example, Color is "Color".
        /// </summary>
        public const string Color = nameof(Color);
        public const string LineTyp = nameof(LineTyp);
        public const string LayerName = nameof(LayerName);
        public const string UseActualLayer = nameof(UseActualLayer);

        public const string Part = nameof(Part);
        public const string CenterLine = nameof(CenterLine);
        public const string HelpLine = nameof(HelpLine);

        private ISettingsContainer Container { get; set; }


        #region Constructor

        internal Settings2D(ISettingsContainer container)
        {
            Container = container;
        }

        public void Initialize()
        {
            DRALAVIK.AutoCAD.Painter.Settings2D.Init(this);
        }

        #endregion Constructor


        #region Properties

        /// <summary>
        /// Resolved anew on each access, so values follow the container's current XML object; if
        /// XmlSettings or its TwoD section is null, every property access throws
        /// NullReferenceException.
        /// </summary>
        XmlPluginSettings2D Settings
        {
            get
            {
                return Container.XmlSettings.TwoD;
            }
        }

        #endregion Properties

        #region Notify Property Changed
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills name with the calling member's name when no argument is passed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion Notify Property Changed


        #region Functions
        public void StoreToActiveDocument()
        {
        }
        #endregion Functions


        public bool MakeBlock { get => Settings.MakeBlock; set => Settings.MakeBlock = value; }
        public bool UseLayer
        {
            get => Settings.UseLayer;
            // Writes the stored value before raising PropertyChanged, so handlers that read
            // UseLayer see the new value.
            set
            {
                Settings.UseLayer = value;
                OnPropertyChanged(nameof(UseLayer));
            }
        }

        /// <summary>
        /// Enum.Parse matches the stored string against LineColor member names case-sensitively: a
        /// null string throws ArgumentNullException and an unknown name throws ArgumentException.
        /// The setter stores value.ToString(), which parses back for defined members. Setters are
        /// internal, so only this assembly can change these values.
        /// </summary>
        public LineColor PartColor { get => (LineColor)Enum.Parse(typeof(LineColor), Settings.PartColor); internal set => Settings.PartColor = value.ToString(); }
        public LineType PartLineType { get => (LineType)Enum.Parse(typeof(LineType), Settings.PartLineType); internal set => Settings.PartLineType = value.ToString(); }
        public string PartLayerName
        {
            // Layer names pass through unchanged, with no parsing or checks.
            get => Settings.PartLayerName;
            internal set => Settings.PartLayerName = value;
        }

        public bool PartUseActualLayer { get => Settings.PartUseActualLayer; internal set => Settings.PartUseActualLayer = value; }

        /// <summary>
        /// Uses the same name-string round trip as the Part color and line type, applied to the
        /// center line entries.
        /// </summary>
        public LineColor CenterLineColor { get => (LineColor)Enum.Parse(typeof(LineColor), Settings.CenterLineColor); internal set => Settings.CenterLineColor = value.ToString(); }
        public LineType CenterLineLineType { get => (LineType)Enum.Parse(typeof(LineType), Settings.CenterLineLineType); internal set => Settings.CenterLineLineType = value.ToString(); }
        public string CenterlineLayerName
        {
            get => Settings.CenterlineLayerName;
            internal set => Settings.CenterlineLayerName = value;
        }

        public bool CenterlineUseActualLayer { get => Settings.CenterlineUseActualLayer; internal set => Settings.CenterlineUseActualLayer = value; }

        /// <summary>
        /// Uses the same round trip again for the help line entries; an invalid stored name fails
        /// only when this getter runs.
        /// </summary>
        public LineColor HelpLineColor { get => (LineColor)Enum.Parse(typeof(LineColor), Settings.HelpLineColor); internal set => Settings.HelpLineColor = value.ToString(); }
        public LineType HelpLineLineType { get => (LineType)Enum.Parse(typeof(LineType), Settings.HelpLineLineType); internal set => Settings.HelpLineLineType = value.ToString(); }
        public string HelplineLayerName
        {
            get => Settings.HelplineLayerName;
            internal set => Settings.HelplineLayerName = value;
        }

        public bool HelplineUseActualLayer { get => Settings.HelplineUseActualLayer; internal set => Settings.HelplineUseActualLayer = value; }
    }
}
