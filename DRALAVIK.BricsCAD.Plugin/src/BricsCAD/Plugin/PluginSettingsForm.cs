/*
 * Defines the XML-serialized shapes of the plugin's common and 3D settings. Property initializers
 * act as defaults, and they stay in effect for any element absent from the file. UseMeasurement is
 * the exception: it forwards to static UnitConverter state instead of storing a value in the
 * instance.
 */
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
using DRALAVIK.Support.Classes;

namespace DRALAVIK.BricsCAD.Plugin
{
  /// <summary>
  /// XML data contract for individ settings.
  /// </summary>
  public class XmlPluginSettingsCommon
  {
    public bool LoggingEnabled { get; set; } = false;
    public bool ReOpenPlacePartDialog { get; set; } = false;
    public bool PartAsBlock { get; set; } = true;
    public bool IgnoreDuplicateBlockName { get; set; } = true;
  }

  public class XmlPluginSettings3D
  {
    public bool ChangeToModelSpace { get; set; } = false;
    /// <summary>
    /// The temp path is resolved when the object is constructed, so the default depends on the
    /// current user's environment.
    /// </summary>
    public string CurrentL3Dpath { get; set; } = System.IO.Path.GetTempPath();
    public string ExportPath { get; set; } = System.IO.Path.GetTempPath();
    public int HangermarkFontHeight { get; set; } = 122;
    public string LayerHangermark { get; set; } = "0";
    public string LayerSupport { get; set; } = "0";
    public bool SuppressEInvalidExceptions { get; set; } = false;
    public bool UseColorsFromCatalog { get; set; } = true;
    public bool ShowHangermark { get; set; } = false;
    public bool SkipOverrideDialog { get; set; } = false;
    public bool L3DImportInteractive { get; set; } = false;
    public bool ZoomToSupport { get; set; } = false;
    public bool InsertPortsForBuildingConnectionPoints { get; set; } = false;

    //[26.05.2021] Pipe connection tolerances (defaults)
    public double TolerancePipeDiameter { get; set; } = 1.0;
    public double TolerancePipePosition { get; set; } = 1.0;  // in mm
    public double TolerancePipeAngle { get; set; } = 5.0;   // in degrees

    /// <summary>
    /// Deserializing this property changes the global UnitConverter setting for all code.
    /// Serializing it writes the current global value, not a per-instance one.
    /// </summary>
    public bool UseMeasurement
    {
      get { return UnitConverter.UseMeasurement; }
      set { UnitConverter.UseMeasurement = value; }
    }
  }
}
