/*
 * Turns an ISupport into a DRALAVIK_SUPPORT custom component in the open Tekla model. Build first
 * chooses a position: the pipe coordinates, the next slot of a test grid, or a point the user
 * picks. It then writes the support to an XML file named by a new GUID and inserts the component,
 * whose flat attributes are copied from the support and its parts. The Identifier attribute
 * carries the same GUID, which links the component to that file. The public AddDralavikAttributes
 * overloads copy the same support or part data onto an existing model object as user properties
 * with the prefix LS_ or LP_. The static Model and the X/Y/Z grid counters are shared by all
 * calls.
 */
using DRALAVIK.Support.Interface;
using DRALAVIK.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows;

using Ts = Tekla.Structures;
using TsGeo = Tekla.Structures.Geometry3d;
using TsModel = Tekla.Structures.Model;
using TsUI = Tekla.Structures.Model.UI;

namespace DRALAVIK.TeklaStructures.Utilities
{
    public static class Builder
    {
        /// <summary>
        /// Created once when the class is first used; Build only uses it to commit after a
        /// successful insert.
        /// </summary>
        private static TsModel.Model Model { get; set; } = new TsModel.Model();


        // for TESTING
        public static int X { get; set; } = 0;
        /// <summary>
        /// Y and Z, like X, are grid counters that Build advances on each call while
        /// AutoPlacementForTesting is on; they persist between calls until reset.
        /// </summary>
        public static int Y { get; set; } = 0;
        public static int Z { get; set; } = 0;
        /// <summary>
        /// When true, Build ignores the pipe coordinates and the picker and places each new support
        /// on the next grid slot.
        /// </summary>
        public static bool AutoPlacementForTesting { get; set; } = false;


        /// <summary>
        /// Errors anywhere in the build, including a duplicate XML file name, are caught by the
        /// outer catch and shown through the Logger; nothing is rethrown to the caller.
        /// </summary>
        public static void Build(ISupport support)
        {
            try
            {
                TsGeo.Point pos = new TsGeo.Point(support.Pipe.X, support.Pipe.Y, support.Pipe.Z);

                // The position is computed from the counters before they advance. X runs from 0 to
                // 10 and then wraps while Y advances, so each row holds 11 supports 2000 apart and
                // each layer holds 11 rows. For example, at X=10, Y=3 the support goes to (20000,
                // 6000, Z*4000), and the counters become X=0, Y=4.
                if (AutoPlacementForTesting)
                {
                    pos = new TsGeo.Point(X * 2000, Y * 2000, Z * 4000);
                    if (X < 10)
                        X++;
                    else if (Y < 10)
                    {
                        Y++; X = 0;
                    }
                    else
                    {
                        Z++;
                        X = 0;
                        Y = 0;
                    }
                }
                else if (TsGeo.Point.AreEqual(pos, new TsGeo.Point()))
                {
                    // demand position of support from user !
                    TsUI.Picker picker = new TsUI.Picker();
                    // Reached only when the pipe position equals the origin. Such a support has no
                    // usable location, so the user must pick one.
                    try
                    {
                        // The prompt names the support by hanger mark number if there is one,
                        // otherwise by LICAD drawing number.
                        string MsgBoxInput = !string.IsNullOrEmpty(support.HangerMarkNo) ?
                            support.HangerMarkNo : support.LicadDrwNo;
                        MsgBoxInput += ": " + Translator.Instance.Translate("albl_Select_position_for_new_support");

                        pos = picker.PickPoint(MsgBoxInput);
                    }
                    catch (System.Exception ex)
                    {
                        // A cancelled pick surfaces as an ApplicationException with the message
                        // "User interrupt" and is silently ignored; other exceptions are shown.
                        // The `!= true` also covers the null produced when the exception is not an
                        // ApplicationException. Either way, nothing is built.
                        if ((ex as ApplicationException)?.Message.Equals("User interrupt",
                            StringComparison.InvariantCultureIgnoreCase) != true)
                        {
                            Logger.ShowExceptionMessage(ex);
                        }

                        return;
                    }
                }

                // A fresh GUID names the XML file and is also stored as the component's
                // Identifier, which ties the two together.
                string guid = System.Guid.NewGuid().ToString();

                FileInfo fileInfo = Utils.DralavikSupportXmlFile(guid);
                // A file with that name would be overwritten, so the build is aborted; the thrown
                // exception is shown by the outer catch.
                if (fileInfo.Exists)
                {
                    throw new DuplicateNameException($"file {fileInfo.Name} already exists");
                }
                // The XML is written before the insert, so a failed insert must remove it again
                // (see below).
                SupportXmlSerializer.ToXml(support, fileInfo.FullName);

                TsModel.Component component = new TsModel.Component();
                component.Name = "DRALAVIK_SUPPORT";
                // The negative number together with the name selects the DRALAVIK_SUPPORT
                // component.
                component.Number = -100000;
                AddDralavikAttributes(component, support, guid);

                TsModel.ComponentInput componentInput = new TsModel.ComponentInput();
                // The component takes exactly one input point: the chosen position.
                componentInput.AddOneInputPosition(pos);
                component.SetComponentInput(componentInput);

                // Changes are committed only when the insert succeeds; otherwise the user gets a
                // message and the XML file is removed.
                if (component.Insert())
                    Model.CommitChanges();
                else
                {
                    string msg = Translator.Instance.Translate("albl_SupportNotInserted");
                    string supportData = !string.IsNullOrEmpty(support.HangerMarkNo) ?
                        (" Hanger mark no: " + support.HangerMarkNo + " / ") : "";

                    MessageBox.Show(msg + ": " + supportData + "LICAD DrwNo: " + support.LicadDrwNo, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Hand);

                    // Deleting the file prevents an XML file from being left behind without a
                    // component that refers to it.
                    if (fileInfo.Exists)
                        File.Delete(fileInfo.FullName);
                }
            }
            catch (System.Exception ex)
            {
                Logger.ShowExceptionMessage(ex);
            }
        }


