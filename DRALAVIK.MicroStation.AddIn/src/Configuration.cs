using System;
using System.Threading;
using DRALAVIK.Support.OLE.Project;

namespace DRALAVIK.MicroStation.AddIn
{
 /// <summary>
 /// This is the main Configuration class, which bundles all projects DrawingSettings
 /// </summary>
 public sealed class Configuration
 {
  #region Propertys

  public static Configuration Instance => _instance.Value;

  public DrawingSettings CurrentDrawingSettings => drawingSettings;

  #endregion

  #region Construction

  /// <summary>
  /// Sole private constructor
  /// </summary>
  private Configuration()
  {
  }

  #endregion Construction

  #region private variables

  /// <summary>
  /// Never assigned, so CurrentDrawingSettings always returns null.
  /// </summary>
  private readonly DrawingSettings drawingSettings;

  /// <summary>
  /// ExecutionAndPublication makes sure only one instance is ever built, even when several threads
  /// ask at once.
  /// </summary>
  private static readonly Lazy<Configuration> _instance =
   new Lazy<Configuration>(
        () => new Configuration(),
        LazyThreadSafetyMode.ExecutionAndPublication);

  #endregion
 }

 /// <summary>
 /// DrawingSettings on project level
 /// </summary>
 public sealed class DrawingSettings
 {
  #region Construction

  public DrawingSettings()
  {
  }

  #endregion Construction

  public ProjectConfiguration ProjectConfiguration
  {
   // The getter always returns null and the setter drops its value.
   get { return null; }
   set { }
  }
 }
}
