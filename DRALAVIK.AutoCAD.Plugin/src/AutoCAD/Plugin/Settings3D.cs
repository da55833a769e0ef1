/*
 * Exposes the 3D and import settings as properties over the ThreeD section of the container's
 * shared XML settings. It also serves as the general painter settings object: Initialize registers
 * this instance with both the AutoCAD painter's 3D settings and the painter's Settings. Beyond
 * plain pass-throughs, it adds read-only aliases for some stored values, fixed values for pipe
 * center points, and a lookup from material names to RGB colors with a gray fallback. None of the
 * setters raise PropertyChanged.
 */
using Dravarix.Habitus.Geometry;
using DRALAVIK.AutoCAD.Painter;
using DRALAVIK.LICAD;
using DRALAVIK.Painter;
using DRALAVIK.Support.Interface;
using DRALAVIK.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DRALAVIK.Support.Classes;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DRALAVIK.AutoCAD.Plugin
{
    public class Settings3D : INotifyPropertyChanged, ISettings3D, DRALAVIK.Painter.ISettings
    {
        private ISettingsContainer Container { get; set; }


        #region Constructor

        internal Settings3D(ISettingsContainer container)
        {
            Container = container;
        }

        public void Initialize()
        {
            DRALAVIK.AutoCAD.Painter.Settings3D.Init(this);
            DRALAVIK.Painter.Settings.Init(this);
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Read through the container on every access, so nothing from the section is cached here;
        /// a null XmlSettings or ThreeD section makes property access throw NullReferenceException.
        /// </summary>
        XmlPluginSettings3D Settings
        {
            get
            {
                return Container.XmlSettings.ThreeD;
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

        public bool ChangeToModelSpace { get => Settings.ChangeToModelSpace; set => Settings.ChangeToModelSpace = value; }


        public string CurrentL3Dpath { get => Settings.CurrentL3Dpath; set => Settings.CurrentL3Dpath = value; }

        /// <summary>
        /// Mid gray, returned by GetColor for any name that has no preset.
        /// </summary>
        private static Tuple<byte, byte, byte> DefaultColor { get; set; } = new Tuple<byte, byte, byte>(128, 128, 128);

        /// <summary>
        /// The default string comparer makes keys ordinal and case-sensitive; several names share
        /// the same light gray, 211, 211, 211.
        /// </summary>
        private static Dictionary<string, Tuple<byte, byte, byte>> PresetColors { get; set; } = new Dictionary<string, Tuple<byte, byte, byte>>
        {
            { "SilverSteel", new Tuple<byte, byte, byte>(211, 211, 211) },
            { "BlueSilverSteel", new Tuple<byte, byte, byte>(176, 196, 222) },
            { "LightBrazenSteel", new Tuple<byte, byte, byte>(240, 230, 180) },
            { "GraySteel", new Tuple<byte, byte, byte>(211, 211, 211) },
            { "BlueCoat", new Tuple<byte, byte, byte>(0, 135, 185) },
            { "RedCoat", new Tuple<byte, byte, byte>(139, 0, 0) },
            { "DarkRedCoat", new Tuple<byte, byte, byte>(104,0,0) },
            { "BlackCoat", new Tuple<byte, byte, byte>(32, 32, 32) },
            { "GrayCoat", new Tuple<byte, byte, byte>(211, 211, 211) },
            { "BlackRubber", new Tuple<byte, byte, byte>(0, 0, 0) },
            { "YellowRubber", new Tuple<byte, byte, byte>(191, 188, 95) },
        };

        /// <summary>
        /// Scans for an exact key match and falls back to DefaultColor, so the result is never
        /// null. For example, "RedCoat" yields 139, 0, 0, while "redcoat", null or an unknown name
        /// yields 128, 128, 128. The fallback is the shared static tuple, which is immutable.
        /// </summary>
        public Tuple<byte, byte, byte> GetColor(string name)
        {
            var first = PresetColors.Where(c => c.Key.Equals(name)).Select(c => c.Value).FirstOrDefault();

            return first ?? DefaultColor;
        }

        public string ExportPath { get => Settings.ExportPath; set => Settings.ExportPath = value; }
        public int HangermarkFontHeight { get => Settings.HangermarkFontHeight; set => Settings.HangermarkFontHeight = value; }
        public string LayerHangermark { get => Settings.LayerHangermark; set => Settings.LayerHangermark = value; }
        /// <summary>
        /// Alias with no storage of its own: it reads LayerHangermark, so it always matches it.
        /// SupportLevel and HangermarkVisible work the same way for their stored values.
        /// </summary>
        public string HangermarkLevel { get => LayerHangermark; }
        public string LayerSupport { get => Settings.LayerSupport; set => Settings.LayerSupport = value; }
        public string SupportLevel { get => LayerSupport; }
        public bool SuppressEInvalidExceptions { get => Settings.SuppressEInvalidExceptions; set => Settings.SuppressEInvalidExceptions = value; }
        public bool UseColorsFromCatalog { get => Settings.UseColorsFromCatalog; set => Settings.UseColorsFromCatalog = value; }
        public bool ShowHangermark { get => Settings.ShowHangermark; set => Settings.ShowHangermark = value; }
        public bool HangermarkVisible { get => ShowHangermark; }
        public bool SkipOverrideDialog { get => Settings.SkipOverrideDialog; set => Settings.SkipOverrideDialog = value; }
        public bool L3DImportInteractive { get => Settings.L3DImportInteractive; set => Settings.L3DImportInteractive = value; }
        public bool ZoomToSupport { get => Settings.ZoomToSupport; set => Settings.ZoomToSupport = value; }
        public bool UseMeasurement { get => Settings.UseMeasurement; set => Settings.UseMeasurement = value; }
        public bool InsertPortsForBuildingConnectionPoints { get => Settings.InsertPortsForBuildingConnectionPoints; set => Settings.InsertPortsForBuildingConnectionPoints = value; }
        /// <summary>
        /// Pipe center points are fixed regardless of stored settings: hidden, cross size 0 and
        /// level "Default".
        /// </summary>
        public bool PipeCenterPointVisible { get { return false; } }
        public int PipeCenterPointCrossSize { get { return 0; } }
        public string PipeCenterPointLevel { get { return "Default"; } }
        /// <summary>
        /// Tolerances are stored and returned unchanged, with no range enforced here.
        /// </summary>
        public double TolerancePipeDiameter { get => Settings.TolerancePipeDiameter; set => Settings.TolerancePipeDiameter = value; }
        public double TolerancePipePosition { get => Settings.TolerancePipePosition; set => Settings.TolerancePipePosition = value; }
        public double TolerancePipeAngle { get => Settings.TolerancePipeAngle; set => Settings.TolerancePipeAngle = value; }
    }
}
