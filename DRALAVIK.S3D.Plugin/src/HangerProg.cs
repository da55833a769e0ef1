/*
 * Builds a pipe support for the S3D hanger framework and passes it back to the host one part at a
 * time. ComputePositions first reads route 0 of HgrParameters into a PipeInfo in millimetres. It
 * then builds the support in one of three modes chosen in the plugin settings: an interactive
 * Licad build from the pipe and its structure or wall connection points, an import of a
 * user-chosen .l3d file, or a file exchange that writes a .lif file and waits for a matching .l3d
 * file. Every mode delivers its result through a NewSupport callback that fills Support and
 * TmpPartList. getPart fetches parts by 1-based index and makes each one current, so Length and
 * SpecialBehaviour act on the part fetched last. Timings collect in LogInfos and are written to a
 * temp log file once the last index is fetched.
 */
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.Support.Middle;
using DRALAVIK.LICAD;
using DRALAVIK.S3D.Content.Support.Symbols;
using DRALAVIK.S3D.Plugin.Views;
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;
using DRALAVIK.Support.L3D;
using DRALAVIK.Support.OLE;
using DRALAVIK.Support.OLE.Project;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Vector = Ingr.SP3D.Common.Middle.Vector;

namespace DRALAVIK.S3D.Plugin
{
  /// <summary>
  /// One instance carries the state of a single build. ComputePositions resets the log and the
  /// support, one of the ComputePositions_ methods fills Support and TmpPartList through a
  /// NewSupport callback, and the per-part calls read them afterwards. Each ComputePositions call
  /// replaces these fields, so nothing from a previous support survives a new build.
  /// </summary>
  public class HangerProg : Ingr.SP3D.Support.Client.HangerProg
  {
    /// <summary>
    ///   connection point structure
    /// </summary>
    internal class ConPoint
    {
      /// <summary>
      /// Filled only for structure points by AddStructuralConnection; wall points keep an empty
      /// string.
      /// </summary>
      internal string   StructDetails = String.Empty;
      /// <summary>
      /// Origin is in millimetres, like PipeInfo.Center, because both connection builders convert
      /// the metre positions from HgrParameters. The three direction vectors are unit-free and
      /// become the connection point's coordinate system in RunLicad.
      /// </summary>
      internal Position Origin;
      internal Vector   xDir;
      internal Vector   yDir;
      internal Vector   zDir;
    }

    /// <summary>
    /// Snapshot of route index 0 taken from HgrParameters. Lengths are in millimetres, the load is
    /// SupportMaxLoad passed through N2kN, and the temperature is passed through K2C after an
    /// optional rule lookup. It also holds the route's three direction vectors. WriteLifFile,
    /// RunLicad and internal_getPart all read it, so it must be built before any of them runs.
    /// </summary>
    internal class PipeInfo
    {
      internal string   HangerMarkNo;
      internal Position Center;
      internal double   HotLoad;
      internal double   Temperature;
      internal double   Insulation;
      internal double   Diameter;
      internal Vector   xDir;
      internal Vector   yDir;
      internal Vector   zDir;


      /// <summary>
      /// Ermittelt den Namen der mit den Konstruktionsregeln vom S3D erzeugten Komponente.
      /// </summary>
      /// <param name="oPars">Die interne Struktur des Supports .</param>
      /// <returns>Der Name oder eine Zufallszahl als String.</returns>
      string GetDesignedSupportName(ref Ingr.SP3D.Support.Client.HgrParameters oPars)
      {
        // The attribute comes back as an object, and only a PropertyValueString supplies a name. A
        // null or any other type falls back to a generated name with a random number from 1 to
        // 99998. The name becomes the hanger mark and, in file exchange mode, the base of the .lif
        // and .l3d file names.
        object op = null; // property super class
        oPars.GetSupportAttribute("Name", ref op);
        return (op as PropertyValueString)?.PropValue ?? $@"DRALAVIK S3D Support {new Random().Next(1, 99999)}";
      }

      /// <summary>
      /// Catalog rule names passed to GenericHelper.GetDataByRule. The first rule is asked for a
      /// temperature value directly; the second is asked for an interface and property pair that
      /// names where the pipe run holds the temperature.
      /// </summary>
      const string ProRuleName = "DralavikPluginTemperatureSelectionRule";
      const string ValueRuleName = "DralavikPluginTemperatureValueRule";
            

      /// <summary>
      /// Reads everything from route index 0 of oPars, so a support with several routes contributes
      /// only its first route here. When UseTemperatureRules is set, the route temperature may be
      /// replaced by a rule value before the final K2C conversion. Afterwards the direction vectors
      /// are adjusted for a pipe running in -Z.
      /// </summary>
      internal PipeInfo(ref Ingr.SP3D.Support.Client.HgrParameters oPars)
      {
        HangerMarkNo = String.Empty;

        Logger.Mylog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
        HangerMarkNo = GetDesignedSupportName(ref oPars);
        // get_RouteOuterDiaInMeter gives metres, and m2mm turns them into millimetres: 0.1683
        // becomes 168.3, which WriteLifFile later writes as "168.3".
        Diameter = LengthUnitConversions.m2mm(oPars.get_RteOuterDiaInMeter(0)); // Diameter from Outside to Outside

        Logger.Mylog(System.Reflection.MethodBase.GetCurrentMethod().Name);
        // Pipe Vector convert to MM 
        Center = new Position(LengthUnitConversions.m2mm(oPars.SupportPosition.X),
                              LengthUnitConversions.m2mm(oPars.SupportPosition.Y),
                              LengthUnitConversions.m2mm(oPars.SupportPosition.Z));

        // N2kN makes the load that WriteLifFile and the Licad Pipe receive a kN value, e.g. a
        // SupportMaxLoad of 12500 becomes 12.5.
        HotLoad = ForceUnitConversions.N2kN(oPars.SupportMaxLoad);

        // Pipe Insulation Thickness convert to MM
        Insulation = LengthUnitConversions.m2mm(oPars.get_RouteInsulation(0));

        // Pipe Temperature convert to ° Celsius
        Temperature = oPars.get_RouteTemperature(0);

        // The rule lookup works only on the current selection, which must be exactly one object
        // that is a Support. With no selection, several selected objects or a selected
        // non-support, the route temperature stays as read.
        if (PluginSettings.Instance.UseTemperatureRules)
        {
          // Try to get the temperature from the Support-Supported-Pipe rule
          try
          {
            Logger.Mylog("------- Get Support and GenericHelper ---------"
                         , 1);
            Ingr.SP3D.Common.Client.BOCollection boCollection         = Ingr.SP3D.Common.Client.Services.ClientServiceProvider.SelectSet.SelectedObjects;
            Ingr.SP3D.Support.Middle.Support     _selectedSupport     = boCollection?.Count == 1 ? boCollection[0] as Ingr.SP3D.Support.Middle.Support : null;
            if (_selectedSupport != null)
            {
              Ingr.SP3D.Support.Middle.GenericHelper _genericHelper = new Ingr.SP3D.Support.Middle.GenericHelper(_selectedSupport);
              // ruleState records the outcome of the first rule: -99 before the call, 0 when a
              // nonzero temperature was taken, 1 when the rule returned false or 0, and -1 when it
              // threw. Only 0 skips the second rule.
              int ruleState = -99;
              try
              {
                Logger.Mylog($@"------- Calling: GetDataByRule(""{ProRuleName}"", out double Temperature) ---------"
                             , 1);
                bool   result;
                double temperature;
                result = _genericHelper.GetDataByRule(ProRuleName
                                                     , _selectedSupport
                                                     , out temperature);
                // The rule gives 0 when it finds no temperature; the route temperature is kept then.
                if (result && temperature != 0)
                {
                  Logger.Mylog($@"------- GetDataByRule(double) return value = {result} and Temp = {temperature} ---------"
                               , 1);
                  Temperature = temperature; // Value from the rule
                  ruleState = 0;
                }
                else
                {
                  Logger.Mylog($@"------- GetDataByRule(double) return value = {result} ---------"
                               , 1);
                  ruleState = 1;
                }
              }
              catch (Exception ex)
              {
                Logger.Mylog($"SupportHelper.GetDataByRule(\"{ProRuleName}\", Support, out double Temperature) - FAILED : {ex.Message}\r\n(Maybe the rule {ProRuleName} is not defined in catalog!)"
                             , 1);
                ruleState = -1;
              }

              // neuer Versuch wenn die erste schiefgeht
              if (ruleState != 0)
              {
                try
                {
                  Logger.Mylog($@"------- Calling: GetDataByRule(""{ValueRuleName}"", out string InterfacePropertyPair) ---------"
                               , 1);
                  // The second rule returns a string of the form interface::property. The value is
                  // then read from the pipe run reached through the first RouteFeature among the
                  // supported objects and that feature's PathSpecification relationship.
                  bool pairResult = _genericHelper.GetDataByRule(ValueRuleName
                                                                , _selectedSupport
                                                                , out string interfaceProperty);
                  if (pairResult)
                  {
                    if (_selectedSupport != null)
                    {
                      Collection<BusinessObject> supportedObjects = new Ingr.SP3D.Support.Middle.SupportHelper(_selectedSupport).SupportedObjects;
                      try
                      {
                        Ingr.SP3D.Route.Middle.RouteFeature route  = supportedObjects.FirstOrDefault(item => item is Ingr.SP3D.Route.Middle.RouteFeature) as Ingr.SP3D.Route.Middle.RouteFeature;
                        // If the feature has no PathSpecification relationship, FirstOrDefault
                        // gives null and the TargetObjects access throws. The same happens when
                        // the relationship has no target. The empty catch below swallows the
                        // exception and the route temperature is kept.
                        Ingr.SP3D.Route.Middle.PipeRun      pipRun = route?.Relationships.FirstOrDefault(item => item.RelationshipInfo.Name == "PathSpecification").TargetObjects[0] as Ingr.SP3D.Route.Middle.PipeRun;
                        // RemoveEmptyEntries turns "IFoo::Temp" into ["IFoo", "Temp"]. A string
                        // without "::" yields one element, so split[1] throws and the empty catch
                        // keeps the route temperature.
                        string[]                            split  = interfaceProperty.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
                        string                              interfaceName = split?[0] ?? "";
                        string                              propName      = split?[1] ?? "";
                        if (interfaceName != "" && propName != "")
                        {
                          try
                          {
                            double? temp = (pipRun?.GetPropertyValue(interfaceName, propName) as PropertyValueDouble)?.PropValue;
                            // A missing pipe run, a missing property or a value that is not a
                            // PropertyValueDouble makes temp null, and the previous Temperature is
                            // kept.
                            Temperature = (double)(temp ?? Temperature);
                          }
                          catch (Exception) { }
                        }
                      }
                      catch { }
                    }
                  }
                  else
                  {
                    Logger.Mylog($@"------- GetDataByRule(string) return value = {pairResult} ---------"
                                 , 1);
                  }
                }
                catch (Exception e)
                {
                  Logger.Mylog($"SupportHelper.GetDataByRule(\"{ValueRuleName}\", Support, out string InterfacePropertyPair) - FAILED : {e.Message}\r\n(Maybe the rule {ValueRuleName} is not defined in catalog!)"
                               , 1);
                }
              }
            }
          }
          catch (Exception ex)
          {
            Logger.Mylog($@"Error getting Support or GenericHelper object: {ex.Message}"
                         , 1);
          }
        }

        // This conversion runs after every path above, so a temperature taken from either rule is
        // converted exactly like the route temperature. The value left after this line is what the
        // lif file and Licad receive.
        Temperature = TemperatureConversions.K2C(Temperature);

        // Convert Directions, no conversions here needed, directions are still the same

        xDir = new Vector(oPars.get_RouteDir(0
                                            , 0));
        yDir = new Vector(oPars.get_RouteDir(0
                                            , 1));
        zDir = new Vector(oPars.get_RouteDir(0
                                            , 2));

        // Matches an x direction whose Z is within 1e-5 of -1, e.g. (0, 0, -1). Its Z is negated
        // to give (0, 0, 1), and the Y component of yDir is negated as well; zDir is left as read.
        // getPart and RunLicad both see the adjusted axes.
        if (Math.Abs(xDir.Z + 1) < 0.00001) // Pipe in -Z direction
        {
          xDir.Z *= -1;
          yDir.Y *= -1;
        }

        Logger.Mylog($@"Pipe Position: {Logger.Vector(Center)}"
                     , 40);
        Logger.Mylog($@" Load={HotLoad} Insulation={Insulation} Temperature={Temperature}"
                     , 20);
        Logger.Mylog($@"Pipe Orientation X: {Logger.Vector(xDir)}"
                     , 20);
        Logger.Mylog($@"Pipe Orientation Y: {Logger.Vector(yDir)}"
                     , 20);
        Logger.Mylog($@"Pipe Orientation Z: {Logger.Vector(zDir)}"
                     , 20);
      }
    }

