/*
 * Lets internal code that holds an XmlPluginSettings instance expose it through a single read-only
 * property.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using DRALAVIK.Support.Classes;

namespace DRALAVIK.AutoCAD.Plugin;

// Container to store XmlPluginSettings

internal interface ISettingsContainer
{
    internal XmlPluginSettings XmlSettings { get; }
}
