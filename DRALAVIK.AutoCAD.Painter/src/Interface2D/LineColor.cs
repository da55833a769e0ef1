namespace DRALAVIK.AutoCAD.Painter.Interface2D; 

/// <summary>
/// Aufzählungen von die mögliche Linienfarben
/// </summary>
public enum LineColor
{
  ///<summary>Farbe: Weiss.</summary>
  White,
  ///<summary>Farbe: Schwartz.</summary>
  Black,
  ///<summary>Farbe: Gelb.</summary>
  Yellow,
  ///<summary>Farbe: Rot.</summary>
  Red,
  ///<summary>Farbe: Grau.</summary>
  Gray,
  ///<summary>Farbe: Hellgrau.</summary>
  LightGray,
  ///<summary>Farbe: Grün.</summary>
  Green,
  ///<summary>Farbe: Cyan.</summary>
  Cyan,
  ///<summary>Farbe: Blau.</summary>
  Blue,
  ///<summary>Farbe: Magenta.</summary>
  Magenta
};
