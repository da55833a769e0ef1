// Stand-in for the Smart 3D API (CommonMiddle.dll, Ingr.SP3D.Common.Middle): the attributes, inputs and outputs
// with which a symbol class declares itself to the host.
using System;
using System.Collections.Generic;

namespace Ingr.SP3D.Common.Middle
{
    public enum CacheOptionType { Cached, NonCached }

    public enum AspectID { SimplePhysical }

    public enum ToDoMessageTypes { ToDoMessageError, ToDoMessageWarning }

    [AttributeUsage(AttributeTargets.Class)]
    public class CacheOptionAttribute : Attribute
    {
        public CacheOptionAttribute(CacheOptionType option) { Option = option; }
        public CacheOptionType Option { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SymbolVersionAttribute : Attribute
    {
        public SymbolVersionAttribute(string version) { Version = version; }
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class VariableOutputsAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class AspectAttribute : Attribute
    {
        public AspectAttribute(string name, string description, AspectID id) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SymbolOutputAttribute : Attribute
    {
        public SymbolOutputAttribute(string name, string description) { Name = name; }
        public string Name { get; }
    }

    /// <summary>A symbol input: attribute on a field and, filled by the host, the field's value.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public abstract class Input : Attribute
    {
        protected Input(int index, string name) { Index = index; Name = name; }
        public int Index { get; }
        public string Name { get; }
        public abstract void SetValue(object value);
    }

    public class InputDouble : Input
    {
        public InputDouble(int index, string name, string description, double defaultValue, bool optional) : base(index, name)
            => Value = defaultValue;
        public double Value { get; set; }
        public override void SetValue(object value) => Value = Convert.ToDouble(value);
    }

    public class InputCatalogPart : Input
    {
        public InputCatalogPart(int index) : base(index, "CatalogPart") { }
        public object Value { get; set; }
        public override void SetValue(object value) => Value = value;
    }

    public class InputString : Input
    {
        public InputString(int index, string name, string description, string defaultValue) : base(index, name)
            => Value = defaultValue;
        public string Value { get; set; }
        public override void SetValue(object value) => Value = value as string;
    }

    public class AspectDefinition
    {
        public Dictionary<string, object> Outputs { get; } = new Dictionary<string, object>();
    }

    public class ToDoListMessage
    {
        public ToDoListMessage(ToDoMessageTypes type, string text) { Type = type; Text = text; }
        public ToDoMessageTypes Type { get; }
        public string Text { get; }
    }
}
