// Stand-in for BricsCAD's .NET API (Bricscad.Windows): the main window and the status bar; only the members the
// plug-in calls.
using System;
using System.Collections.Generic;

namespace Bricscad.Windows
{
  public class Window
  {
    public IntPtr Handle { get; } = IntPtr.Zero;
    public bool Visible { get; set; } = true;
  }

  public class Pane
  {
    public string Text { get; set; } = string.Empty;
  }

  public class PaneCollection
  {
    private readonly List<Pane> panes = new List<Pane>();

    /// <summary>Panes are made as they are asked for.</summary>
    public Pane this[int index]
    {
      get
      {
        while (panes.Count <= index) panes.Add(new Pane());
        return panes[index];
      }
    }
  }

  public class StatusBar
  {
    public PaneCollection Panes { get; } = new PaneCollection();
  }
}
