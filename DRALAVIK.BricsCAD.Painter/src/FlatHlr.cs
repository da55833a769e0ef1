using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Media3D;
using BCAD = Bricscad;
using DB = Teigha;
using GE = Teigha.Geometry;
using RT = Teigha.Runtime;
using UT = DRALAVIK.BricsCAD.Painter.Utilities;
using maxh = Bricscad.Hlr;
using Mat = Teigha.Geometry.Matrix3d;

namespace DRALAVIK.BricsCAD.Painter
{
  /// <summary>
  /// the control flags handed to the hlr engine
  /// </summary>
  internal static class MyHlrControl
  {
    /// <summary>
    /// The value is cast straight to the flags enum, so every Flat2D projection runs with this one
    /// control set; changing it here changes all of them.
    /// </summary>
    internal static maxh.HlrControl CtrlToUse => (maxh.HlrControl)16909;
  }

  /// <summary>
  /// A class that can take a Entity and provide a 
  /// projection of its shape to a 2d Plane
  /// </summary>
  /// <remarks>
  /// should be possible to take 3D Entities (that are not Solids3D) too, but error checks not implemented
  /// </remarks>
  public class Flat2D
    : IDisposable
  {
    bool isDisposed = false;

    /// <summary>
    /// the direction from which the projection is made
    /// </summary>
    public enum Projection { Front = 0, Back = 1, Left = 2, Right = 3, Up = 4, Down = 5 }

    RT.ErrorStatus ErrorStatus_OK => RT.ErrorStatus.OK;

    /// <summary>
    /// the direction from which the projection is made
    /// </summary>
    public Projection ViewDirection { get; private set; }

    /// <summary>
    /// Each direction is a unit world axis. MakeFlat negates it to get the direction the camera
    /// looks from, so Front gives +Y there.
    /// </summary>
    GE.Vector3d ViewDirectionVector => ViewDirection switch
    {
      Projection.Front => GE.Vector3d.YAxis.Negate(),
      Projection.Back => GE.Vector3d.YAxis,
      Projection.Left => GE.Vector3d.XAxis,
      Projection.Right => GE.Vector3d.XAxis.Negate(),
      Projection.Down => GE.Vector3d.ZAxis,
      Projection.Up => GE.Vector3d.ZAxis.Negate(),
      _ => throw new ArgumentException("invalid property ViewDirectionVector")
    };

    /// <summary>
    /// Up is Z for the four side views and ±Y for Up and Down, so it is never parallel to the view
    /// vector and the cross product in MakeFlat never collapses to zero.
    /// </summary>
    GE.Vector3d UpDirectionVector => ViewDirection switch
    {
      Projection.Front => GE.Vector3d.ZAxis,
      Projection.Back => GE.Vector3d.ZAxis,
      Projection.Left => GE.Vector3d.ZAxis,
      Projection.Right => GE.Vector3d.ZAxis,
      Projection.Down => GE.Vector3d.YAxis,
      Projection.Up => GE.Vector3d.YAxis.Negate(),
      _ => throw new ArgumentException("invalid property UpDirectionVector")
    };

    #region constructor, destructor, initialisation

    /// <summary>
    /// Construct the object and perofrm one time initialization of 
    /// HLR routines
    /// </summary>
    public Flat2D()
    {
      // every creation of the object automatically performs 
      // one timed initialization of hlr routines
      Initialize();

      // set 'something' as default
      ViewDirection = Projection.Front;
    }

    /// <summary>
    /// Flag to indicate if initialization has been performed
    /// </summary>
    static bool isInitialized = false;

    /// <summary>
    /// one timed iunitialization of hlr routines
    /// </summary>
    static void Initialize()
    {
      // Runs once per process. If loading fails the constructor throws and the flag stays false,
      // so the next construction tries again.
      if (!isInitialized)
      {
        // hlr.dbx deals with BCAD.Visibility but is not loaded automatically
        bool success = LoadHlrDbx();
        if (!success) throw new Exception("faild to load hlr.dbx file");

        isInitialized = true;
      }
    }
    #endregion

    #region Debug Utilities
    /// <summary>
    /// shows list of loaded apps that VS too debugging is interested in
    /// </summary>
    [Conditional("DEBUG")]
    static void DbgShowListOfLoadedApps()
    {
      foreach (System.Collections.DictionaryEntry o in RT.SystemObjects.ServiceDictionary)
      {
        try
        {
        }
        catch (Exception)
        { }
      }
    }

    /// <summary>
    /// shows list of loaded apps that VS too debugging is interested in
    /// </summary>
    [Conditional("DEBUG")]
    static void DbgShowPaths()
    {
      string locMP = Process.GetCurrentProcess().MainModule.FileName;
      string locAA = Assembly.GetExecutingAssembly().Location;
      string locEnv = AppDomain.CurrentDomain.BaseDirectory;
      string dir = Directory.GetCurrentDirectory();
      string envCur = Environment.CurrentDirectory;
    }

    #endregion

    #region load Hlr.dbx Helpers
    /// <summary>
    /// load the assembly that brings hlr and VisibilityMode
    /// </summary>
    /// <returns></returns>
    static bool LoadHlrDbx()
    {
      // the link up is automatically, probably on 1. use
      return true;
    }
    #endregion IDisposable here

    #region I/IDisposable implementation
    public void Dispose()
    {
      if (!isDisposed)
      {
        isDisposed = true;
      }
    }
    #endregion

    #region Make2D
    /// <summary>
    /// Makes the 2d cz Drawing
    /// </summary>
    /// <param name="SolidToMakeFlat">The Solid3d to be converted to 2d plane</param>
    /// <param name="Entities2D">New list of Entity to which the 2d dwg is written</param>
    /// <remarks>
    /// i don't know why SolidToMakeFlat is not const? 
    /// it does not change, and doesn't need to be restored either
    /// </remarks>
    /// <exception cref="ArgumentException" />
    public void MakeFlat(
            DB.DatabaseServices.Entity SolidToMakeFlat,
            Flat2D.Projection viewDirection,
      in List<DB.DatabaseServices.Entity> Entities2D)
    {
      // The instance can no longer be used once Dispose has run.
      if (isDisposed) throw new InvalidOperationException("called method on disposed object");

      // Must be set before the two vector properties are read, because both switch on it.
      ViewDirection = viewDirection;

      // Direction from which the camera will look at the object
      GE.Vector3d vec_toVw = ViewDirectionVector.Negate();

      // Example for Front: vec_toVw = (0,1,0), up = (0,0,1), so the cross product below is
      // (1,0,0). The matrix then maps model X to X, model Z to Y and model Y to Z.
      GE.Vector3d vec_upWx = UpDirectionVector;

      // First and seconds vectors define viewport plane
      // Use Vector3d to calculate the cross product
      GE.Vector3d vec_wDY = vec_toVw.CrossProduct(vec_upWx);

      // Create transformation matrix for current viewpoint
      Mat TransformMatrix = GE.Matrix3d.AlignCoordinateSystem(
        GE.Point3d.Origin, vec_wDY, vec_upWx, vec_toVw,
        GE.Point3d.Origin,
        // return new 2d geometry aligned to BCAD x,y,[z] Coord system
        GE.Vector3d.XAxis, GE.Vector3d.YAxis, GE.Vector3d.ZAxis
      );

      // this is where the SolidToMakeFlat instance is changed without being restored
      // manipulate a copy instead
      using DB.DatabaseServices.Entity solidToMakeFlt = SolidToMakeFlat.GetTransformedCopy(TransformMatrix);

      using maxh.HlrCollector hlrCollector = new maxh.HlrCollector
      {
        DeleteState = false
      };

      using maxh.HlrEngine hlrEngine = new maxh.HlrEngine(GE.Point3d.Origin, GE.Vector3d.ZAxis.Negate(), MyHlrControl.CtrlToUse);
      // The engine looks along -Z from the origin, which after the alignment is the chosen view.
      // Only the transformed copy is collected, never the caller's entity.
      hlrCollector.AddEntity(solidToMakeFlt);

      RT.ErrorStatus res = hlrEngine.Run(hlrCollector);

      // On failure nothing has been added to Entities2D yet.
      if (res != ErrorStatus_OK) throw new Exception($"HLR returned {res}");

      int len = hlrCollector.OutputDataLength;

      // With zero output records the caller's list is left unchanged.
      for (int idx = 0; idx < len; idx++)
      {
        using maxh.HlrData hlrData = hlrCollector.OutputData(idx);

        // work with the clone
        DB.DatabaseServices.Entity entityResult = hlrData.ResultEntity;

        maxh.Visibility hideStatus = hlrData.EntityVisibility;
        switch (hideStatus)
        {
        case maxh.Visibility.Visible:
          // Needs Settings2D initialised, otherwise it throws NotSupportedException.
          UT.SetObjLayerColorLineType(entityResult, Interface2D.Layers.PartLines);
          break;

        // Grouped and hidden results are only coloured here. The check below adds visible results
        // alone to Entities2D, so these colours stay on the collector's entities.
        case maxh.Visibility.GroupedVisibility:
          entityResult.ColorIndex = hlrData.HlrVisibility == maxh.Visibility.Visible
            ? 2
            : 3;
          break;

        default:
          entityResult.ColorIndex = 5;
          break;
        }

        // we clone the underlying Entity instance. The instance in the parameter List<Entity> will be composed
        // of clones only. The call stack is resposible for disposing the clones.
        if (hideStatus == maxh.Visibility.Visible)
          Entities2D.Add((DB.DatabaseServices.Entity)((RT.RXObject)entityResult).Clone());
      }
    }
    #endregion
  }
}
