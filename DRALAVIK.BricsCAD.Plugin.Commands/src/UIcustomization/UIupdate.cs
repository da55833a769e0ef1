/*
 * Loads the plugin's partial menu file at startup, choosing German or English from the thread's UI
 * culture. LoadDralavikCui builds the "UI customization" folder one level above this assembly's
 * directory, plus a menu group name. LoadPartialCui then loads the matching file unless that group
 * is already loaded.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Teigha.DatabaseServices;
using Teigha.Runtime;
using DRALAVIK.Utilities.Logging;

namespace DRALAVIK.BricsCAD.Plugin.UIcustomization
{
    /// <summary>
    /// functions that load the correct UI customization(s) at runtime
    /// </summary>
    internal class UIupdate
    {
        static public void LoadDralavikCui()
        {
            string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // For an assembly in X\bin, the folder becomes X\UI customization.
            string parent = Directory.GetParent(directory).FullName;
            string CuiFolder = Path.Combine(parent, "UI customization");
            //FileNames must be equal to MenuGroups in the cui
            System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            // A specific culture's parent is its neutral culture, e.g. de-DE gives "DE" and so
            // DRALAVIK_PLUGIN_DE. A neutral culture's parent is the invariant culture, which gives
            // "IV" and so English, as does any other language.
            string isoLanguage = culture.Parent.TwoLetterISOLanguageName.ToUpper();
            string CUIchild = $"DRALAVIK_PLUGIN_{(isoLanguage == "DE" ? isoLanguage : "EN")}";
            LoadPartialCui(CuiFolder, CUIchild);
        }
        static private void LoadPartialCui(string CuiPath, string MenuGroup)
        {
            // The check is by menu group name, which is why the file name must equal the group; an
            // already loaded group is not loaded again.
            bool isAlreadyLoaded = Application.IsMenuGroupLoaded(MenuGroup);
            if (false == isAlreadyLoaded)
            {
                string fullName = Path.Combine(CuiPath, MenuGroup);
                string newline = Environment.NewLine;
                string fullNameCuiX = fullName + ".cuix";
                string fullNameCui = fullName + ".cui";

                if (System.IO.File.Exists(fullNameCuiX) || System.IO.File.Exists(fullNameCui))
                {
                    Application.DocumentManager?.MdiActiveDocument?.Editor?.WriteMessage (newline + $"Loading partial cui file \"{fullName}\" ..." + newline);
                    // When both files exist, the .cui file is loaded rather than the .cuix.
                    if(System.IO.File.Exists(fullNameCui))
                        Application.LoadPartialMenu(fullNameCui??"");
                    else
                        Application.LoadPartialMenu(fullNameCuiX ?? "");
                }
                else
                {
                    Application.DocumentManager?.MdiActiveDocument?.Editor?.WriteMessage(newline + $"Partial cui file \"{fullName}.cui[x]\" not found" + newline);
                }
            }
        }
    }
}
