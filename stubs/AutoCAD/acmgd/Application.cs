// Stand-in for AutoCAD's API (Autodesk.AutoCAD.ApplicationServices.Application, Autodesk.AutoCAD.Windows):
// only the members this product calls.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static Windows.Window MainWindow => Core.Application.MainWindow;
        public static Version Version => Core.Application.Version;
        public static Windows.StatusBar StatusBar { get; } = new Windows.StatusBar();
        public static void ShowAlertDialog(string message) => Core.Application.ShowAlertDialog(message);
        public static void ShowModelessWindow(IntPtr parent, System.Windows.Window window) => Core.Application.ShowModelessWindow(parent, window);
        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => Core.Application.SetSystemVariable(name, value);
        public static void UpdateScreen() => Core.Application.UpdateScreen();
        public static event SystemVariableChangedEventHandler SystemVariableChanged
        {
            add => Core.Application.SystemVariableChanged += value;
            remove => Core.Application.SystemVariableChanged -= value;
        }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    public class Pane
    {
        public string Text { get; set; } = string.Empty;
    }

    public class PaneCollection : List<Pane>
    {
    }

    public class StatusBar
    {
        public StatusBar()
        {
            for (int i = 0; i < 8; i++) Panes.Add(new Pane());
        }
        public PaneCollection Panes { get; } = new PaneCollection();
    }

    [Flags]
    public enum DockSides { None = 0, Left = 0x1000, Right = 0x2000, Top = 0x4000, Bottom = 0x8000 }

    /// <summary>A dockable palette: keeps its named pages (WPF visuals).</summary>
    public class PaletteSet
    {
        public PaletteSet(string name, Guid toolId) { Name = name; Id = toolId; }
        public string Name { get; }
        public Guid Id { get; }
        public System.Drawing.Size MinimumSize { get; set; }
        public DockSides DockEnabled { get; set; }
        /// <summary>
        /// Setting Visible only stores the flag here, and added pages are only kept in a list,
        /// whereas AutoCAD shows or hides the palette window with its pages.
        /// </summary>
        public bool Visible { get; set; }
        public List<KeyValuePair<string, System.Windows.Media.Visual>> Palettes { get; } = new List<KeyValuePair<string, System.Windows.Media.Visual>>();
        public void AddVisual(string name, System.Windows.Media.Visual control) => Palettes.Add(new KeyValuePair<string, System.Windows.Media.Visual>(name, control));
    }
}
