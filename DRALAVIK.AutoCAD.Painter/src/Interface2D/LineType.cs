namespace DRALAVIK.AutoCAD.Painter.Interface2D; 

/// <summary>
/// Aufzählungen von die mögliche Linienarten
/// </summary>
public enum LineType
{
  ///<summary>Durchgehend.</summary>
  Solid,
  ///<summary>Strichlinie.</summary>
  Dash,
  ///<summary>Gepunktet.</summary>
  Dot,
  ///<summary>Strich-Punkt-Linie.</summary>
  DashDot
};
