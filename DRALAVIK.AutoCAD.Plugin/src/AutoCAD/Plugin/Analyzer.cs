/*
 * Scans the active drawing for supports that pass the DRALAVIK check and sorts them into two
 * palette lists, depending on whether a pipe is attached to them through a route port. Clicking an
 * entry zooms to that support. A lazily created singleton owns the palette set and both list
 * boxes, so every run clears and refills the same controls. FindUnconnectedSupports drives the
 * scan: GetAllSupports yields candidate ids, GetPipeFromSupport picks the list, and
 * AddListBoxEntry builds each clickable row. Control colors follow COLORTHEME through a handler
 * that the constructor registers once.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.Windows.Palettes;
using DRALAVIK.AutoCAD.Plugin.Properties;
using DRALAVIK.AutoCAD.Plugin.SupportClasses;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace DRALAVIK.AutoCAD.Plugin;

using Support = Autodesk.ProcessPower.PnP3dObjects.Support;

internal class Analyzer
{
    #region Singleton

    private static Analyzer MyInstance;
    public static Analyzer Instance
    {
        get
        {
            // Created on first read of Instance, so the palette set and list boxes do not exist
            // before that point.
            MyInstance ??= new Analyzer();
            return MyInstance;
        }
    }
    private Analyzer()
    {
        ListBoxUnCon = new ListBox() { HorizontalContentAlignment = HorizontalAlignment.Stretch};
        ListBoxCon = new ListBox() { HorizontalContentAlignment = HorizontalAlignment.Stretch};
        // Applies the colors once at build time; after that, the handler below keeps them in step
        // with theme changes.
        ColorizeControls([ListBoxCon, ListBoxUnCon]);
        // The fixed Guid gives the palette set the same identity every time it is created.
        PSHangers = new PaletteSet(Resources.DRALAVIK_hangers, new Guid("332C5FAE-DF24-4050-A0AA-A87AED7ED458"))
        {
            MinimumSize = new System.Drawing.Size(200, 40),
            DockEnabled = Autodesk.AutoCAD.Windows.DockSides.Left | Autodesk.AutoCAD.Windows.DockSides.Right
        };
        // Tabs appear in the order they are added, so the not-connected list is the first tab.
        PSHangers.AddVisual(Resources.Not_connected, ListBoxUnCon);
        PSHangers.AddVisual(Resources.Connected, ListBoxCon);
        Application.SystemVariableChanged += (sender, e) =>
        {
            // Other system variables are ignored. The handler stays subscribed for as long as the
            // singleton lives.
            if (e.Name.Equals("COLORTHEME"))
            {
                ColorizeControls([ListBoxCon, ListBoxUnCon]);
            }
        };
    }

    #endregion Singleton

    #region Methods

    internal PaletteSet PSHangers = null;
    internal ListBox ListBoxUnCon =null;
    internal ListBox ListBoxCon = null;
    /// <summary>
    /// Both lists are cleared first, so they show only the current drawing's result. The cursor is
    /// restored in finally even if the scan throws.
    /// </summary>
    public static void FindUnconnectedSupports()
    {
        Instance.ListBoxCon.Items.Clear();
        Instance.ListBoxUnCon.Items.Clear();
        Document doc = Application.DocumentManager.MdiActiveDocument;
        using (DatabaseAccess dba = DatabaseAccess.Create(doc, true))
        {
            var oldCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                foreach (var oid in GetAllSupports(dba))
                {
                    DBObject db = dba.GetObject(oid);
                    // Objects that fail the DRALAVIK test are skipped before the Support type
                    // check and before any XData is read.
                    if (!db.IsDralavikSupport()) continue;
                    if (db is Support supp)
                    {
                        using DBObject symDBO = dba.GetObject(supp.SymbolId);
                        // The hanger mark is read from the extension data on the support's symbol
                        // object, not from the support itself.
                        ResultBuffer rb = XData.GetExtensionData(dba, symDBO);
                        string hanger = XData.GetSupportValue(rb, DxfCode.ExtendedDataAsciiString, "Hangermark")?.ToString();
                        // Gives supports without a Hangermark string a readable fallback label
                        // instead of a null entry.
                        hanger ??= @"not a DRALAVIK hanger";
                        Pipe pipeOfHanger = GetPipeFromSupport(dba, supp);
                        // A null pipe means no route-port connection leads to a Pipe, so the
                        // support goes into the not-connected list.
                        if (pipeOfHanger == null)
                            AddListBoxEntry(Instance.ListBoxUnCon, supp.ObjectId, hanger);
                        else
                            AddListBoxEntry(Instance.ListBoxCon, supp.ObjectId, hanger);
                    }
                }
            }
            finally
            {
                Mouse.OverrideCursor = oldCursor;
            }
            // Shows the palette even when both lists are empty, but only when the scan completed
            // without an exception.
            Instance.PSHangers.Visible = true;
        }
    }

    /// <summary>
    /// Colorizes a collection of controls according to the current color theme.
    /// </summary>
    /// <param name="controls"></param>
    private static void ColorizeControls(IEnumerable<Control> controls)
    {
        SolidColorBrush backgroundColor, textColor;
        // Versions above major 19 take colors from the palette theme; older ones get fixed gray
        // shades.
        if (Application.Version.Major > 19)
        {
            PaletteTheme theme;
            // A COLORTHEME value of 1 selects the light theme; every other value falls back to the
            // dark one.
            if (Convert.ToInt32(Application.GetSystemVariable("COLORTHEME")) == 1)
                theme = new PaletteTheme(PaletteThemeDefaults.LightOverallColor);
            else
                theme = new PaletteTheme(PaletteThemeDefaults.DarkOverallColor);
            backgroundColor = new SolidColorBrush(theme.PaletteTabBackgroundColor);
            textColor = new SolidColorBrush(theme.TextInputActiveTextColor);
        }
        else
        {
            backgroundColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#808080");
            textColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#F0F0F0");
        }
        foreach (Control control in controls)
        {
            // Every control gets the same two brush instances.
            control.Background = backgroundColor;
            control.Foreground = textColor;
        }
    }// ColorizeControls

    private static void AddListBoxEntry(ListBox listBox, ObjectId oid, string hanger)
    {
        TextBlock entry = new() { Text = hanger, Tag = oid };
        // Each entry stores its ObjectId in Tag; clicking it opens a new database access and zooms
        // to that object when the drawing it belongs to is the currently active document.
        entry.MouseUp+= (o, e)=>
        {
            if (o is TextBlock tb)
                tb.Dispatcher.Invoke(new Action(() =>
                {
                    ObjectId curOid = (ObjectId)tb.Tag;
                    Document doc = Application.DocumentManager.MdiActiveDocument;
                    if (doc == null || curOid.Database != doc.Database) return;
                    using DatabaseAccess dba = DatabaseAccess.Create(doc, true);
                    Entity entity = (Entity)dba.GetObject(curOid);
                    entity.ZoomTo();
                }));
        };
        listBox.Items.Add(entry);
    }//e:AddListBoxEntry

    /// <summary>
    /// Lazy iterator: it walks only block records that are layouts, so block definitions are never
    /// searched. Objects are opened as the caller consumes the ids.
    /// </summary>
    private static IEnumerable<ObjectId> GetAllSupports(DatabaseAccess dba)
    {
        BlockTable bt = (BlockTable)dba.GetObject(dba.Database.BlockTableId);
        foreach (ObjectId btrId in bt)
        {
            BlockTableRecord btr = (BlockTableRecord)dba.GetObject(btrId);
            if (!btr.IsLayout) continue;
            foreach (ObjectId oid in btr)
            {
                // The check uses the id's runtime class name, so non-support entities are filtered
                // without being opened.
                if (oid.ObjectClass.Name.Equals("AcPpDb3dSupport"))
                    yield return oid;
            }
        }
    }
    /// <summary>
    /// Returns the first Pipe reached through a connection whose port on the support side is a
    /// route port, or null if there is none.
    /// </summary>
    private static Pipe GetPipeFromSupport(DatabaseAccess dba, Support supp)
    {
        using ConnectionManager mgr = new();
        ConnectionCollection cc = mgr.GetConnections(supp);
        foreach (var c in cc)
        {
            if (c is not Connection conn) continue;
            ObjectId pipeOid = ObjectId.Null;
            string prefix = BlockGroupPlant3DSingleton.RoutePortPrefix();
            // The support can be either end of a connection. For example, if it is ObjectId2 and
            // Port2's name starts with the prefix, ObjectId1 becomes the candidate.
            if (conn.ObjectId1.Equals(supp.ObjectId) && conn.Port1.Name.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
                pipeOid = conn.ObjectId2;
            if (conn.ObjectId2.Equals(supp.ObjectId) && conn.Port2.Name.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
                pipeOid = conn.ObjectId1;
            // The id stays null when neither end matches, and erased partners are skipped as well.
            if (pipeOid.IsNull || pipeOid.IsErased) continue;
            DBObject db = dba.GetObject(pipeOid);
            if (db is Pipe p)
                return p;
            else
                db.Dispose();
        }
        return null;
    }
    #endregion Methods
}