    /// <summary>
    /// LogInfos stays null until ComputePositions creates it, so the LogInfos?.Add calls in the
    /// getters do nothing before the first build.
    /// </summary>
    private List<string> LogInfos;
    /// <summary>
    /// LogFileName is set from the start time of ComputePositions. getPart writes the whole
    /// LogInfos list to it whenever the last index is fetched, replacing the file's earlier
    /// contents.
    /// </summary>
    private string       LogFileName;
    /// <summary>
    /// Start of the current ComputePositions call; getPart reports the total time from here to the
    /// last part.
    /// </summary>
    private DateTime     OverallStartTime;
    private List<IPart>  _TmpPartList;
    private ISupport     _Support;

    /// <summary>
    /// Replaced at the start of every ComputePositions call; the build methods and internal_getPart
    /// read it.
    /// </summary>
    private PipeInfo Pipe { get; set; }

    /// <summary>
    /// Only logs. All build state is set in ComputePositions, so the fields are null until the
    /// first build.
    /// </summary>
    public HangerProg()
    {
      Logger.Mylog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + " called"
                   , 100);
    }

    // Variables
    /// <summary>
    ///   Anzahl Bauteile des HGR
    /// </summary>
    public override long NumberParts
    {

      // Returns the count of TmpPartList, or 0 when no support was delivered; ComputePositions
      // clears the list before every build, so a failed build also reports 0. The Support and list
      // checks below only choose which message is logged.
      get
      {
        DateTime startTime = DateTime.Now;
        LogInfos?.Add(($"{startTime:yyyy_MM_dd-HH_mm_ss-fff} - NumberParts (get) - Start"));

        int value = TmpPartList?.Count ?? 0;
        if (Support == null)
          Logger.Mylog("HangerProg.NumberParts (get): Support is null!"
                       , 100);
        else if (TmpPartList == null)
          Logger.Mylog("HangerProg.NumberParts (get): Support.PartList is null!"
                       , 100);
        else
        {
          Logger.Mylog($"HangerProg.NumberParts (get) = {value}"
                       , 100);
        }
        DateTime endTime = DateTime.Now;
        TimeSpan dif = endTime - startTime;
        LogInfos?.Add($"{endTime:yyyy_MM_dd-HH_mm_ss-fff} - NumberParts (get) - End (excution time: {dif.TotalMilliseconds:F1} msec)");
        LogInfos?.Add("");

        return value;
      }
    }

    /// <summary>
    ///   Version der DRALAVIK CAD Version als String
    /// </summary>
    public override string Version
    {

      // Returns the Licad version chosen in the plugin settings, the same value
      // ComputePositions_Licad checks against the installed versions.
      get
      {
        DateTime startTime = DateTime.Now;
        LogInfos?.Add(($"{startTime:yyyy_MM_dd-HH_mm_ss-fff} - Version (get) - Start"));

        Logger.Mylog("HangerProg.Version (get) = Settings.LicadVersion = " + Settings.LicadVersion
                     , 100);


        DateTime endTime = DateTime.Now;
        TimeSpan dif = endTime - startTime;
        LogInfos?.Add($"{endTime:yyyy_MM_dd-HH_mm_ss-fff} - NumberParts (get) - End (excution time: {dif.TotalMilliseconds:F1}  msec)");
        LogInfos?.Add("");

        return Settings.LicadVersion;
      }
    }

    public override string SystemName
    {
      // Returns a fixed system name; around it only the start and end times are logged.
      get
      {
        DateTime startTime = DateTime.Now;
        LogInfos?.Add(($"{startTime:yyyy_MM_dd-HH_mm_ss-fff} - SystemName (get) - Start"));

        Logger.Mylog("HangerProg.SystemName (get) = Dralavik"
                     , 100);

        DateTime endTime = DateTime.Now;
        TimeSpan dif = endTime - startTime;
        LogInfos?.Add($"{endTime:yyyy_MM_dd-HH_mm_ss-fff} - SystemName (get) - End (excution time: {dif.TotalMilliseconds:F1}  msec)");
        LogInfos?.Add("");

        return "Dralavik";
      }
    }


    /// <summary>
    ///   Länge der DRALAVIK Komponente ohne KGR
    /// </summary>
    public override double Length
    {

      // Returns E_Dim of the part last chosen by internal_getPart, or 0 before any part was
      // fetched. The value is returned unconverted, whereas GetPartPosition passes the same field
      // through mm2m.
      get
      {
        DateTime startTime = DateTime.Now;
        LogInfos?.Add(($"{startTime:yyyy_MM_dd-HH_mm_ss-fff} - Length (get) - Start"));

        double e_Dim = oActualPart?.E_Dim ?? 0;

        Logger.Mylog($"HangerProg.Length (get) = {e_Dim}"
                     , 100);
        DateTime endTime = DateTime.Now;
        TimeSpan dif = endTime - startTime;
        LogInfos?.Add($"{endTime:yyyy_MM_dd-HH_mm_ss-fff} - Length (get) - End (excution time: {dif.TotalMilliseconds:F1}  msec)");
        LogInfos?.Add("");
        return e_Dim;
      }
    }

    /// <summary>
    /// Shows an info that this is a test version.
    /// </summary>
    /// <remarks>
    /// This design time method shows a messagebox, which reminds to not use the beta version in a production environment.
    /// </remarks>
    /// <example>
    /// <code>
    /// // Inside the plugin constructor
    /// ShowBetaHint()
    /// </code>
    /// </example>
    [System.Diagnostics.Conditional("DEBUG_NMTESTING")]
    void ShowBetaHint()
    {
      // Because of the Conditional attribute, calls to this method are compiled only when
      // DEBUG_NMTESTING is defined. Otherwise the call sites vanish and no box appears.
      System.Windows.Forms.MessageBox.Show("DRALAVIK H&S plugin - IMPORTANT NOTE: This is a test (beta) version, do not use it in production environment!");
    }
    /// <summary>
    ///   Öffnet den Konfigurations - Dialog für den Plug-In Client
    /// </summary>
    /// <returns>0</returns>
    public override long EditConfiguration()
    {
      Logger.Mylog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + " called !!!!!!!! "
                   , 100);
      // The dialog is modal, so this call blocks until the user closes it. Its result is ignored,
      // and 0 is returned either way.
      SettingsDialog configForm = new SettingsDialog();
      configForm.ShowDialog();

