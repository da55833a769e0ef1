using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Teigha.Colors;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using DRALAVIK.Painter;

namespace DRALAVIK.BricsCAD.Painter
{
  /// <summary>
  /// The Graphic class represents a BricsCAD Solid3d, i.e., a 3D model that can be performed Boolean operations on.
  /// </summary>
  /// <remarks>
  /// 
  /// <h2>Error #37: Invalid Parameter</h2>
  /// <para>
  /// This exception appers if the manipulated object is a set of multipe points, straight or arced lines.
  /// </para>
  /// 
  /// <para>Example:  Curved pipe with (onlay!) T connector created  in AVEVA Paid3D</para>
  /// <pre>
  /// rightbehind T
  ///            | /
  ///            |/
  ///  ---|------+------|---
  ///            |      
  ///            |
  /// </pre>
  /// <para>
  /// BricsCAD (but not AutoCAD!) will detect and kill T - 
  /// parts and thus produce a non usable model. 
  /// Unfortunately AVEVA gets along happily whilst building the error, 
  /// too. The instructor is not sure if self disposed graphics, represented 
  /// by an Id in the model tree can be brought back to live. 
  /// </para>
  /// <para>
  /// solution: get the physical model from AVEVA after needed changes 
  /// have been done
  /// </para>
  /// </remarks>
  public class Graphic : Solid3d, IGraphic
  {
    // this dictionary serves as lookup of System colors prepared as Color
    private static readonly Dictionary<string, Color> ColorCache = new Dictionary<string, Color>();

    /// <summary>
    /// initialise a graphic described by its name
    /// </summary>
    /// <param name="type"></param>
    /// <param name="name"></param>
    public Graphic(string type, string name)
    {
      // Type and Name are kept with the solid for the IGraphic interface.
      Type = type;
      Name = name;
      // Takes the working database defaults. SetColor can override the colour afterwards.
      SetDatabaseDefaults();
    }

    /// <summary>
    /// sets the default debug color of the graphic
    /// </summary>
    /// <param name="colorName"></param>
    public void SetColor(string colorName)
    {
      // With catalog colours switched off, the entity keeps its current colour.
      if (Settings3D.Instance.UseColorsFromCatalog)
      {
        // The cache is static and keyed by colour name, so settings are asked only once per name
        // across all graphics.
        if (!ColorCache.TryGetValue(colorName, out Color value))
        {
          Tuple<byte, byte, byte> tuple = Settings3D.Instance.GetColor(colorName);
          value = Color.FromRgb(tuple.Item1, tuple.Item2, tuple.Item3);
          ColorCache.Add(colorName, value);
        }
        Color = value;
      }
    }

    /// <inheritdoc />
    /// <exception cref="ArgumentException"/>
    public IGraphic Combine(IEnumerable<IGraphic> OtherGraphics)
    {
      try
      {
        // An empty or null sequence throws here and is rethrown as ArgumentException. Each Unite
        // disposes its argument, so every element but the first is consumed, and the first is
        // returned holding the union.
        IGraphic graphic = OtherGraphics.First();
        foreach (var OtherGraphic in OtherGraphics.Skip(1))
        {
          graphic = graphic.Unite(OtherGraphic);
        }
        return graphic;
      }
      catch (Exception e)
      {
        throw new ArgumentException("invalid IEnumerable of IGraphic", e);
      }
    }

    /// <inheritdoc />
    /// <exception cref="ArgumentException"/>
    public IGraphic Subtract(IGraphic OtherGraphic)
    {
      // A null argument leaves this solid unchanged.
      if (OtherGraphic == null)
      {
        return this;
      }
      if (OtherGraphic is Solid3d solid3d)
      {
        Console.WriteLine($"{ToString()}.{MethodBase.GetCurrentMethod().Name}({solid3d})");
        // The subtracted solid is disposed afterwards, so callers must not use it again.
        BooleanOperation(BooleanOperationType.BoolSubtract, solid3d);
        solid3d.Dispose();
        return this;
      }
      throw new ArgumentException("the other graphic is not of type Solid3d");
    }

    /// <inheritdoc />
    /// <exception cref="ArgumentException"/>
    public IGraphic Unite(IGraphic OtherGraphic)
    {
      if (OtherGraphic == null)
      {
        return this;
      }
      if (OtherGraphic is Solid3d solid3d)
      {
        Console.WriteLine($"{ToString()}.{MethodBase.GetCurrentMethod().Name}({solid3d})");
        // The united solid is disposed afterwards, so callers must not use it again.
        BooleanOperation(BooleanOperationType.BoolUnite, solid3d);
        solid3d.Dispose();
        return this;
      }
      throw new ArgumentException("the other graphic is not of type Solid3d");
    }

    /// <inheritdoc />
    public string Type { get; internal set; }

    /// <inheritdoc />
    public string Name { get; internal set; }

    #region conditional logging
    [Conditional("DEBUG")]
    private void Log(object o)
    {
    }

    [Conditional("DEBUG")]
    private void Log(string s)
    {
    }
    #endregion
  }
}