        /// <summary>
        /// add DRALAVIK component attributes to TS component 
        /// </summary>
        private static void AddDralavikAttributes( this TsModel.Component component, ISupport support, string guid)
        {
            // Creator and CreatorVersion describe the assembly of the method that called this one.
            AssemblyName callerAssemblyName = Assembly.GetCallingAssembly().GetName();

            //AddStandardAttributes
            component.SetAttribute("Name", "DRALAVIK Support");
            component.SetAttribute("Catalog", support?.Catalog ?? "");
            component.SetAttribute("CatalogKind", support?.CatalogKind ?? "");
            component.SetAttribute("HangerMarkNumber", support?.HangerMarkNo ?? "");
            component.SetAttribute("LicadDrwNumber", support?.LicadDrwNo ?? "");
            component.SetAttribute("CustomerDrwNumber", support?.CustomerDrawingNumber ?? "");

            component.SetAttribute("Creator", callerAssemblyName.Name);
            component.SetAttribute("CreatorVersion", callerAssemblyName.Version.ToString());
            // The timestamp is the local time with its UTC offset.
            component.SetAttribute("CreateDate", System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz"));
            component.SetAttribute("Identifier", guid);

            component.SetAttribute("ConfigNo", support?.ConfigurationNumber ?? 0);
            // A missing support counts as configuration 0. Numbers up to 300 take the default
            // branch, with five loads and three pipe movements. Higher numbers store the three
            // dynamic loads in Load1–Load3 and the two movements in Move1–Move2.
            if ( (support?.ConfigurationNumber ?? 0) <= 300) // default configs
            {
                component.SetAttribute("Load1", support?.InputLoad.NAN2Zero() ?? 0);
                component.SetAttribute("Load2", support?.HotLoad.NAN2Zero() ?? 0);
                component.SetAttribute("Load3", support?.ColdLoad.NAN2Zero() ?? 0);
                component.SetAttribute("Load4", support?.PresetLoad.NAN2Zero() ?? 0);
                component.SetAttribute("Load5", support?.HydroLoad.NAN2Zero() ?? 0);

                component.SetAttribute("Move1", support?.Pipe?.Movement?.X ?? 0); // Implicit
                component.SetAttribute("Move2", support?.Pipe?.Movement?.Y ?? 0); // Implicit
                component.SetAttribute("Move3", support?.Pipe?.Movement?.Z ?? 0); // Implicit
            }
            else // NOT default configs
            {
                component.SetAttribute("Load1", support?.DYN_LOAD_Hnormal.NAN2Zero() ?? 0);
                component.SetAttribute("Load2", support?.DYN_LOAD_Hfaulted.NAN2Zero() ?? 0);
                component.SetAttribute("Load3", support?.DYN_LOAD_Hemergency.NAN2Zero() ?? 0);

                component.SetAttribute("Move1", support?.DYN_WEG_POS.NAN2Zero() ?? 0); // Explicit
                component.SetAttribute("Move2", support?.DYN_WEG_NEG.NAN2Zero() ?? 0);
            }
            component.SetAttribute("PipeDiameter", support?.Pipe?.Diameter.NAN2Zero() ?? 0);
            component.SetAttribute("Insulation", support?.Pipe?.Insulation.NAN2Zero() ?? 0);
            component.SetAttribute("Temperature", support?.Pipe?.Temperature.NAN2Zero() ?? 0);
            component.SetAttribute("WorkingRange", support?.WorkingRange.NAN2Zero() ?? 0);
            component.SetAttribute("ForceDeviation", support?.ForceDeviation.NAN2Zero() ?? 0);
            component.SetAttribute("PresetPosition", support?.PresetPosition.NAN2Zero() ?? 0);

            // A null support or a null part list leads to an ArgumentNullException from the parts
            // method, which Build's catch shows.
            component.AddAttributesForAllDralavikParts(support?.PartList);
        }


        /// <summary>
        /// NaN becomes 0 so that numeric attributes always receive a number.
        /// </summary>
        private static double NAN2Zero(this double d) => double.IsNaN(d) ? 0 : d; 

        private static int NAN2Zero(this int i) => double.IsNaN(i) ? 0 : i;

        /// <summary>
        /// Both null and empty strings become "".
        /// </summary>
        private static string Null2Empty(this string s) => string.IsNullOrEmpty(s) ? "" : s;

        private static void AddAttributesForAllDralavikParts( this TsModel.Component component, List<IPart> parts)
        {
            int i = 0;
            if (parts == null)
            {
                throw new ArgumentNullException("parts");
            }
            foreach (var part in parts)
            {
                // The counter is incremented before formatting with two digits, so the first part
                // gets prefix P01_, the ninth P09_ and the hundredth P100_.
                string pNo = $"P{++i:D2}_";

                component.SetAttribute(pNo + "PartNumber", part.PartNo.Null2Empty());
                component.SetAttribute(pNo + "Edim", part.E_Dim.NAN2Zero());
                component.SetAttribute(pNo + "BlockPos", part.Preset.NAN2Zero());
                component.SetAttribute(pNo + "Width", part.Width.NAN2Zero());
                component.SetAttribute(pNo + "Width_DB", part.DB_Width.NAN2Zero());
                component.SetAttribute(pNo + "Rot90", part.Rot90.NAN2Zero());
                component.SetAttribute(pNo + "Ori", part.Ori.NAN2Zero());
                component.SetAttribute(pNo + "pipe", part.PipeDiameter.NAN2Zero());

                component.SetAttribute(pNo + "Xoff", part.Position?.X.NAN2Zero() ?? 0);
                component.SetAttribute(pNo + "Yoff", part.Position?.Y.NAN2Zero() ?? 0);
                // The unary minus applies to the nullable result, so a Z of 150 is stored as -150.
                // A missing Position gives null, which ?? turns into 0.
                component.SetAttribute(pNo + "Zoff", -part.Position?.Z.NAN2Zero() ?? 0);

                component.SetAttribute(pNo + "Material", part.Material.Null2Empty());
            }
        }


        /// <summary>
        /// add DRALAVIK UserProperty to TS ModelObject 
        /// </summary>
        public static void AddDralavikAttributes ( this TsModel.ModelObject mo, DRALAVIK.Support.Interface.ISupport support)
        {
            // Unlike the component version, this method sets no Identifier. In the non-default
            // branch it also stores Move3 and Move4. A null support yields zeros and empty strings
            // throughout, and no parts are written.
            AssemblyName callerAssemblyName = Assembly.GetCallingAssembly().GetName();

            const string DRALAVIK_PRE = "LS_";

            //AddStandardAttributes
            mo.SetUserProperty(DRALAVIK_PRE + "Name", "DRALAVIK Support");

            mo.SetUserProperty(DRALAVIK_PRE + "Catalog", support?.Catalog ?? "");
            mo.SetUserProperty(DRALAVIK_PRE + "CatalogKind", support?.CatalogKind ?? "");
            mo.SetUserProperty(DRALAVIK_PRE + "HangerMarkNumber", support?.HangerMarkNo ?? "");
            mo.SetUserProperty(DRALAVIK_PRE + "LicadDrwNumber", support?.LicadDrwNo ?? "");
            mo.SetUserProperty(DRALAVIK_PRE + "CustomerDrwNumber", support?.CustomerDrawingNumber ?? "");

            mo.SetUserProperty(DRALAVIK_PRE + "Creator", callerAssemblyName.Name);
            mo.SetUserProperty(DRALAVIK_PRE + "CreatorVersion", callerAssemblyName.Version.ToString());
            mo.SetUserProperty(DRALAVIK_PRE + "CreateDate", System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz"));

            mo.SetUserProperty(DRALAVIK_PRE + "ConfigNo", support?.ConfigurationNumber ?? 0);
            if ((support?.ConfigurationNumber ?? 0) <= 300) // default configs
            {
                mo.SetUserProperty(DRALAVIK_PRE + "Load1", support?.InputLoad.NAN2Zero() ?? 0);
                mo.SetUserProperty(DRALAVIK_PRE + "Load2", support?.HotLoad.NAN2Zero() ?? 0);
                mo.SetUserProperty(DRALAVIK_PRE + "Load3", support?.ColdLoad.NAN2Zero() ?? 0);
                mo.SetUserProperty(DRALAVIK_PRE + "Load4", support?.PresetLoad.NAN2Zero() ?? 0);
                mo.SetUserProperty(DRALAVIK_PRE + "Load5", support?.HydroLoad.NAN2Zero() ?? 0);

                mo.SetUserProperty(DRALAVIK_PRE + "Move1", support?.Pipe?.Movement?.X ?? 0); // Implicit
                mo.SetUserProperty(DRALAVIK_PRE + "Move2", support?.Pipe?.Movement?.Y ?? 0); // Implicit
                mo.SetUserProperty(DRALAVIK_PRE + "Move3", support?.Pipe?.Movement?.Z ?? 0); // Implicit
            }
            else // NOT default configs
            {
                mo.SetUserProperty(DRALAVIK_PRE + "Load1", support?.DYN_LOAD_Hnormal.NAN2Zero() ?? 0);
                mo.SetUserProperty(DRALAVIK_PRE + "Load2", support?.DYN_LOAD_Hfaulted.NAN2Zero() ?? 0);
                mo.SetUserProperty(DRALAVIK_PRE + "Load3", support?.DYN_LOAD_Hemergency.NAN2Zero() ?? 0);

                mo.SetUserProperty(DRALAVIK_PRE + "Move1", support?.DYN_WEG_POS.NAN2Zero() ?? 0); // Explicit
                mo.SetUserProperty(DRALAVIK_PRE + "Move2", support?.DYN_WEG_NEG.NAN2Zero() ?? 0);
                mo.SetUserProperty(DRALAVIK_PRE + "Move3", support?.DYN_WEG_HOR.NAN2Zero() ?? 0);
                mo.SetUserProperty(DRALAVIK_PRE + "Move4", support?.DYN_WEG_LAT.NAN2Zero() ?? 0);
            }
            mo.SetUserProperty(DRALAVIK_PRE + "PipeDiameter", support?.Pipe?.Diameter.NAN2Zero() ?? 0);
            mo.SetUserProperty(DRALAVIK_PRE + "Insulation", support?.Pipe?.Insulation.NAN2Zero() ?? 0d);
            mo.SetUserProperty(DRALAVIK_PRE + "Temperature", support?.Pipe?.Temperature.NAN2Zero() ?? 0d);
            mo.SetUserProperty(DRALAVIK_PRE + "WorkingRange", support?.WorkingRange.NAN2Zero() ?? 0);
            mo.SetUserProperty(DRALAVIK_PRE + "ForceDeviation", support?.ForceDeviation.NAN2Zero() ?? 0d);
            mo.SetUserProperty(DRALAVIK_PRE + "PresetPosition", support?.PresetPosition.NAN2Zero() ?? 0);
        }


        /// <summary>
        /// add DRALAVIK UserProperty to TS ModelObject for ONE DRALAVIK Part
        /// </summary>
        public static void AddDralavikAttributes(this TsModel.ModelObject mo, DRALAVIK.Support.Interface.IPart part, int index)
        {
            // Each part goes on its own object, so the part number is kept in LP_Index instead of
            // in the property names. A null part throws NullReferenceException.
            const string DRALAVIK_PRE = "LP_";

            mo.SetUserProperty(DRALAVIK_PRE + "PartNumber", part.PartNo.Null2Empty());
            mo.SetUserProperty(DRALAVIK_PRE + "Edim", part.E_Dim.NAN2Zero());
            mo.SetUserProperty(DRALAVIK_PRE + "BlockPos", part.Preset.NAN2Zero());
            mo.SetUserProperty(DRALAVIK_PRE + "Width", part.Width.NAN2Zero());
            mo.SetUserProperty(DRALAVIK_PRE + "Width_DB", part.DB_Width.NAN2Zero());
            mo.SetUserProperty(DRALAVIK_PRE + "Rot90", part.Rot90.NAN2Zero());
            mo.SetUserProperty(DRALAVIK_PRE + "Ori", part.Ori.NAN2Zero());
            mo.SetUserProperty(DRALAVIK_PRE + "pipe", part.PipeDiameter.NAN2Zero());

            mo.SetUserProperty(DRALAVIK_PRE + "Xoff", part.Position?.X.NAN2Zero() ?? 0);
            mo.SetUserProperty(DRALAVIK_PRE + "Yoff", part.Position?.Y.NAN2Zero() ?? 0);
            mo.SetUserProperty(DRALAVIK_PRE + "Zoff", -part.Position?.Z.NAN2Zero() ?? 0);
            mo.SetUserProperty(DRALAVIK_PRE + "Material", part.Material.Null2Empty());
            mo.SetUserProperty(DRALAVIK_PRE + "Index", index);
        }
    }
}