      return 0;
    }


    /// <summary>
    ///   Rückgabe des PartNo und des Position- und Richtungsvektors
    /// </summary>
    /// <param name="lIndex"></param>
    /// <param name="sName"></param>
    /// <param name="sPath"></param>
    /// <param name="sDBName"></param>
    /// <param name="oPos"></param>
    /// <param name="xDir"></param>
    /// <param name="yDir"></param>
    /// <returns></returns>
    public override long getPart(long    lIndex
                                 , ref string sName
                                 , ref string sPath
                                 , ref string sDBName
                                 , ref Position oPos
                                 , ref Vector   xDir
                                 , ref Vector   yDir)
    {
      // Wraps internal_getPart with timing entries. An index equal to the part count, e.g. 5 of 5,
      // is treated as the last call of the build. In that case the total time since
      // ComputePositions is added and the whole LogInfos list is written to LogFileName, in both
      // the success path and the exception path.
      DateTime startTime = DateTime.Now;
      LogInfos?.Add(($"{startTime:yyyy_MM_dd-HH_mm_ss-fff} - method getPart - Start"));
      // Lets pending window messages run between part requests, for instance so the host window
      // can repaint during a long build.
      Application.DoEvents();
      try
      {
        long retVal = internal_getPart(lIndex
                                      , ref sName
                                      , ref sPath
                                      , ref sDBName
                                      , ref oPos
                                      , ref xDir
                                      , ref yDir);
        DateTime endTime = DateTime.Now;
        TimeSpan dif     = endTime - startTime;
        LogInfos?.Add($"{endTime:yyyy_MM_dd-HH_mm_ss-fff} - method getPart - End (excution time: {dif.TotalMilliseconds:F1}  msec)");
        LogInfos?.Add("");
        if (lIndex == TmpPartList?.Count)     //  last Part
        {
          TimeSpan dif1 = endTime - OverallStartTime;
          LogInfos?.Add($"============ Total execution time: {dif1.TotalSeconds:F3}  sec) ============");

          // write Log-file
          LogFileName ??= LogFileName = Path.Combine(Path.GetTempPath()
                                                     , $"DRALAVIK_plugin_{endTime:yyyy_MM_dd-HH_mm_ss}.log");
          File.WriteAllLines(LogFileName
                             , LogInfos);
        }
        return retVal;
      }
      catch (Exception e)
      {
        // An exception from internal_getPart or from writing the log ends here; its full text goes
        // into LogInfos and the caller gets -1.
        LogInfos?.Add("    " + e);
        DateTime endTime = DateTime.Now;
        TimeSpan dif     = endTime - startTime;
        LogInfos?.Add($"{endTime:yyyy_MM_dd-HH_mm_ss-fff} - method getPart - End (excution time: {dif.TotalMilliseconds:F1}  msec)");
        LogInfos?.Add("");
        if (lIndex == TmpPartList?.Count) // last Part
        {
          TimeSpan dif1 = endTime - OverallStartTime;
          LogInfos?.Add($"============ Total execution time: {dif1.TotalSeconds:F3}  sec) ============");

          // write Log-file
          LogFileName ??= LogFileName = Path.Combine(Path.GetTempPath()
                                                     , $"DRALAVIK_plugin_{endTime:yyyy_MM_dd-HH_mm_ss}.log");
          File.WriteAllLines(LogFileName
                             , LogInfos);
        }
        return -1;
      }
    }

    /// <summary>
    /// Picks the part for a 1-based index from TmpPartList and makes it the current part. It
    /// returns the part's order number, catalog path and catalog part number together with the pipe
    /// center and pipe axes. Every part gets the same position and axes here; SpecialBehaviour
    /// later places the current part with its own matrix.
    /// </summary>
    public long internal_getPart(long    lIndex
                                , ref string sName
                                , ref string sPath
                                , ref string sDBName
                                , ref Position oPos
                                , ref Vector   xDir
                                , ref Vector   yDir)
    {
      DateTime startTime = DateTime.Now;
      LogInfos?.Add(($"    {startTime:yyyy_MM_dd-HH_mm_ss-fff} - method internal_getPart - Start"));

      Logger.Mylog(MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name + " called !!!!!!!! "
                   , 100);

      // lIndex 1 maps to list index 0. An index of 0 or one above the count makes the list access
      // throw, and so does a null TmpPartList. The catch below turns all of these into -1.
      long parIndex = (int)lIndex - 1; // Convert To 0 Based Index

      try
      {
        if (Support == null)
        {
          Logger.Mylog("getLicadPart, Support is null!"
                       , 100);
          return -1;
        }

        // oActualPart outlives this call. Length and SpecialBehaviour read it, so they act on the
        // part fetched by the most recent call here.
        oActualPart = TmpPartList[(int)parIndex];
        if (oActualPart == null)
        {
          Logger.Mylog($"getLicadPart, part with index: {lIndex} is null in Support.Partlist!"
                       , 100);
          return -1;
        }

        // Map internal valus -> to S3D values

        oPos = Pipe?.Center;
        xDir = Pipe?.xDir;
        yDir = Pipe?.yDir;

        sName = oActualPart.OrderPartNo;
        // Die Arietebene kann den Pfad zur S3D-Datenbank ermitteln und an das Plugin weiterreichen.
        // Wenn das gelingt, kann das Plugin den vollstaendigen Pfad zusammensetzen und LICAD uebergeben.
        ISupport support;
        try
        {
          support = this.Support;
          // CatalogsInfo receives the support by in-reference. A failure is only logged: sPath
          // becomes empty and the part is still returned.
          sPath   = CatalogsInfo.S3dCatalogPath(in support);
        }
        catch (Exception ex)
        {
          sPath = "";
          Logger.Mylog($"can not get S3dCatalogPath: {ex}");
        }

        try
        {
          support = this.Support;
          sDBName = CatalogsInfo.S3dPartNumber(in support
                                               , oActualPart);
        }
        catch (Exception ex)
        {
          // When the S3D part number lookup throws, the part's own PartNo is passed back as the
          // database name instead.
          sDBName = oActualPart.PartNo;
          Logger.Mylog($"can not get S3dPartNumber: {ex}");
        }


        Logger.Mylog($"getLicadPart: lIndex = {lIndex}, sName = \"{sName}\", sPath = \"{sPath}\", sDBName = \"{sDBName}\", oPos = ({oPos}), xDir = ({xDir}) yDir = ({yDir})"
                     , 100);
        Logger.Mylog($"------------  " + MethodBase.GetCurrentMethod().DeclaringType.Name + "." +
                     MethodBase.GetCurrentMethod().Name
                     + @" finished ---------------------"
                     , 100);
        DateTime endTime = DateTime.Now;
        TimeSpan dif     = endTime - startTime;
        LogInfos?.Add($"    {endTime:yyyy_MM_dd-HH_mm_ss-fff} - method internal_getPart - End (excution time: {dif.TotalMilliseconds:F1}  msec)");
        // 0 signals success; every failure path in this method ends with -1.
        return 0;
      }
      catch (Exception e)
      {
        Logger.Mylog($"getLicadPart: {e}"
                     , 100);
        LogInfos?.Add($"         getLicadPart: {e}");        
        DateTime endTime = DateTime.Now;
        TimeSpan dif     = endTime - startTime;
        LogInfos?.Add($"    {endTime:yyyy_MM_dd-HH_mm_ss-fff} - method internal_getPart - End (excution time: {dif.TotalMilliseconds:F1}  msec)");
      }

      return -1;
    }


    /// <summary>
    ///   Method Builds the DRALAVIK HGR
    /// </summary>
    /// <param name="oPars"></param>
    /// <returns></returns>
    public override long ComputePositions(ref Ingr.SP3D.Support.Client.HgrParameters oPars)
    {
      // returnValue stays -1 unless one of the three mode branches sets it, so an unmatched mode
      // or an exception before the switch reports failure.
      long returnValue = -1;
      // Each build starts a fresh list and a new log file name from its own start time, so entries
      // from earlier builds are not written again.
      this.LogInfos = new List<string>();
      DateTime startTime = DateTime.Now;
      OverallStartTime = startTime;
      LogFileName = Path.Combine(Path.GetTempPath()
                                 , $"DRALAVIK_plugin_{startTime:yyyy_MM_dd-HH_mm_ss}.log");

      LogInfos?.Add(($"{startTime:yyyy_MM_dd-HH_mm_ss-fff} - method ComputePositions - Start"));
      // Support and part list are cleared before the build, so a failed or cancelled build leaves
      // NumberParts at 0 and getPart returning -1 instead of showing the previous support.
      Support = null;
      TmpPartList = null;
      Logger.Mylog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + " called !!!!!!!! "
                   , 100);
      
      try
      {
        // PipeInfo must exist before the mode methods run, because they read the hanger mark, the
        // center and the pipe data from it. An exception here skips both the build and
        // SetSupportProperties and leaves returnValue at -1.
        Pipe = new PipeInfo(ref oPars);

        switch (Settings.CurrentPluginMode)
        {
          case PluginSettings.PluginModes.LicadInteractive:
            returnValue = this.ComputePositions_Licad(ref oPars);
            break;
            
          case PluginSettings.PluginModes.L3dImport:
            returnValue = this.ComputePositions_L3d();
            break;

          case PluginSettings.PluginModes.FileExchange:
            returnValue = this.ComputePositions_FileExchange(ref oPars);
            break;
        }

        // Runs after every mode branch, including one that returned -1 and left Support null from
        // the reset above.
        oPars.SetSupportProperties(Support);
      }
      catch (Exception ex)
      {
        Logger.Mylog(ex);
        LogInfos?.Add($"    ComputePositions: {ex}");
      }

      Logger.Mylog("------------  " + MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name + " finished ---------------------"
                   , 100);
      DateTime endTime = DateTime.Now;
      TimeSpan dif     = endTime - startTime;
      LogInfos?.Add($"{endTime:yyyy_MM_dd-HH_mm_ss-fff} - method ComputePositions - End (excution time: {dif.TotalMilliseconds:F1}  msec)");
      LogInfos?.Add("");

      return returnValue;
    }

    // ---------------------------------------------------------------------
    // --------------Licad Communication Helpers And Events-----------------
    private PluginSettings Settings => PluginSettings.Instance;
    /// <summary>
    /// Current part, set only by internal_getPart and cleared by the finalizer.
    /// </summary>
    private IPart oActualPart { get; set; }

    /// <summary>
    /// After a NewSupport callback this holds the same list object as Support.PartList, so changes
    /// made through it, like the swaps in NewSupportL3D, also change the support's own list.
    /// </summary>
    protected List<IPart> TmpPartList
    {
      get => _TmpPartList;
      set => _TmpPartList = value;
    }

    /// <summary>
    /// Set by the NewSupport callbacks. GetPartPosition reads Height from it,
    /// GetSupportRotationMatrrix reads Alignment and IsDynamicSupport reads ConfigurationNumber, so
    /// all of these need a built support.
    /// </summary>
    protected ISupport Support
    {
      get => _Support;
      set => _Support = value;
    }

    // Importer eventhandlers

    /// <summary>
    ///   eventhandler for displaying info about unsupported DralaVik3D version
    /// </summary>
    /// <param name="version"></param>
    /// <param name="filename"></param>
    static void Importer_UnsupportedVersion(String version
                                            , String filename)
    {
      // The importer handlers only write to the plugin log; they neither stop the import nor
      // change Support.
      Logger.Mylog($"Unsupported_version_{version}_of_file_{filename}"
                   , 100);
    }

    /// <summary>
    ///   event handler for a hint
    /// </summary>
    /// <param name="hint"></param>
    static void Importer_Hint(Hint hint)
    {
      // Only these two hints produce a log line; any other hint value is ignored.
      switch (hint)
      {
        case Hint.CommentSignFoundNotAtTheBeginningOfTheLine:
          Logger.Mylog("Comment_sign_found_not_at_the_beginning_of_the_line"
                       , 100);
          break;

        case Hint.NoPartsFoundAbortingL3DFileProcessing:
          Logger.Mylog("No_parts_found_aborting_L3D_file_processing"
                       , 100);
          break;
      }
    }

    /// <summary>
    ///   eventhandler to inform the user on the progress
    /// </summary>
    /// <param name="current"></param>
    /// <param name="numFiles"></param>
    /// <param name="filename"></param>
    static void Importer_Processing(Int32  current
                                    , Int32  numFiles
                                    , String filename)
    {
      // Only the file name part is logged, e.g. a path ending in "dir\a.l3d" appears as "a.l3d".
      Logger.Mylog($@"Processing file {current} of {numFiles} : {Path.GetFileName(filename)}"
                   , 100);
    }

    /// <summary>
    ///   eventhandler for near end of a progress
    /// </summary>
    /// <param name="sum"></param>
    static void Importer_Finished(Int32 sum)
    {
      // Singular wording is used only for exactly one file; 0 and every other count use the plural
      // form.
      if (sum == 1)
        Logger.Mylog("Import of one L3D file finished"
                     , 100);
      else
        Logger.Mylog($"Import of {sum} L3D files finished"
                     , 100);
    }

    /// <summary>
    ///   event handler for an exception
    /// </summary>
    /// <param name="ex"></param>
    static void Importer_Exception(Exception ex)
    {
      // Exceptions raised by the importer are logged and not rethrown here.
      Logger.Mylog(ex
                   , 90);
    }

    /// <summary>
    /// Polls once a second until the file can be opened for read and write with no sharing, which
    /// works only once it exists and no other handle still holds it. Timeout counts attempts, so
    /// 300 waits roughly 300 seconds plus the time of each open. A missing file keeps the wait
    /// going until the count is reached and is then rethrown. Other IO errors continue the wait
    /// only for one specific HResult and are otherwise rethrown at once.
    /// </summary>
    static bool WaitForL3dFile(string path
                               , int    Timeout)
    {
      int Timer = 0;
      while (true)
      {
        try
        {
          using (FileStream stream = File.Open(path
                                               , FileMode.Open
                                               , FileAccess.ReadWrite
                                               , FileShare.None))
          {
            if (stream != null)
            {
              stream.Close();
              return true;
            }
            else
            {
              if (Timer < Timeout)
                Thread.Sleep(1000);
              else
                throw new Exception("Time out");
            }
          }
        }
        catch (FileNotFoundException fnf)
        {
          if (Timer < Timeout)
            Thread.Sleep(1000);
          else
            throw fnf;
        }
        catch (Exception e)
        {
          if (Timer < Timeout && e.HResult == -2147024864)
            Thread.Sleep(1000);
          else
            throw e;
        }

        // Timer counts completed waits and is compared with Timeout before each sleep. The last
        // sleep therefore happens at Timer = Timeout - 1, and the next failure rethrows.
        Timer++;
      }
    }

    /// <summary>
    /// Exchanges data through a folder. It writes &lt;mark&gt;.lif into L3dFilePath, waits for
    /// &lt;mark&gt;.l3d to appear there, imports it through the same L3dImport as the interactive
    /// import, and then deletes both files. It returns -1 when no .l3d file exists after the wait.
    /// A wait timeout instead throws into the catch of ComputePositions.
    /// </summary>
    long ComputePositions_FileExchange(ref Ingr.SP3D.Support.Client.HgrParameters oPars)
    {
      Logger.Mylog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + " called !!!!!!!! "
                   , 100);

      DateTime startTime = DateTime.Now;
      LogInfos?.Add(($"    {startTime:yyyy_MM_dd-HH_mm_ss-fff} - method {MethodBase.GetCurrentMethod().Name} - Start"));

      string Mark    = Pipe.HangerMarkNo;
      string lifSufx = ".lif";
      string l3dSufx = ".l3d";
      // The local Path hides System.IO.Path, so the Combine calls below must stay fully qualified.
      // A mark "H-12" gives "H-12.lif" and "H-12.l3d" in this folder.
      string Path    = Settings.L3dFilePath;
      string lifName = Mark + lifSufx;
      string l3dName = Mark + l3dSufx;
      string lifFile = System.IO.Path.Combine(Path, lifName);
      string L3dFile = System.IO.Path.Combine(Path, l3dName);

      // Old files of the same mark are removed first, so the wait cannot pick up a .l3d left over
      // from an earlier run.
      if (File.Exists(lifFile))
        File.Delete(lifFile);

      if (File.Exists(L3dFile))
        File.Delete(L3dFile);

      // The .lif is written and saved completely before the wait starts.
      this.WriteLifFile(lifFile, oPars);

      WaitForL3dFile(L3dFile, 300);

      long retVal = -1;
      if (File.Exists(L3dFile))
        retVal = this.L3dImport(startTime, L3dFile);

      // Both files are deleted after the import whether it succeeded or returned -1; only an
      // exception from the wait or the import skips these lines.
      if (File.Exists(lifFile))
        File.Delete(lifFile);

      if (File.Exists(L3dFile))
        File.Delete(L3dFile);

      return retVal;
    }

    /// <summary>
    /// Writes the pipe data and up to two connection points into an ini-style file. Every number is
    /// formatted with en-US culture, so the decimal separator is a point on any Windows locale. A
    /// 168.3 mm diameter is written as "168.3", and a 12.5 kN load as "12.5000".
    /// </summary>
    void WriteLifFile(string lifFile, Ingr.SP3D.Support.Client.HgrParameters oPars)
    {
      CultureInfo EnUsCulture = new CultureInfo("en-us");
      IniFile lif = new IniFile(lifFile);

      lif.Write("DWG", "HangerMark", Pipe.HangerMarkNo);

      // Load is in "kN"
      lif.Write("Load", "Normal", Pipe.HotLoad.ToString("F4", EnUsCulture));

      lif.Write("Pipe", "Size", Pipe.Diameter.ToString("F1", EnUsCulture));
      lif.Write("Pipe", "Temp", Pipe.Temperature.ToString("F1", EnUsCulture));
      lif.Write("Pipe", "Insulation", Pipe.Insulation.ToString("F1", EnUsCulture));
      lif.Write("Pipe", "Pipe_X", Pipe.Center.X.ToString("F1", EnUsCulture));
      lif.Write("Pipe", "Pipe_Y", Pipe.Center.Y.ToString("F1", EnUsCulture));
      lif.Write("Pipe", "Pipe_Z", Pipe.Center.Z.ToString("F1", EnUsCulture));

      // Structural - Connection Point
      List<ConPoint> BuildConPoint = new List<ConPoint>();
      // Structure points are added before wall points, so with one beam and one wall the beam is
      // point 0 and the wall is point 1.
      this.AddStructuralConnection(ref oPars, ref Pipe.Center, ref BuildConPoint);

      this.AddWallConnection(ref oPars, ref Pipe.Center, ref BuildConPoint);

      if (BuildConPoint.Count > 0)
      {
        // Point 0 supplies El_Steel_L and Steel_X/Y/Z. Point 1, if present, supplies El_Steel_R
        // and Width. Any further points are not written.
        lif.Write("SteelConnection", "El_Steel_L", BuildConPoint[0].Origin.Z.ToString("F1", EnUsCulture));
        if (BuildConPoint.Count > 1)
        {
          lif.Write("SteelConnection", "El_Steel_R", BuildConPoint[1].Origin.Z.ToString("F1", EnUsCulture));

          ConPoint p1 = BuildConPoint[0];
          ConPoint p2 = BuildConPoint[1];
          // El_Steel_R is written before p2's Z is replaced, so it keeps the second point's own
          // height. Making both Z values equal turns the width into the horizontal distance: p1
          // (0, 0, 3000) and p2 (1200, 0, 3500) give El_Steel_R 3500.0 and Width 1200.0. The
          // changed Z also stays in BuildConPoint[1].
          p2.Origin.Z = p1.Origin.Z;
          double width = (p1.Origin - p2.Origin).Length;
          lif.Write("SteelConnection", "Width", width.ToString("F1", EnUsCulture));
        }

        Position ConO = BuildConPoint[0].Origin;
        lif.Write("SteelConnection", "Steel_X", ConO.X.ToString("F1", EnUsCulture));
        lif.Write("SteelConnection", "Steel_Y", ConO.Y.ToString("F1", EnUsCulture));
        lif.Write("SteelConnection", "Steel_Z", ConO.Z.ToString("F1", EnUsCulture));
      }

      int config = 13;

      lif.Write("Licad specific data", "Config", config.ToString());
      // IniFile writes to a temporary copy; Save brings all entries to the file.
      lif.Save();
    }

    // ---------------------------------------------------------------------

    long ComputePositions_L3d()
    {
      // Lets the user pick one .l3d file, starting in L3dFilePath, and imports it. Cancelling the
      // dialog returns -1 and leaves Support null from the reset in ComputePositions.
      Logger.Mylog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + " called !!!!!!!! "
                   , 100);

      DateTime startTime = DateTime.Now;
      LogInfos?.Add(($"    {startTime:yyyy_MM_dd-HH_mm_ss-fff} - method ComputePositions_L3d - Start"));

      OpenFileDialog openFileDialog1 = new OpenFileDialog { Multiselect     = false
                                                          , Filter          = @"DRALAVIK support 3D information files (*.l3d)|*.l3d"
                                                          , FileName        = ""
                                                          , InitialDirectory = Settings.L3dFilePath };
      if (openFileDialog1.ShowDialog() != DialogResult.OK)
        return -1;

      return this.L3dImport(startTime, openFileDialog1.FileName);
    }

    /// <summary>
    /// Imports one file through the Importer factory. The result arrives only through the
    /// NewSupport event, where NewSupportL3D stores the support. The method returns 0 once Build
    /// finishes, even when no support was raised; TmpPartList then stays null and NumberParts
    /// reports 0. st is the caller's start time, so the logged duration includes the dialog or the
    /// file wait.
    /// </summary>
    long L3dImport(DateTime st, string FileName)
    {
      string[] filenames        = {FileName};
      bool     verbosityShowAll = false;

      Importer importer = new Importer(filenames
                                      , verbosityShowAll);

      // assign eventhanders to the factory, to inform the using parts
      importer.Processing         += Importer_Processing;
      importer.UnsupportedVersion += Importer_UnsupportedVersion;
      importer.Finished           += Importer_Finished;
      ((IFactory)importer).Hint      += Importer_Hint;
      ((IFactory)importer).Exception += Importer_Exception;

      ((IFactory)importer).NewSupport += NewSupportL3D;
      LogInfos?.Add($"    {DateTime.Now:yyyy_MM_dd-HH_mm_ss-fff} - ComputePositions_L3d: call to factory.Build() (Show FileOpen dialog)");
      ((IFactory)importer).Build();
      LogInfos?.Add($"    {DateTime.Now:yyyy_MM_dd-HH_mm_ss-fff} - ComputePositions_L3d: call after factory.Build() (FileOpen dialog closed)");

      // By now NewSupportL3D has already reordered the list, so this logs the final order after
      // the original order it logged itself.
      PrintPartList(TmpPartList);

      Logger.Mylog("------------  " +
                   MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name +
                   " finished ---------------------"
                   , 100);

      DateTime endTime = DateTime.Now;
      TimeSpan dif     = endTime - st;
      LogInfos?.Add($"    {endTime:yyyy_MM_dd-HH_mm_ss-fff} - method ComputePositions_L3d - End (excution time: {dif.TotalMilliseconds:F1}  msec)");

      return 0;
    }


    /// <summary>
    /// Adds one connection point per structure in oPars, in structure index order, with the origin
    /// in millimetres. An X or Y within 1e-5 mm of the pipe center is snapped onto it exactly: X
    /// 1000.000004 becomes 1000.0 when the pipe is at X 1000.0. Z is not snapped.
    /// </summary>
    internal void
      AddStructuralConnection(ref Ingr.SP3D.Support.Client.HgrParameters oPars, ref Position PipeCenter,
                              ref List<ConPoint> BuildConPoint)
    {
      for (int i = 0; i <= (oPars.NumberStructs - 1); i++)
      {
        Position aPosition = new Position(LengthUnitConversions.m2mm(oPars.get_StructPosition(i).X),
                                          LengthUnitConversions.m2mm(oPars.get_StructPosition(i).Y),
                                          LengthUnitConversions.m2mm(oPars.get_StructPosition(i).Z));
        if (Math.Abs(aPosition.X - PipeCenter.X) < 0.00001) aPosition.X = PipeCenter.X;
        if (Math.Abs(aPosition.Y - PipeCenter.Y) < 0.00001) aPosition.Y = PipeCenter.Y;

        // The structure's y direction is stored negated, while x and z are copied as read.
        // StructDetails is "BEAM:" followed by section name, section type, connection and two
        // distances in millimetres, each ended by "|". For a WEB connection the distance from
        // start point 1 to point 3 comes first and the one to point 7 second; for any other
        // connection the order is swapped.
        ConPoint tmpBuildConPoint = new ConPoint
                                    {
                                      Origin = new Position(aPosition),
                                      xDir   = new Vector(oPars.get_StructDirection(i, 0)),
                                      yDir   = new Vector(-oPars.get_StructDirection(i, 1).X,
                                                          -oPars.get_StructDirection(i, 1).Y,
                                                          -oPars.get_StructDirection(i, 1).Z),
                                      zDir = new Vector(oPars.get_StructDirection(i, 2)),
                                      StructDetails = oPars.get_StructConnect(i) == "WEB"
                                                        ? "BEAM:" + oPars.get_StructSectionName(i) + "|" +
                                                          oPars.get_StructSectionType(i) + "|" +
                                                          oPars.get_StructConnect(i) + "|" +
                                                          LengthUnitConversions
                                                            .m2mm(oPars.get_StructStart(i, 1).DistanceToPoint(
                                                                    oPars.get_StructStart(i, 3))).ToString() + "|" +
                                                          LengthUnitConversions
                                                            .m2mm(oPars.get_StructStart(i, 1).DistanceToPoint(
                                                                    oPars.get_StructStart(i, 7))).ToString() + "|"
                                                        : "BEAM:" + oPars.get_StructSectionName(i) + "|" +
                                                          oPars.get_StructSectionType(i) + "|" +
                                                          oPars.get_StructConnect(i) + "|" +
                                                          LengthUnitConversions
                                                            .m2mm(oPars.get_StructStart(i, 1).DistanceToPoint(
                                                                    oPars.get_StructStart(i, 7))).ToString() + "|" +
                                                          LengthUnitConversions
                                                            .m2mm(oPars.get_StructStart(i, 1).DistanceToPoint(
                                                                    oPars.get_StructStart(i, 3))).ToString() + "|"
                                    };
        
        BuildConPoint.Add(tmpBuildConPoint);
        Logger.Mylog("Struct Position (tmpBuildConPoint.Origin): " + Logger.Vector(tmpBuildConPoint.Origin), 20);
        Logger.Mylog("Struct Xdir     (tmpBuildConPoint.xDir)  : " + Logger.Vector(tmpBuildConPoint.xDir), 20);
        Logger.Mylog("Struct Ydir     (tmpBuildConPoint.yDir)  : " + Logger.Vector(tmpBuildConPoint.yDir), 20);
        Logger.Mylog("Struct Zdir     (tmpBuildConPoint.zDir)  : " + Logger.Vector(tmpBuildConPoint.zDir), 20);
        Logger.Mylog("Struct details  (tmpBuildConPoint.StructDetails)" + tmpBuildConPoint.StructDetails
                     , 20);
        
      }
    }

    /// <summary>
    /// Adds one connection point per wall, built from its near position and normal. XDir is the
    /// normal turned 90 degrees within two of its components chosen below; a horizontal normal (1,
    /// 0, 0) gives XDir (0, -1, 0). For vertical walls only the height is taken from the pipe. For
    /// walls whose XDir lies flat, the point moves under or over the pipe center and the normal is
    /// turned toward the pipe.
    /// </summary>
    internal void
      AddWallConnection(ref Ingr.SP3D.Support.Client.HgrParameters oPars, ref Position PipeCenter, ref List<ConPoint> BuildConPoint)
    {
      for (int i = 0; i <= (oPars.NumberWalls - 1); i++)
      {
        Position aPosition = new Position(LengthUnitConversions.m2mm(oPars.get_WallNearPosition(i).X),
                                          LengthUnitConversions.m2mm(oPars.get_WallNearPosition(i).Y),
                                          LengthUnitConversions.m2mm(oPars.get_WallNearPosition(i).Z));

        Vector wallNormal = new Vector(oPars.get_WallNormal(i).X,
                                       oPars.get_WallNormal(i).Y,
                                       oPars.get_WallNormal(i).Z);

        Vector wallNormalOrg = new Vector(wallNormal);

        Vector XDir = new Vector(wallNormalOrg);
        // The first near-zero component, tested in the order Z, X, Y, decides which two components
        // are swapped with a sign change. Z zero swaps X and Y, X zero swaps Z and Y, Y zero swaps
        // Z and X. A normal with no zero component is treated like the Z case.
        if (Math.Abs(XDir.Z) < 0.00001)
        {
          double dummyVal = XDir.X;
          XDir.X = XDir.Y;
          XDir.Y = -dummyVal;
        }
        else
        {
          // A floor normal (0, 0, 1) reaches this branch and gives XDir (0, -1, 0); a ceiling
          // normal (0, 0, -1) gives (0, 1, 0).
          if (Math.Abs(XDir.X) < 0.00001)
          {
            double dummyVal = XDir.Z;
            XDir.Z = XDir.Y;
            XDir.Y = -dummyVal;
          }
          else
          {
            if (Math.Abs(XDir.Y) < 0.00001)
            {
              double dummyVal = XDir.Z;
              XDir.Z = XDir.X;
              XDir.X = -dummyVal;
            }
            else
            {
              double dummyVal = XDir.X;
              XDir.X = XDir.Y;
              XDir.Y = -dummyVal;
            }
          }
        }

        // XDirOrg is copied before the normal may be flipped below; XDir itself is not changed
        // afterwards, so both equal the rotated original normal.
        Vector XDirOrg       = new Vector(XDir);
        // True when the wall normal is horizontal, so the wall is vertical.
        bool   XDirIsNullish = Math.Abs(wallNormalOrg.Z) < 0.00001;
        // True when XDir has no Z part, for example after a floor or ceiling normal (0, 0, ±1) was
        // turned into the XY plane.
        bool   XDirIsGlobalZ = Math.Abs(XDir.Z) < 0.00001;


        // When the wall is vertical (horizontal normal), only the height is taken
        // from the pipe.
        if (XDirIsNullish)
        {
          aPosition.Z = PipeCenter.Z;
        }
        else
        {
          // For a floor or ceiling the point is put directly below or above the pipe center and
          // keeps the wall's own Z. The normal's Z is then made to point toward the pipe. A floor
          // at Z 0 under a pipe at Z 2500 with normal (0, 0, -1) gets (0, 0, 1).
          if (XDirIsGlobalZ)
          {
            // xdir   z-normal
            aPosition.X = PipeCenter.X;
            aPosition.Y = PipeCenter.Y;

            if (aPosition.Z < PipeCenter.Z)
              // Wand  ist unter dem Rohr 
              if (wallNormalOrg.Z < 0) // -Z-komp.negativ // Normale zeigt nach unten
              {
                // Umgekehrt wenn die Wand drueber waere
                wallNormalOrg.Z *= -1;
                wallNormal.Z    *= -1;
              }
              else
              {
              }
            else
              // Wand ist ueber dem Rohr 
              if (wallNormalOrg.Z > 0) // +Z-Komp.positiv
              {
                wallNormalOrg.Z *= -1;
                wallNormal.Z    *= -1;
              }
              else
              {
              }
          }
        }

        // YDir is taken after any flip, so it follows the final normal: normal (0, 0, 1) with XDir
        // (0, -1, 0) gives YDir (1, 0, 0).
        Vector YDir = wallNormal.Cross(XDir);

        // Wall points store the possibly flipped normal as their z direction and carry an empty
        // StructDetails.
        ConPoint tmpBuildConPoint = new ConPoint
                                    {
                                      Origin = new Position(aPosition),
                                      xDir   = new Vector(XDirOrg),
                                      yDir   = new Vector(YDir),
                                      zDir   = new Vector(wallNormalOrg),
                                      StructDetails = ""
                                    };
        BuildConPoint.Add(tmpBuildConPoint);
        Logger.Mylog("Wall Position (tmpBuildConPoint.Origin)        : " + Logger.Vector(tmpBuildConPoint.Origin), 20);
        Logger.Mylog("Wall Xdir     (tmpBuildConPoint.xDir)          : " + Logger.Vector(tmpBuildConPoint.xDir), 20);
        Logger.Mylog("Wall Ydir     (tmpBuildConPoint.yDir)          : " + Logger.Vector(tmpBuildConPoint.yDir), 20);
        Logger.Mylog("Wall Zdir     (tmpBuildConPoint.zDir)          : " + Logger.Vector(tmpBuildConPoint.zDir), 20);
        Logger.Mylog("Wall details  (tmpBuildConPoint.StructDetails) : " + tmpBuildConPoint.StructDetails
                     , 20);
      }
    }

    /// <summary>
    /// Runs the interactive Licad build for exactly one route. If the configured Licad version is
    /// not among the installed versions, or the route count is not one, a message is shown and -1
    /// is returned before anything is built. Otherwise the connection points are built and RunLicad
    /// leads to the NewSupport callback; any exception in that part gives -1.
    /// </summary>
    long ComputePositions_Licad(ref Ingr.SP3D.Support.Client.HgrParameters oPars)
    {
      Logger.Mylog(MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name
                   , 100);

      if (!Versions.Installed.Contains(Settings.LicadVersion))
      {
        Logger.Mylog(MethodBase.GetCurrentMethod().Name +
                     ": Previously selected LICAD version seems not to be installed anymore(Open plugin configuration and Windows settings(Installed Software) to check)!"
                     , 100);
        System.Windows.Forms.MessageBox.Show("Previously selected LICAD version seems not to be installed anymore (Open plugin configuration and Windows settings (Installed Software) to check)!");
        return -1;
      }

      if (oPars.NumberRoutes != 1)
      {
        Logger.Mylog(MethodBase.GetCurrentMethod().Name + ": Licad supports only one Pipe"
                     , 100);
        System.Windows.Forms.MessageBox.Show("Licad supports only one Pipe");
        return -1;
      }

      // The wait cursor is reset on every exit path after this: in the try, in the catch and after
      // it.
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        // Structural - Connection Point
        List<ConPoint> BuildConPoint = new List<ConPoint>();
        this.AddStructuralConnection(ref oPars, ref Pipe.Center, ref BuildConPoint);

        this.AddWallConnection(ref oPars, ref Pipe.Center, ref BuildConPoint);

        // InputParametersBuild to Support

        this.RunLicad(Pipe, ref BuildConPoint);

        Cursor.Current = Cursors.Default;

        Logger.Mylog("------------  " +
                     MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name +
                     " finished ---------------------"
                     , 100);
        return 0;
      }
      catch (Exception e)
      {
        Cursor.Current = Cursors.Default;
        Logger.Mylog(e
                     , 90);
        Logger.Mylog(MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name + ": " +
                     e
                     , 100);
      }

      Cursor.Current = Cursors.Default;
      Logger.Mylog("------------  " +
                   MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name +
                   " finished with error ---------------------"
                   , 100);
      return -1;
    }

    /// <summary>
    /// Turns the PipeInfo and up to two connection points into Licad input and builds the support.
    /// Only the first two entries of BuildConPoints are used, and a missing one is passed as null.
    /// Build reports its result through NewSupportLICAD, which fills TmpPartList before
    /// PrintPartList runs. Hints, log text and exceptions from the factory go to the handlers
    /// below.
    /// </summary>
    void RunLicad(PipeInfo                       pipe
                  , ref List<ConPoint> BuildConPoints)
    {
      try
      {
        Logger.Mylog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + " called !!!!!!!! "
                     , 100);
      }
      catch (Exception)
      {
      }

      string Direction = "";
      int    upTime    = 0;
      int    StressX   = 0;
      int    config    = 0;
      IConnectionPoint cP1 = null;
      IConnectionPoint cP2 = null;
      if (BuildConPoints.Count > 0)
        cP1 = new ConnectionPoint(BuildConPoints[0].Origin.ToLiPoint(),
                                  new CoorSys(BuildConPoints[0].xDir.ToLiVector(),
                                              BuildConPoints[0].yDir.ToLiVector(),
                                              BuildConPoints[0].zDir.ToLiVector()));
      if (BuildConPoints.Count > 1)
        cP2 = new ConnectionPoint(BuildConPoints[1].Origin.ToLiPoint(),
                                  new CoorSys(BuildConPoints[1].xDir.ToLiVector(),
                                              BuildConPoints[1].yDir.ToLiVector(),
                                              BuildConPoints[1].zDir.ToLiVector()));

      // Position and axes are converted to the Licad point and vector types; the axes are the ones
      // already adjusted for a -Z pipe in PipeInfo.
      IPoint  pos    = pipe.Center.ToLiPoint();
      IVector xDir   = pipe.xDir.ToLiVector();
      IVector yDir   = pipe.yDir.ToLiVector();
      IVector zDir   = pipe.zDir.ToLiVector();
      bool    effWEig = true;
      int     iTemp  = (int)Math.Round(pipe.Insulation, MidpointRounding.AwayFromZero);
      int     iLoad  = (int)Math.Round(pipe.Temperature, MidpointRounding.AwayFromZero);

      string AngleOption = ""; //AngleOption is optional, set only for life for RA, B, E and H pipe supports. Supported options are:
      // "AngleOption"	Apex angle
      // "B"	36°
      // "C"	45°
      // "D"	60°
      CoorSys pipeCoorSys = new CoorSys(xDir,
                                        yDir,
                                        zDir);
      Pipe pipeInfo = new Pipe(pipe.Diameter, // pipeinfo
                               pos,
                               pipeCoorSys,
                               pipe.HotLoad,
                               iTemp,
                               iLoad,
                               effWEig);

      ProjectInfo pi                    = null; // options
      // The catalog name for Licad is derived from the configured version by
      // Versions.CatalogName4Licad, and the hanger mark names the support.
      var         liBuildPrint        = new Licad(new InputParameters(Versions.CatalogName4Licad(Settings.LicadVersion), pipe.HangerMarkNo, Direction, config, pipeInfo, cP1, cP2
                                                                      , upTime, StressX, AngleOption, pi), Settings.LicadVersion, false);
      ((IFactory)liBuildPrint).Hint += EventHandlerHint;
      ((IFactory)liBuildPrint).Log += LogAndPrint;

      ((IFactory)liBuildPrint).Exception += LogAndPrint;
      ((IFactory)liBuildPrint).NewSupport += NewSupportLICAD;
      ((IFactory)liBuildPrint).Build();

      this.PrintPartList(TmpPartList);

      Logger.Mylog("------------  " +
                   MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name +
                   " finished ---------------------"
                   , 100);
    }

    /// <summary>
    /// Only LicadNotAvailable is handled; other hints are ignored. DefaultDesktopOnly makes the box
    /// appear on the active desktop even without an owner window.
    /// </summary>
    private void EventHandlerHint(Hint hint)
    {
      switch (hint)
      {
        case Hint.LicadNotAvailable: // "It seems that a supported LICAD version isn't installed! - ABORTING !!!";
          System.Windows.Forms.MessageBox.Show("It seems that a supported LICAD version isn't installed! - ABORTING !!!"
                                              , "DRALAVIK S3D plugin"
                                              , System.Windows.Forms.MessageBoxButtons.OK
                                              , System.Windows.Forms.MessageBoxIcon.Hand
                                              , System.Windows.Forms.MessageBoxDefaultButton.Button1
                                              , System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
          break;
      }
    }

    /// <summary>
    /// Two LogAndPrint overloads let one name serve the factory's Log event, which passes text, and
    /// its Exception event, which passes an exception. C# picks the overload that matches each
    /// event's delegate.
    /// </summary>
    void LogAndPrint(String message)
    {
      Logger.Mylog(message
                   , 100);
    }

    public static void LogAndPrint(Exception ex)
    {
      Logger.Mylog(ex
                   , 90);
    }

    /// <summary>
    /// Callback from the Licad factory. It stores the built support and its part list, which
    /// NumberParts, getPart and SpecialBehaviour then use.
    /// </summary>
    private void NewSupportLICAD(ISupport support)
    {
      DateTime startTime = DateTime.Now;
      LogInfos?.Add(($"    {startTime:yyyy_MM_dd-HH_mm_ss-fff} - method NewSupport - Start"));
      Support     = support;
      TmpPartList = Support.PartList;

      DateTime endTime = DateTime.Now;
      TimeSpan dif     = endTime - startTime;
      LogInfos?.Add($"    {endTime:yyyy_MM_dd-HH_mm_ss-fff} - method NewSupport - End (excution time: {dif.TotalMilliseconds:F1}  msec)");
    }

    /// <summary>
    /// Works like NewSupportLICAD but reorders the imported list. Wherever a part whose PartNo
    /// starts with "33" directly follows one starting with "30", the two are swapped. The "30" part
    /// gets Ori 1, the "33" part takes its position, and the "30" part is moved E_Dim above it.
    /// </summary>
    private void NewSupportL3D(ISupport support)
    {
      DateTime startTime = DateTime.Now;
      LogInfos?.Add(($"    {startTime:yyyy_MM_dd-HH_mm_ss-fff} - method NewSupportL3D - Start"));

      Support     = support;
      TmpPartList = Support.PartList;
      Logger.Mylog("------------ Original part list -------------------"
                   , 100);
      this.PrintPartList(TmpPartList);

      for (int i = 0; i < TmpPartList.Count; i++)
        // reset the wrong orientation of 33ELNO
      {
        if (TmpPartList[i].PartNo.StartsWith("33") && i > 0 && TmpPartList[i - 1].PartNo.StartsWith("30"))
        {
          // The casts expect the importer's concrete Part type; any other IPart implementation
          // throws InvalidCastException here.
          Part prevPart = (Part)TmpPartList[i - 1];
          Part currPart = (Part)TmpPartList[i];

          prevPart.Ori = 1;
          currPart.Position = prevPart.Position;
          // A "30" part at (0, 0, 100) and a "33" part with E_Dim 50 end with the "33" part at (0,
          // 0, 100) and the "30" part at (0, 0, 150).
          prevPart.Position = new Point(currPart.Position.X, currPart.Position.Y, currPart.Position.Z + currPart.E_Dim);
          // The swap in TmpPartList also reorders Support.PartList, because both refer to one
          // list. The loop goes on at i + 1, where the moved "30" part is now the previous part,
          // so a further "33" part right after it is swapped in turn.
          TmpPartList[i - 1] = currPart;
          TmpPartList[i] = prevPart;
          Logger.Mylog("------------ Modified part list (Type 30 and 33 exchanged) -------------------"
                       , 100);
          this.PrintPartList(TmpPartList);

        }
      }

      DateTime endTime = DateTime.Now;
      TimeSpan dif     = endTime - startTime;
      LogInfos?.Add($"    {endTime:yyyy_MM_dd-HH_mm_ss-fff} - method NewSupportL3D - End (excution time: {dif.TotalMilliseconds:F1}  msec)");
    }

    /// <summary>
    /// Computes the part position in metres from the pipe center. First the support height, turned
    /// by the support matrix, gives the support's connection point. Then the part's own offset is
    /// added, with its Z measured downward. With an identity matrix, Height 800 moves 0.8 m up; a
    /// part at (0, 0, 200) whose symbol origin is DB with E_Dim 150 adds (0, 0, -0.35), ending 0.45
    /// m above the pipe center.
    /// </summary>
    Position GetPartPosition(IPart part, Matrix4X4 oSupportOrientationMatrix, Position PipeCenterPos)
    {
      // S3D Zero postion is global 0.0.0 but a support olways origins on the rods

      // so, first calc the translation to the Connection point of the HR
      Vector TransHR = new Vector(0
                                  , 0
                                  , LengthUnitConversions.mm2m(Support.Height));

      TransHR = oSupportOrientationMatrix.Transform(TransHR);
      Position hgrConPort = new Position(PipeCenterPos);
      hgrConPort = hgrConPort.Offset(TransHR); // now we have Pipe back support (HR) Connection Point

      Information.CatalogPartData catalogPartData = Information.CatalogPartDataFor(part.PartNo);

      // The symbol class is found by reflection: the ClassName from the catalog data of this
      // PartNo is looked up in Type11's namespace and assembly. If no such class exists,
      // Type.GetType returns null, CreateInstance throws, and SpecialBehaviour returns -1.
      DralavikHangerComponentSymbolDefinition
        symboldef = (DralavikHangerComponentSymbolDefinition)Activator.CreateInstance(Type.GetType($"{typeof(Type11).Namespace}.{catalogPartData.DravarixTypesInfo?.ClassName}, {typeof(Type11).Assembly}"));
      
      double del = .0;
      // Only symbols whose origin position is DB for this PartNo and Ori are shifted by E_Dim; for
      // all others del stays 0.
      if (symboldef.OriginPosition(part.PartNo, part.Ori)
          == DralavikHangerComponentSymbolDefinition.OriginPositions.DB)
      {
        // ermittlung des Delta des Symbol zur Referenzposition
        del = LengthUnitConversions.mm2m(part.E_Dim);
      }

      // now we want back to the start pos. of this part in the HR from buttom position
      Vector TransElNo = new Vector(LengthUnitConversions.mm2m(part.Position.X),
                                    LengthUnitConversions.mm2m(part.Position.Y),
                                   -(LengthUnitConversions.mm2m(part.Position.Z) + del));

      TransElNo = oSupportOrientationMatrix.Transform(TransElNo);
      Position FinalPartPos = new Position(hgrConPort);
      FinalPartPos = FinalPartPos.Offset(TransElNo);
      // thats it
      return FinalPartPos;
    }

    /// <summary>
    /// Builds the support orientation from route 0. y is the route's direction 1, and z is
    /// direction 0 for ClockwiseUp or direction 2 otherwise. With any other route count, fixed
    /// global axes are used. The axes are made orthonormal at the end, so y is corrected to be
    /// perpendicular to z.
    /// </summary>
    Matrix4X4 GetSupportRotationMatrrix(ref Ingr.SP3D.Support.Client.HgrParameters oPars)
    {
      Vector Sup_yDir = new Vector();
      Vector Sup_zDir = new Vector();

      this.DebugLog("Sup_yDir", Sup_yDir);
      this.DebugLog("Sup_zDir", Sup_zDir);

      if (oPars.NumberRoutes == 1)
      {
        if (Support.Alignment == SupportAlignments.ClockwiseUp) // upwards
        {
          Sup_yDir.X = oPars.get_RouteDir(0, 1).X;
          Sup_yDir.Y = oPars.get_RouteDir(0, 1).Y;
          Sup_yDir.Z = oPars.get_RouteDir(0, 1).Z;

          Sup_zDir.X = oPars.get_RouteDir(0, 0).X;
          Sup_zDir.Y = oPars.get_RouteDir(0, 0).Y;
          Sup_zDir.Z = oPars.get_RouteDir(0, 0).Z;

          // For configurations outside 300 to 399, z is corrected. An almost horizontal z (|z ·
          // up| < 0.1) is turned 90 degrees about y, and a downward z (z · up < -0.9) is turned
          // 180 degrees. Both checks run in order, so a z turned by the first can still be flipped
          // by the second. For example, (0, 0, -1) becomes (0, 0, 1) through the second check.
          if (IsDynamicSupport == false)
            // - EL Steel rod mot modified -  making support move to the desired position
            // Gelenk 308 (double rod elastic support) don't need this modification
            // All other supports are affected by the S3D bug.
            // While the support is rotating, all parts are visible at the movenment, eventhough they are different
            {
              Vector verti = new Vector(0, 0, 1);
              if (Math.Abs(verti.Dot(Sup_zDir)) < 0.1) //End support in horizontal position
              {
                Matrix4X4 m = new Matrix4X4();
                m.Rotate(Math.PI / 2, Sup_yDir);
                Sup_zDir = Sup_zDir * m;
              }

              if (verti.Dot(Sup_zDir) < -0.9)
              {
                Matrix4X4 m = new Matrix4X4();
                m.Rotate(Math.PI, Sup_yDir);
                Sup_zDir = Sup_zDir * m;
              }
            }
        }
        else
        {
          Sup_yDir.X = oPars.get_RouteDir(0, 1).X;
          Sup_yDir.Y = oPars.get_RouteDir(0, 1).Y;
          Sup_yDir.Z = oPars.get_RouteDir(0, 1).Z;

          Sup_zDir.X = oPars.get_RouteDir(0, 2).X;
          Sup_zDir.Y = oPars.get_RouteDir(0, 2).Y;
          Sup_zDir.Z = oPars.get_RouteDir(0, 2).Z;

          // Same correction as in the ClockwiseUp branch; only the source of z differs.
          if (IsDynamicSupport == false)
            // - EL Steel rod mot modified -  making support move to the desired position
            // Gelenk 308 (double rod elastic support) don't need this modification
            // All other supports are affected by the S3D bug.
            // While the support is rotating, all parts are visible at the movenment, eventhough they are different
            {
              Vector verti = new Vector(0, 0, 1);
              if (Math.Abs(verti.Dot(Sup_zDir)) < 0.1) //End support in horizontal position
              {
                Matrix4X4 m = new Matrix4X4();
                m.Rotate(Math.PI / 2, Sup_yDir);
                Sup_zDir = Sup_zDir * m;
              }

              if (verti.Dot(Sup_zDir) < -0.9)
              {
                Matrix4X4 m = new Matrix4X4();
                m.Rotate(Math.PI, Sup_yDir);
                Sup_zDir = Sup_zDir * m;
              }
            }
        }
      }
      else //HR is notFor Pipe
      {
        // These fixed axes give x = y × z = (0, -1, 0) below, and the rebuilt y stays (1, 0, 0).
        Sup_yDir.X = 1;
        Sup_yDir.Y = 0;
        Sup_yDir.Z = 0;

        Sup_zDir.X = 0;
        Sup_zDir.Y = 0;
        Sup_zDir.Z = 1;
      }
      
      // Setting Length to 1 rescales each vector to unit length before the cross products, so x
      // and the rebuilt y come out as unit vectors too.
      Sup_yDir.Length = 1;
      Sup_zDir.Length = 1;

      Vector Sup_xDir = Sup_yDir.Cross(Sup_zDir);
      Sup_xDir.Length = 1;

      // y is rebuilt as z × x so the three axes are perpendicular even when the route's direction
      // 1 was not exactly perpendicular to z; z keeps its direction.
      Sup_yDir = Sup_zDir.Cross(Sup_xDir);
      Sup_yDir.Length = 1;

      return Matrix4x4.RotationMatrixFrom3Vectors(Sup_xDir, Sup_yDir, Sup_zDir);
    }

    /// <summary>
    /// Starts from the identity rotation and adds fixed turns per part. Ori 1 adds 180 degrees
    /// about x, a PartNo starting with "79" adds 90 degrees about z, and Rot90 1 adds another 90
    /// degrees about z, so a "79" part with Rot90 1 ends 180 degrees about z. A PartNo shorter than
    /// two characters makes Substring throw, which SpecialBehaviour turns into -1.
    /// </summary>
    Matrix4X4 GetLocalPartRotMat(IPart part)
    {
      // generate LocalPart matrix
      Vector  xVec       = new Vector(1,0,0);
      Vector  yVec       = new Vector(0,1,0);
      Vector  zVec       = new Vector(0,0,1);
      Matrix4X4 matrix4X4  = Matrix4x4.RotationMatrixFrom3Vectors(xVec, yVec, zVec);

      
      if (part.Ori == 1) //intrupt RodEnd by 180°
        matrix4X4.Rotate(Math.PI,xVec);

      if (part.PartNo.Substring(0, 2) == "79") //Ring is about 90° rotated
        matrix4X4.Rotate(Math.PI / 2, zVec);

      if (part.Rot90 == 1)
        matrix4X4.Rotate(Math.PI / 2, zVec);

      return matrix4X4;
    }

    void DebugLog(string     Name,
                  Vector Vec,
                  bool   UseZeroDecimals = false,
                  double epsilon = 0.001,
                  string Format = "F3")
    {
      // Debug
      if (UseZeroDecimals && Math.Abs(Vec.X) < epsilon)
      {
        Vec.X.ToString("F0");
      }
      else
      {
        Vec.X.ToString(Format);
      }
      
      if (UseZeroDecimals && Math.Abs(Vec.Y) < epsilon)
      {
        Vec.Y.ToString("F0");
      }
      else
      {
        Vec.Y.ToString(Format);
      }
      
      if (UseZeroDecimals && Math.Abs(Vec.Z) < epsilon)
      {
        Vec.Z.ToString("F0");
      }
      else
      {
        Vec.Z.ToString(Format);
      }
    }

    /// <summary>
    /// True for configuration numbers 300 through 399 inclusive; it reads Support, so it needs a
    /// built support.
    /// </summary>
    private bool IsDynamicSupport => (Support.ConfigurationNumber >= 300 && Support.ConfigurationNumber <= 399);

    /// <summary>
    /// Places the current part. The support orientation matrix, the part position from
    /// GetPartPosition and the part's local rotation are combined into one transformation matrix on
    /// oPars, whose origin is the part position. The part's properties are then copied to the part
    /// occurrence. It works on oActualPart from the preceding getPart call; without a current part
    /// or a built support the calls throw and -1 is returned.
    /// </summary>
    public override long SpecialBehaviour(ref Ingr.SP3D.Support.Client.HgrParameters oPars)
    {
      Application.DoEvents();

      // Part (307ELNO) has a fix value for the lenght parameters A and L,
      // more intrest in the travel (psBuildDim7), which is measure from its inscribing lifting lug
      // (from inner lifting lug edge to the radial pipe center)
      // For the calculation od the ElNo position, we don't need it, but for the grating, etc.


      Logger.Mylog(MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name + " called !!!!!!!! "
                   , 100);
      try
      {
        Matrix4X4 matrix4X4  = GetSupportRotationMatrrix(ref oPars);
        // SupportPosition is used in metres here, unlike PipeInfo.Center, which holds the same
        // point in millimetres; GetPartPosition works entirely in metres.
        Position  SupportPos = new Position(oPars.SupportPosition);
        Position  partPos    = GetPartPosition(oActualPart, matrix4X4, SupportPos);
        Matrix4X4 mPartRot = GetLocalPartRotMat(oActualPart);

        // bring all in one matrix
        mPartRot.MultiplyMatrix(matrix4X4);
        // The origin is set after the multiplication, so the translation comes only from partPos
        // and not from either rotation.
        mPartRot.Origin = new Position(partPos);
        oPars.PartTransformationMatrix = mPartRot;

        oPars.PartOccurence.SetProperties(oActualPart);
      }
      catch (Exception e)
      {
        Logger.Mylog(e
                     , 90);
        Logger.Mylog("------------  " +
                     MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name +
                     " finished with error ---------------------"
                     , 100);
        return -1;
      }

      Logger.Mylog("------------  " +
                   MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name +
                   " finished ---------------------"
                   , 100);
      return 0;
    }

    // ---------------------------------------------------------------------

    private readonly List<string> ColumHeaders = new List<string>(23)
    {
    "Counter",          // Index
    "PartNo",           // Item2
    "OrderPartNo",      // Item3
    "Description",      // Item4
    "Dimension",        // Item5
    "DB_Width",         // Item6
    "Length",           // Item7
    "preset",           // Item8
    "PipeDiameter",     // Item9
    "Width",            // Item10
    "BotCon",           // Item11
    "TopCon",           // Item12
    "Ori_Bottom",       // Item13
    "Rot90",            // Item14
    "Ori",              // Item15
    "No",               // Item16
    "Material",         // Item17
    "Weight",           // Item18
    "CoorSys",          // Item19
    "Position",         // Item20
    "E_Dim",            // Item21
    "ActTrvl",          // Item22
    "WithLug"           // Item23
    };
    /// <summary>
    /// The format has 23 placeholders, {0} to {22}, matching the 23 ColumHeaders entries and the 23
    /// values per row in PrintPartList. All three must change together, because string.Format
    /// throws when an argument is missing. Negative widths left-align a column and positive widths
    /// right-align it.
    /// </summary>
    private readonly string tabFormat =
      "{0,7} {1,-12} {2,-25} {3,-40} {4,-30} {5,9} {6,-7} {7,-6} {8,-12} {9,-6} {10,6} {11,6} {12,10} {13,5} {14,3} {15,-4} {16,-15} {17,7} {18,-65} {19,-50} {20,10} {21,6} {22,6}";

    /// <summary>
    /// Writes the list as a fixed-width table to the plugin log: a header from ColumHeaders, then
    /// one row per part numbered from 1. A null or empty list only logs a note. A formatting
    /// failure is logged and ends the table early.
    /// </summary>
    public void PrintPartList(List<IPart> PartList)
    {

      try
      {
        Logger.Mylog(MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name +
                     " called !!!!!!!! "
                     , 100);
      }
      catch (Exception e)
      {
        Logger.Mylog(e);
      }
      
      if (PartList == null)
      {
        Logger.Mylog("PartList is null !!");
        return;
      }
      if (PartList.Count() == 0)
      {
        Logger.Mylog("PartList is empty !!");
        return;
      }

      try
      {
        Logger.Mylog("PartList.Count = " + PartList.Count()
                     , 40);
        // The string[] from ToArray is taken as the params object[] for string.Format, so each
        // header fills one column.
        Logger.Mylog(string.Format(tabFormat, ColumHeaders.ToArray())
                     , 100);

        int Index = 1;
        foreach (IPart part in PartList)
        {
          Logger.Mylog(string.Format(tabFormat,
                                     Index++, // Index
                                     part.PartNo, //Item2
                                     part.OrderPartNo, //Item3
                                     part.Description, //Item4
                                     part.Dimension, //Item5
                                     part.DB_Width, //Item6
                                     part.Length, //Item7
                                     part.Preset, //Item8
                                     part.PipeDiameter, //Item9
                                     part.Width, //Item10
                                     part.BotCon, //Item11
                                     part.TopCon, //Item12
                                     part.Ori_Bottom, //Item13
                                     part.Rot90, //Item14
                                     part.Ori, //Item15
                                     part.No, //Item16
                                     part.Material, //Item17
                                     part.Weight, //Item18
                                     part.CoorSys, //Item19
                                     part.Position, //Item20
                                     part.E_Dim, //Item21
                                     part.ActTrvl, //Item22
                                     part.WithLug //Item23
                                    )
                       , 100);
        }
      }
      catch (Exception tue)
      {
        Logger.Mylog(tue);
      }
    }

    /// <summary>
    ///   Destruktor
    /// </summary>
    ~HangerProg()
    {
      // Runs on the finalizer thread when the instance is collected. It logs, then drops the
      // references to the current part, the support and the part list.
      Logger.Mylog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." +
                   System.Reflection.MethodBase.GetCurrentMethod().Name + " called", 100);

      try
      {
        oActualPart = null;
        Support     = null;
        TmpPartList = null;
      }
      catch (Exception e)
      {
        Logger.Mylog(e, 90);
      }
    }
  }
}
