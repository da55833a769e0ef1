// Stand-in for the Tekla Structures Open API (assembly Tekla.Structures.Dialog): only the members this repo calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

namespace Tekla.Structures.Dialog
{
    /// <summary>Names the plug-in attribute that a dialog property shows, with its type.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class StructuresDialogAttribute : Attribute
    {
        public string AttributeName { get; }
        public Type AttributeType { get; }

        public StructuresDialogAttribute(string attributeName, Type attributeType)
        {
            AttributeName = attributeName;
            AttributeType = attributeType;
        }
    }

    /// <summary>
    /// Window of a model plug-in. Its data context's [StructuresDialog] properties are the dialog values:
    /// Apply stores them, Get loads the stored ones back (also when the window opens), Modify applies them
    /// to the selected component, which in the stand-in (no selection) is the same as Apply.
    /// </summary>
    public class PluginWindowBase : Window
    {
        internal readonly Dictionary<string, object> StoredAttributes = new Dictionary<string, object>();

        internal bool SelectionEnabled = true;

        public event EventHandler AttributesLoadedFromModel;

        public PluginWindowBase()
        {
            Loaded += (s, e) => Get();
        }

        private IEnumerable<(PropertyInfo Property, string Name)> DialogProperties()
        {
            if (DataContext == null) yield break;
            foreach (var property in DataContext.GetType().GetProperties())
                if (property.GetCustomAttribute<StructuresDialogAttribute>() is StructuresDialogAttribute a)
                    yield return (property, a.AttributeName);
        }

        public void Apply()
        {
            foreach (var (property, name) in DialogProperties())
                StoredAttributes[name] = property.GetValue(DataContext);
        }

        public void Get()
        {
            foreach (var (property, name) in DialogProperties())
                if (StoredAttributes.TryGetValue(name, out var value) && property.CanWrite)
                    property.SetValue(DataContext, value);
            AttributesLoadedFromModel?.Invoke(this, EventArgs.Empty);
        }

        public void Modify() => Apply();

        public void ToggleSelection() => SelectionEnabled = !SelectionEnabled;
    }

    /// <summary>Texts of the user interface from .ail files, in the chosen language.</summary>
    public class Localization
    {
        private readonly List<string> files = new List<string>();

        public string Language { get; set; } = "enu";

        public void LoadAilFile(string fileName)
        {
            if (System.IO.File.Exists(fileName)) files.Add(fileName);
        }

        /// <summary>The stand-in holds no translated texts, so every text is returned as given.</summary>
        public string GetText(string key) => key;
    }

    public static class Dialogs
    {
        internal static string SettingsFile = string.Empty;

        public static void SetSettings(string settingsFile) => SettingsFile = settingsFile;
    }
}
