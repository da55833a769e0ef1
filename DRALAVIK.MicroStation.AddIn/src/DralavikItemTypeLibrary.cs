/*
 * Defines and applies a MicroStation item type library for pipe support cells. The library is
 * looked up by name in the active design file. On first use it is built and written, with a nested
 * part-data type, a Part item type and a Support item type whose Part List is an array of that
 * nested type. The attach methods apply one of the item types to a cell header element through
 * CustomItemHost, fill its properties from IPart or ISupport data, and write the changes back.
 * Every property name passes through EncodeAccessString, so the names used to define properties
 * match the names later used to set their values.
 */
namespace DRALAVIK.MicroStation.AddIn
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dravarix.Habitus.Model.Catalogs;
    using Bentley.DgnPlatformNET;
    using Bentley.DgnPlatformNET.DgnEC;
    using Bentley.DgnPlatformNET.Elements;
    using Bentley.ECObjects.Instance;
    using DRALAVIK.Support.Interface;
    using Bentley.GeometryNET;

    public static class DralavikItemTypeLibrary
    {
        #region Microstaion Workspace Evaluation Methods and Props

        /// <summary>
        /// Each of these getters returns a type or property name with spaces encoded, so "Hanger
        /// Mark" comes back as "Hanger__x0020__Mark", while a name without spaces or dots, such as
        /// "Support", comes back unchanged.
        /// </summary>
        private static string Support_ItemTypeName
        {
            get { return EncodeAccessString("Support"); }
        }


        private static string Support_Hanger_Mark
        {
            get { return EncodeAccessString("Hanger Mark"); }
        }


        private static string Support_LicadDrwNo
        {
            get { return EncodeAccessString("LICAD Drw No"); }
        }


        private static string Support_ColdLoad
        {
            get { return EncodeAccessString("Cold Load"); }
        }


        private static string Support_HotLoad
        {
            get { return EncodeAccessString("Hot Load"); }
        }


        private static string Support_HydroLoad
        {
            get { return EncodeAccessString("Hydro Load"); }
        }


        private static string Support_InputLoad
        {
            get { return EncodeAccessString("Input Load"); }
        }


        private static string Support_PresetLoad
        {
            get { return EncodeAccessString("Preset Load"); }
        }


        private static string Support_Height
        {
            get { return EncodeAccessString("Support height_length"); }
        }


        /// <summary>
        /// This is the unit label for the five load properties, not a property name; it has no
        /// space or dot, so encoding leaves "kN" as it is.
        /// </summary>
        private static string Support_Load_Units
        {
            get { return EncodeAccessString("kN"); }
        }

        private static string Support_Part_List
        {
            get { return EncodeAccessString("Part List"); }
        }

        private static string Part_ItemTypeName
        {
            get { return EncodeAccessString("Part"); }
        }


        private static string Part_data_PropName
        {
            get { return EncodeAccessString("Data"); }
        }


        private static string Part_data
        {
            get { return EncodeAccessString("Part data"); }
        }


        private static string Part_data_PartNo
        {
            get { return EncodeAccessString("PartNo"); }
        }


        private static string Part_data_Description
        {
            get { return EncodeAccessString("Description"); }
        }


        private static string Part_data_E_dimension
        {
            get { return EncodeAccessString("E dimension"); }
        }


        private static string Part_data_E_dimension_Units
        {
            get { return EncodeAccessString("mm"); }
        }


        private static string Part_data_Material
        {
            get { return EncodeAccessString("Material"); }
        }


        private static string Part_data_Weight
        {
            get { return EncodeAccessString("Weight"); }
        }


        private static string Part_data_OrderPartNo
        {
            get { return EncodeAccessString("OrderPartNo"); }
        }


        private static string Part_data_Dimension
        {
            get { return EncodeAccessString("Dimension"); }
        }


        private static string Part_data_DB_Width
        {
            get { return EncodeAccessString("DB_Width"); }
        }


        private static string Part_data_Length
        {
            get { return EncodeAccessString("Length"); }
        }


        private static string Part_data_preset
        {
            get { return EncodeAccessString("preset"); }
        }


        private static string Part_data_PipeDiameter
        {
            get { return EncodeAccessString("PipeDiameter"); }
        }


        private static string Part_data_Width
        {
            get { return EncodeAccessString("Width"); }
        }

        /// <summary>
        /// The library is resolved again on every access from the session's active design file. An
        /// existing library with this name is reused; otherwise CreateLibraryDefinition builds and
        /// writes one, so the first attach call in a file that lacks it creates the definition as a
        /// side effect.
        /// </summary>
        private static ItemTypeLibrary DralavikLib
        {
            get
            {
                DgnFile activeDgnFile = Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnFile();
                var libName = "DRALAVIK 2019.0";
                return ItemTypeLibrary.FindByName(libName, activeDgnFile) ?? CreateLibraryDefinition(libName, activeDgnFile);
            }
        }
        #endregion


        #region Microstation Work Space Creation Methods

        /// <summary>
        /// Builds the whole definition in memory and stores it only at the final Write call; the
        /// returned object is what DralavikLib yields when the file had no library of this name.
        /// </summary>
        public static ItemTypeLibrary CreateLibraryDefinition(string libName, DgnFile dgnFile)
        {
            // Create the library parent
            ItemTypeLibrary libDef = ItemTypeLibrary.Create(libName, dgnFile);

            // Build up the library user data tree.

            // simple types
            CustomPropertyType PartDataCustomType = libDef.AddCustomType(Part_data); //has the structure of a BOM PArt Data (DRALAVIK_Support.Part)
            {                
                // The nested type carries only two part fields, the order part number and the
                // description, which are exactly the two fields AttachSupportDataToSupportCell
                // copies into each Part List element.
                PartDataCustomType.AddProperty(Part_data_OrderPartNo).Type = CustomProperty.TypeKind.String;
                PartDataCustomType.AddProperty(Part_data_Description).Type = CustomProperty.TypeKind.String;
            }

            // Part item type
            ItemType partItemType = libDef.AddItemType(Part_ItemTypeName);
            {
                // The Part item type holds twelve properties, matching one for one the twelve
                // assignments in both AttachPartDataToPartCell overloads, which depend on every
                // one of these names existing.
                partItemType.AddProperty(Part_data_PartNo).Type = CustomProperty.TypeKind.String;
                partItemType.AddProperty(Part_data_Description).Type = CustomProperty.TypeKind.String;

                // Numeric properties are typed Double and given units: E dimension, DB_Width,
                // Length, preset, PipeDiameter and Width use millimetres, and Weight uses
                // kilograms.
                var dimenProp = partItemType.AddProperty(Part_data_E_dimension);
                dimenProp.Type = CustomProperty.TypeKind.Double;
                dimenProp.Units = new DgnECUnit(Part_data_E_dimension_Units);

                partItemType.AddProperty(Part_data_Material).Type = CustomProperty.TypeKind.String;

                var weightProp = partItemType.AddProperty(Part_data_Weight);
                weightProp.Type = CustomProperty.TypeKind.Double;
                weightProp.Units = new DgnECUnit("kg");

                partItemType.AddProperty(Part_data_OrderPartNo).Type = CustomProperty.TypeKind.String;
                partItemType.AddProperty(Part_data_Dimension).Type = CustomProperty.TypeKind.String;

                var DBwidthProp = partItemType.AddProperty(Part_data_DB_Width);
                DBwidthProp.Type = CustomProperty.TypeKind.Double;
                DBwidthProp.Units = new DgnECUnit("mm");

                var lengthProp = partItemType.AddProperty(Part_data_Length);
                lengthProp.Type = CustomProperty.TypeKind.Double;
                lengthProp.Units = new DgnECUnit("mm");

                var presetProp = partItemType.AddProperty(Part_data_preset);
                presetProp.Type = CustomProperty.TypeKind.Double;
                presetProp.Units = new DgnECUnit("mm");

                var pipeDiameterProp = partItemType.AddProperty(Part_data_PipeDiameter);
                pipeDiameterProp.Type = CustomProperty.TypeKind.Double;
                pipeDiameterProp.Units = new DgnECUnit("mm");

                var widthProp = partItemType.AddProperty(Part_data_Width);
                widthProp.Type = CustomProperty.TypeKind.Double;
                widthProp.Units = new DgnECUnit("mm");
            }

            // The Support item type gets nine properties, each with an empty default; the five
            // loads share the kN unit and the height uses millimetres.
            ItemType Supportitem = libDef.AddItemType(Support_ItemTypeName);
            {
                var hangerMarkpprop = Supportitem.AddProperty(Support_Hanger_Mark);
                hangerMarkpprop.DefaultValue=String.Empty;
                hangerMarkpprop.Type = CustomProperty.TypeKind.String;

                var LICADDrwNoprop = Supportitem.AddProperty(Support_LicadDrwNo);
                LICADDrwNoprop.DefaultValue = String.Empty;
                LICADDrwNoprop.Type = CustomProperty.TypeKind.String;

                var ColdLoadprop = Supportitem.AddProperty(Support_ColdLoad);
                ColdLoadprop.DefaultValue = String.Empty;
                ColdLoadprop.Type = CustomProperty.TypeKind.Double;
                ColdLoadprop.Units = new DgnECUnit(Support_Load_Units);

                var HotLoadprop = Supportitem.AddProperty(Support_HotLoad);
                HotLoadprop.DefaultValue = String.Empty;
                HotLoadprop.Type = CustomProperty.TypeKind.Double;
                HotLoadprop.Units = new DgnECUnit(Support_Load_Units);

                var HydroLoadprop = Supportitem.AddProperty(Support_HydroLoad);
                HydroLoadprop.DefaultValue = String.Empty;
                HydroLoadprop.Type = CustomProperty.TypeKind.Double;
                HydroLoadprop.Units = new DgnECUnit(Support_Load_Units);

                var InputLoadprop = Supportitem.AddProperty(Support_InputLoad);
                InputLoadprop.DefaultValue = String.Empty;
                InputLoadprop.Type = CustomProperty.TypeKind.Double;
                InputLoadprop.Units = new DgnECUnit(Support_Load_Units);

                var PresetLoadprop = Supportitem.AddProperty(Support_PresetLoad);
                PresetLoadprop.DefaultValue = String.Empty;
                PresetLoadprop.Type = CustomProperty.TypeKind.Double;
                PresetLoadprop.Units = new DgnECUnit(Support_Load_Units);

                var Heightprop = Supportitem.AddProperty(Support_Height);
                Heightprop.DefaultValue = String.Empty;
                Heightprop.Type = CustomProperty.TypeKind.Double;
                Heightprop.Units = new DgnECUnit("mm");

                // Part List can only be declared after PartDataCustomType exists, because it is an
                // array whose elements are that nested type; its values are then reached by access
                // strings such as "Part__x0020__List[0].OrderPartNo".
                var partListprop = Supportitem.AddProperty(Support_Part_List);
                partListprop.DefaultValue = String.Empty;
                partListprop.IsArray = true;
                partListprop.Type = CustomProperty.TypeKind.NestedCustomType;
                partListprop.CustomType = PartDataCustomType;
            }

            // Write stores the assembled definition in the design file, after which a later
            // DralavikLib access finds it by name instead of building it again.
            libDef.Write();
            return libDef;
        }

        /// <summary>
        /// Replaces every space and every dot with the same token "__x0020__", so "Support
        /// height_length" becomes "Support__x0020__height_length" and underscores are kept. The
        /// result contains neither character, so encoding an already encoded name returns it
        /// unchanged. Because dots are replaced too, apply this only to single names, never to a
        /// whole array access path whose dot separates element from member.
        /// </summary>
        private static string EncodeAccessString(string inStr)
        {
            return inStr.Replace(" ", "__x0020__").Replace(".", "__x0020__");
        }

        #endregion


        /// <summary>
        /// Applies the Part item type to the cell, fills all twelve properties from PartInfo, then
        /// writes. When ApplyCustomItem returns null the method returns without writing anything
        /// and without telling the caller.
        /// </summary>
        public static void AttachPartDataToPartCell(CellHeaderElement SupportCell, IPart PartInfo)
        {
            // An empty prefix addresses the item's top-level properties, unlike the array-element
            // prefix used for the Support part list.
            string Prefix = "";

            // Part_ItemTypeName is already encoded; encoding it again leaves "Part" unchanged.
            var PartItemType = DralavikLib.GetItemTypeByName(EncodeAccessString(Part_ItemTypeName));

            var hostApp = new CustomItemHost(SupportCell, false);
 
            var instance = hostApp.ApplyCustomItem(PartItemType);
            if (instance == null)
                return;

            instance[Prefix + Part_data_PartNo].StringValue = PartInfo.PartNo;
            instance[Prefix + Part_data_Description].StringValue = PartInfo.Description;
            instance[Prefix + Part_data_E_dimension].DoubleValue = PartInfo.E_Dim;
            instance[Prefix + Part_data_Material].StringValue = PartInfo.Material;
            instance[Prefix + Part_data_Weight].DoubleValue = PartInfo.Weight;
            instance[Prefix + Part_data_OrderPartNo].StringValue = PartInfo.OrderPartNo;
            instance[Prefix + Part_data_Dimension].StringValue = PartInfo.Dimension;
            instance[Prefix + Part_data_DB_Width].DoubleValue = PartInfo.DB_Width;
            instance[Prefix + Part_data_Length].DoubleValue = PartInfo.Length;
            instance[Prefix + Part_data_preset].DoubleValue = PartInfo.Preset;
            instance[Prefix + Part_data_PipeDiameter].DoubleValue = PartInfo.PipeDiameter;
            instance[Prefix + Part_data_Width].DoubleValue = PartInfo.Width;

            // Values set through the indexer stay on the in-memory instance until WriteChanges
            // stores them on the element.
            instance.WriteChanges();
        }

        /// <summary>
        /// Use this overload when only a part number is known. It applies the same Part item type,
        /// sets the number, sets the other text fields to empty strings and every numeric field to
        /// NaN, so none of them holds a value that looks measured.
        /// </summary>
        public static void AttachPartDataToPartCell(CellHeaderElement SupportCell, string PartNumer)
        {
            string Prefix = "";

            var PartItemType = DralavikLib.GetItemTypeByName(EncodeAccessString(Part_ItemTypeName));

            var hostApp = new CustomItemHost(SupportCell, false);

            var instance = hostApp.ApplyCustomItem(PartItemType);
            if (instance == null)
                return;

            instance[Prefix + Part_data_PartNo].StringValue = PartNumer;
            instance[Prefix + Part_data_Description].StringValue = "";
            instance[Prefix + Part_data_E_dimension].DoubleValue = Double.NaN;
            instance[Prefix + Part_data_Material].StringValue = "";
            instance[Prefix + Part_data_Weight].DoubleValue = Double.NaN;
            instance[Prefix + Part_data_OrderPartNo].StringValue = "";
            instance[Prefix + Part_data_Dimension].StringValue = "";
            instance[Prefix + Part_data_DB_Width].DoubleValue = Double.NaN;
            instance[Prefix + Part_data_Length].DoubleValue = Double.NaN;
            instance[Prefix + Part_data_preset].DoubleValue = Double.NaN;
            instance[Prefix + Part_data_PipeDiameter].DoubleValue = Double.NaN;
            instance[Prefix + Part_data_Width].DoubleValue = Double.NaN;

            instance.WriteChanges();
        }

        /// <summary>
        /// Attaches the Support item and copies the order part number and description of each
        /// linked part into the part list array, keeping the order of DralavikParts.
        /// </summary>
        internal static void AttachSupportDataToSupportCell(CellHeaderElement SupportCell, IEnumerable<Tuple<Solid, ConstructionPart>> DralavikParts, ISupport SupportData)
        {
            // Any exception inside, including an InvalidCastException when a linked object is not
            // an IPart, ends the method silently. Since WriteChanges comes last, a failure before
            // it leaves all the new values unwritten.
            try
            {
                var SupportItemType = DralavikLib.GetItemTypeByName(EncodeAccessString(Support_ItemTypeName));

                var hostApp = new CustomItemHost(SupportCell, false);

                var instance = hostApp.ApplyCustomItem(SupportItemType);
                if (instance == null)
                    return;


                // Eight scalar fields are copied from SupportData before the part list is filled.
                instance[Support_Hanger_Mark].StringValue = SupportData.HangerMarkNo;
                instance[Support_ColdLoad].DoubleValue = SupportData.ColdLoad;
                instance[Support_HotLoad].DoubleValue = SupportData.HotLoad;
                instance[Support_HydroLoad].DoubleValue = SupportData.HydroLoad;
                instance[Support_InputLoad].DoubleValue = SupportData.InputLoad;
                instance[Support_PresetLoad].DoubleValue = SupportData.PresetLoad;
                instance[Support_Height].DoubleValue = SupportData.Height;
                instance[Support_LicadDrwNo].StringValue = SupportData.LicadDrwNo;
                // Index into the Part List array; the lambda captures it and advances it once per
                // part, so array positions follow the order of DralavikParts.
                int i = 0;
                // The Solid in each tuple is ignored; only the construction part's LinkedObject,
                // cast to IPart, is read.
                DralavikParts.ToList().Select(LiPart => (IPart)LiPart.Item2.LinkedObject).ToList().ForEach(PartInfo =>
                {
                    // The prefix is built from names that are already encoded, so its bracket and
                    // dot stay access-string syntax. For the third part i is 2, and the full name
                    // becomes "Part__x0020__List[2].Description".
                    string Prefix = $"{Support_Part_List}[{i}].";
                    instance[Prefix + Part_data_OrderPartNo].StringValue = PartInfo.OrderPartNo;
                    instance[Prefix + Part_data_Description].StringValue = PartInfo.Description;
                    i++;
                });

                // One write stores the scalar fields and every array element together.
                instance.WriteChanges();

            }
            catch (Exception)
            {
                return;
            }
        }
    }
}
