/*
 * Concrete element cursor that takes all placement behaviour from ElementCursorBase; its Start
 * override does nothing.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.Interop.MicroStationDGN;

namespace DRALAVIK.MicroStation.Painter
{
  [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
  public class ElementCursor : ElementCursorBase
  {
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    public override void Start()
    {
    }
  }
}
