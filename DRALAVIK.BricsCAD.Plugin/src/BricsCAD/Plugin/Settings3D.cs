/*
 * Exposes the 3D options as properties over the ThreeD section of the shared XML settings and
 * publishes this object to two static holders in the painter libraries. Most properties pass
 * straight through to that section on every access. A few are read-only aliases under other names,
 * and the pipe centre point values are fixed. GetColor resolves named material colours from a
 * built-in table and falls back to a neutral grey.
 */
using DRALAVIK.LICAD;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DRALAVIK.BricsCAD.Plugin
{
    public class Settings3D : INotifyPropertyChanged, DRALAVIK.BricsCAD.Painter.ISettings3D, DRALAVIK.Painter.ISettings
    {
        private ISettingsContainer Container { get; set; }

        internal Settings3D(ISettingsContainer container)
        {
            this.Container = container;
        }

        public void Initialize()
        {
            // static use from other assemblies
            Painter.Settings3D.Init(this);
            // Registers with both holders, because this class implements both ISettings3D and
            // ISettings.
            DRALAVIK.Painter.Settings.Init(this);

        }
        
        /// <summary>
        /// Resolved through the container on every access, so a reloaded settings object takes
        /// effect immediately.
        /// </summary>
        private XmlPluginSettings3D Settings => Container.XmlSettings.ThreeD;

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion


        /// <summary>
        /// Fallback for names missing from PresetColors, given as red, green and blue bytes.
        /// </summary>
        private static Tuple<byte, byte, byte> DefaultColor { get; set; } = new Tuple<byte, byte, byte>(128, 128, 128);
        /// <summary>
        /// GetColor matches these keys case-sensitively; several names share the same bytes.
        /// </summary>
        private static Dictionary<string, Tuple<byte, byte, byte>> PresetColors { get; set; } = new Dictionary<string, Tuple<byte, byte, byte>>()
        {
            { "SilverSteel", new Tuple<byte, byte, byte>(211, 211, 211)},
            { "BlueSilverSteel", new Tuple<byte, byte, byte>(176, 196, 222)},
            { "LightBrazenSteel", new Tuple<byte, byte, byte>(240, 230, 180)},
            { "GraySteel", new Tuple<byte, byte, byte>(211, 211, 211)},
            { "BlueCoat", new Tuple<byte, byte, byte>(0, 135, 185)},
            { "RedCoat", new Tuple<byte, byte, byte>(139, 0, 0)},
            { "DarkRedCoat", new Tuple<byte, byte, byte>(104, 0, 0)},
            { "BlackCoat", new Tuple<byte, byte, byte>(32, 32, 32)},
            { "GrayCoat", new Tuple<byte, byte, byte>(211, 211, 211)},
            { "BlackRubber",  new Tuple<byte, byte, byte>(0, 0, 0)},
            { "YellowRubber", new Tuple<byte, byte, byte>(191, 188, 95)},
        };

        #region ISettings3D ----------------------------------------------------

        public bool ChangeToModelSpace
        {
            get => this.Settings.ChangeToModelSpace;
            set => this.Settings.ChangeToModelSpace = value;
        }
        public string CurrentL3Dpath
        {
            get => this.Settings.CurrentL3Dpath;
            set => this.Settings.CurrentL3Dpath = value;
        }

        public Tuple<byte, byte, byte> GetColor(string name)
        {
            // Tuple is a reference type, so FirstOrDefault yields null when no key matches and ??
            // substitutes DefaultColor. Example: "RedCoat" gives (139, 0, 0), while "redcoat", an
            // unknown name or null gives (128, 128, 128).
            return PresetColors.Where(c => c.Key.Equals(name)).Select(c => c.Value).FirstOrDefault() ?? DefaultColor;
        }

        public string ExportPath
        {
            get => this.Settings.ExportPath;
            set => this.Settings.ExportPath = value;
        }

        public int HangermarkFontHeight
        {
            get => this.Settings.HangermarkFontHeight;
            set => this.Settings.HangermarkFontHeight = value;
        }
        public string LayerHangermark
        {
            get => this.Settings.LayerHangermark;
            set => this.Settings.LayerHangermark = value;
        }
        /// <summary>
        /// Read-only alias of LayerHangermark; changes go through LayerHangermark.
        /// </summary>
        public string HangermarkLevel => this.LayerHangermark;

        public string LayerSupport
        {
            get => this.Settings.LayerSupport;
            set => this.Settings.LayerSupport = value;
        }
        /// <summary>
        /// Read-only alias of LayerSupport.
        /// </summary>
        public string SupportLevel => this.LayerSupport;

        public bool SuppressEInvalidExceptions
        {
            get => this.Settings.SuppressEInvalidExceptions;
            set => this.Settings.SuppressEInvalidExceptions = value;
        }
        public bool UseColorsFromCatalog
        {
            get => this.Settings.UseColorsFromCatalog;
            set => this.Settings.UseColorsFromCatalog = value;
        }
        public bool ShowHangermark
        {
            get => this.Settings.ShowHangermark;
            set => this.Settings.ShowHangermark = value;
        }
        /// <summary>
        /// Read-only alias of ShowHangermark.
        /// </summary>
        public bool HangermarkVisible => this.ShowHangermark;
        public bool SkipOverrideDialog
        {
            get => this.Settings.SkipOverrideDialog;
            set => this.Settings.SkipOverrideDialog = value;
        }
        public bool L3DImportInteractive
        {
            get => this.Settings.L3DImportInteractive;
            set => this.Settings.L3DImportInteractive = value;
        }
        public bool ZoomToSupport
        {
            get => this.Settings.ZoomToSupport;
            set => this.Settings.ZoomToSupport = value;
        }
        public bool UseMeasurement
        {
            get => this.Settings.UseMeasurement;
            set => this.Settings.UseMeasurement = value;
        }

        #endregion

        public bool InsertPortsForBuildingConnectionPoints
        {
            get => this.Settings.InsertPortsForBuildingConnectionPoints;
            set => this.Settings.InsertPortsForBuildingConnectionPoints = value;
        }

        /// <summary>
        /// Constant values that are not stored in the XML file, so user settings cannot change
        /// them.
        /// </summary>
        public bool PipeCenterPointVisible => false;
        public int PipeCenterPointCrossSize => 0;
        public string PipeCenterPointLevel => "Default";

        /// <summary>
        /// Stored and returned as given; this class applies no unit conversion or range check.
        /// </summary>
        public double TolerancePipeDiameter
        {
            get => this.Settings.TolerancePipeDiameter;
            set => this.Settings.TolerancePipeDiameter = value;
        }
        public double TolerancePipePosition
        {
            get => this.Settings.TolerancePipePosition;
            set => this.Settings.TolerancePipePosition = value;
        }
        public double TolerancePipeAngle
        {
            get => this.Settings.TolerancePipeAngle;
            set => this.Settings.TolerancePipeAngle = value;
        }
    }
}
