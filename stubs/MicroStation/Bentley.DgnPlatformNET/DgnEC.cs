// Stand-in for MicroStation's API (Bentley.DgnPlatformNET.DgnEC): only the members this product calls. Item-type
// libraries are kept in the file once written; an item instance keeps its property values on the element.
using System.Collections.Generic;
using System.Linq;
using Bentley.DgnPlatformNET.Elements;
using Bentley.ECObjects.Instance;

namespace Bentley.DgnPlatformNET.DgnEC
{
    public class ItemTypeLibrary
    {
        private readonly DgnFile file;
        internal readonly string Name;
        internal readonly List<CustomPropertyType> CustomTypes = new List<CustomPropertyType>();
        internal readonly List<ItemType> ItemTypes = new List<ItemType>();

        private ItemTypeLibrary(string name, DgnFile file) { Name = name; this.file = file; }

        public static ItemTypeLibrary FindByName(string name, DgnFile file) => file.ItemTypeLibraries.FirstOrDefault(l => l.Name == name);

        public static ItemTypeLibrary Create(string name, DgnFile file) => new ItemTypeLibrary(name, file);

        public CustomPropertyType AddCustomType(string name)
        {
            var type = new CustomPropertyType(name);
            CustomTypes.Add(type);
            return type;
        }

        public ItemType AddItemType(string name)
        {
            var type = new ItemType(name);
            ItemTypes.Add(type);
            return type;
        }

        public ItemType GetItemTypeByName(string name) => ItemTypes.FirstOrDefault(t => t.Name == name);

        /// <summary>
        /// Write only adds the library, once, to the file's in-memory list, whereas MicroStation
        /// writes the library into the DGN file.
        /// </summary>
        public void Write()
        {
            if (!file.ItemTypeLibraries.Contains(this))
                file.ItemTypeLibraries.Add(this);
        }
    }

    public class CustomPropertyType
    {
        internal readonly string Name;
        internal readonly List<CustomProperty> Properties = new List<CustomProperty>();

        internal CustomPropertyType(string name) { Name = name; }

        public CustomProperty AddProperty(string name)
        {
            var property = new CustomProperty(name);
            Properties.Add(property);
            return property;
        }
    }

    public class ItemType : CustomPropertyType
    {
        internal ItemType(string name) : base(name) { }
    }

    public class CustomProperty
    {
        public enum TypeKind
        {
            String,
            Double,
            NestedCustomType
        }

        internal readonly string Name;

        internal CustomProperty(string name) { Name = name; }

        public TypeKind Type { get; set; }
        public DgnECUnit Units { get; set; }
        public object DefaultValue { get; set; }
        public bool IsArray { get; set; }
        public CustomPropertyType CustomType { get; set; }
    }

    public class DgnECUnit
    {
        internal readonly string Name;
        public DgnECUnit(string name) { Name = name; }
    }

    public class CustomItemHost
    {
        private readonly Element element;

        public CustomItemHost(Element element, bool scheduleItems) { this.element = element; }

        /// <summary>Null when no item type is given.</summary>
        public ItemInstance ApplyCustomItem(ItemType itemType) => itemType == null ? null : new ItemInstance(itemType, element);
    }

    /// <summary>
    /// The values of one item on one element. A name is a property of the item type, or an entry
    /// "Array[i].Nested" of an array property of a nested custom type.
    /// </summary>
    public class ItemInstance
    {
        internal readonly ItemType ItemType;
        private readonly Element element;
        internal readonly Dictionary<string, PropertyValue> Values = new Dictionary<string, PropertyValue>();

        internal ItemInstance(ItemType itemType, Element element) { ItemType = itemType; this.element = element; }

        public PropertyValue this[string accessString]
        {
            get
            {
                if (Values.TryGetValue(accessString, out var value))
                    return value;
                var parts = accessString.Split('[', ']', '.');
                var property = ItemType.Properties.FirstOrDefault(p => p.Name == parts[0]);
                if (property == null)
                    return null;
                if (parts.Length > 1 && !(property.IsArray && property.CustomType != null && property.CustomType.Properties.Any(p => p.Name == parts[parts.Length - 1])))
                    return null;
                value = new PropertyValue();
                Values.Add(accessString, value);
                return value;
            }
        }

        /// <summary>
        /// Only replaces any earlier instance of the same item type in the element's item list,
        /// whereas MicroStation writes the instance's values to the element in the file.
        /// </summary>
        public void WriteChanges()
        {
            element.Items.RemoveAll(i => i.ItemType == ItemType);
            element.Items.Add(this);
        }
    }
}
