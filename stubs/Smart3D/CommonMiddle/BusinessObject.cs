// Stand-in for the Smart 3D API (CommonMiddle.dll, Ingr.SP3D.Common.Middle): business objects with a property bag
// keyed by (interface, property) and named relationships. Only the members the DRALAVIK code calls, plus the
// constructors a host uses to fill a model.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Ingr.SP3D.Common.Middle
{
    public class BusinessObject
    {
        private readonly List<PropertyValue> properties = new List<PropertyValue>();
        private readonly List<RelationCollection> relationships = new List<RelationCollection>();
        private readonly List<string> interfaces = new List<string>();

        /// <summary>The held value of the property, or null when the object has none.</summary>
        public PropertyValue GetPropertyValue(string interfaceName, string propertyName)
            => properties.FirstOrDefault(p => p.PropertyInfo.InterfaceInfo.Name == interfaceName && p.PropertyInfo.Name == propertyName);

        /// <summary>Stores the value object, replacing the one held under the same interface and property.</summary>
        public void SetPropertyValue(PropertyValue value)
        {
            var held = GetPropertyValue(value.PropertyInfo.InterfaceInfo.Name, value.PropertyInfo.Name);
            if (held != null)
                properties[properties.IndexOf(held)] = value;
            else
                properties.Add(value);
        }

        public void SetPropertyValue(double value, string interfaceName, string propertyName)
        {
            if (GetPropertyValue(interfaceName, propertyName) is PropertyValueDouble held)
                held.PropValue = value;
            else
                SetPropertyValue(new PropertyValueDouble(interfaceName, propertyName, value));
        }

        public void SetPropertyValue(string value, string interfaceName, string propertyName)
        {
            if (GetPropertyValue(interfaceName, propertyName) is PropertyValueString held)
                held.PropValue = value;
            else
                SetPropertyValue(new PropertyValueString(interfaceName, propertyName, value));
        }

        public IEnumerable<PropertyValue> GetAllProperties() => properties.ToList();

        /// <summary>True when the object holds a property of the interface or was given the interface alone.</summary>
        public bool SupportsInterface(string interfaceName)
            => interfaces.Contains(interfaceName) || properties.Any(p => p.PropertyInfo.InterfaceInfo.Name == interfaceName);

        /// <summary>
        /// The stub decides interface support only from names given here or from interfaces of held
        /// properties, whereas Smart 3D answers SupportsInterface from the object's class metadata.
        /// </summary>
        public void AddInterface(string interfaceName) => interfaces.Add(interfaceName);

        public IEnumerable<RelationCollection> Relationships => relationships;

        /// <summary>The relationship of the name whose targets play the role, or null.</summary>
        public RelationCollection GetRelationship(string relationshipName, string role)
            => relationships.FirstOrDefault(r => r.RelationshipInfo.Name == relationshipName && (r.Role == null || r.Role == role));

        internal void AddRelationship(RelationCollection relation) => relationships.Add(relation);
    }

    public class RelationshipInfo
    {
        public RelationshipInfo(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>A named relationship from its source object to its targets; it joins the source's relationships.</summary>
    public class RelationCollection
    {
        public RelationCollection(string name, string role, BusinessObject source, params BusinessObject[] targets)
        {
            RelationshipInfo = new RelationshipInfo(name);
            Role = role;
            Source = source;
            TargetObjects = new ReadOnlyCollection<BusinessObject>(targets.ToList());
            source.AddRelationship(this);
        }

        public RelationshipInfo RelationshipInfo { get; }
        internal string Role { get; }
        public BusinessObject Source { get; }
        public ReadOnlyCollection<BusinessObject> TargetObjects { get; }
    }

    public enum SP3DPropType { PTDouble, PTCodelist, PTInteger, PTString, PTBool, PTShort, PTFloat, PTDate }

    public class InterfaceInfo
    {
        public InterfaceInfo(string name) { Name = name; }
        public string Name { get; }
    }

    public class PropertyInfo
    {
        public PropertyInfo(string interfaceName, string name, SP3DPropType type)
        {
            InterfaceInfo = new InterfaceInfo(interfaceName);
            Name = name;
            PropertyType = type;
        }
        public InterfaceInfo InterfaceInfo { get; }
        public string Name { get; }
        public SP3DPropType PropertyType { get; }
    }

    public abstract class PropertyValue
    {
        protected PropertyValue(string interfaceName, string propertyName, SP3DPropType type)
            => PropertyInfo = new PropertyInfo(interfaceName, propertyName, type);
        public PropertyInfo PropertyInfo { get; }
    }

    public class PropertyValueDouble : PropertyValue
    {
        public PropertyValueDouble(string iface, string prop, double? value) : base(iface, prop, SP3DPropType.PTDouble) { PropValue = value; }
        public double? PropValue { get; set; }
    }

    public class PropertyValueString : PropertyValue
    {
        public PropertyValueString(string iface, string prop, string value) : base(iface, prop, SP3DPropType.PTString) { PropValue = value; }
        public string PropValue { get; set; }
    }

    public class PropertyValueInt : PropertyValue
    {
        public PropertyValueInt(string iface, string prop, int? value) : base(iface, prop, SP3DPropType.PTInteger) { PropValue = value; }
        public int? PropValue { get; set; }
    }

    public class PropertyValueCodelist : PropertyValue
    {
        public PropertyValueCodelist(string iface, string prop, int value) : base(iface, prop, SP3DPropType.PTCodelist) { PropValue = value; }
        public int PropValue { get; set; }
    }

    public class PropertyValueBoolean : PropertyValue
    {
        public PropertyValueBoolean(string iface, string prop, bool? value) : base(iface, prop, SP3DPropType.PTBool) { PropValue = value; }
        public bool? PropValue { get; set; }
    }

    public class PropertyValueShort : PropertyValue
    {
        public PropertyValueShort(string iface, string prop, short? value) : base(iface, prop, SP3DPropType.PTShort) { PropValue = value; }
        public short? PropValue { get; set; }
    }

    public class PropertyValueFloat : PropertyValue
    {
        public PropertyValueFloat(string iface, string prop, float? value) : base(iface, prop, SP3DPropType.PTFloat) { PropValue = value; }
        public float? PropValue { get; set; }
    }

    public class PropertyValueDateTime : PropertyValue
    {
        public PropertyValueDateTime(string iface, string prop, DateTime? value) : base(iface, prop, SP3DPropType.PTDate) { PropValue = value; }
        public DateTime? PropValue { get; set; }
    }

    /// <summary>A connection to one database (model or catalog): its objects and its filter folders.</summary>
    public class SP3DConnection
    {
        public Collection<BusinessObject> Objects { get; } = new Collection<BusinessObject>();
        public Collection<FilterFolder> Folders { get; } = new Collection<FilterFolder>();
    }

    public class FilterFolder
    {
        public FilterFolder(string name) { Name = name; }
        public string Name { get; }
        public Collection<FilterFolder> ChildFolders { get; } = new Collection<FilterFolder>();
        public Collection<FilterBase> ChildFilters { get; } = new Collection<FilterBase>();
    }

    /// <summary>A stored filter: a name and the objects of a connection that it selects.</summary>
    public class FilterBase
    {
        private readonly SP3DConnection connection;
        private readonly Func<BusinessObject, bool> selects;

        public FilterBase(string name, SP3DConnection connection, Func<BusinessObject, bool> selects)
        {
            Name = name;
            this.connection = connection;
            this.selects = selects;
        }

        public string Name { get; }

        public ReadOnlyCollection<BusinessObject> Apply()
            => new ReadOnlyCollection<BusinessObject>(connection.Objects.Where(selects).ToList());
    }

    public class CmnException : Exception
    {
        public CmnException(string message) : base(message) { }
        public CmnException(string message, Exception inner) : base(message, inner) { }
    }
}
