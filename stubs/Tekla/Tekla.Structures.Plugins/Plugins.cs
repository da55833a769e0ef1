// Stand-in for the Tekla Structures Open API (assembly Tekla.Structures.Plugins): only the members this repo calls.
using System;
using System.Collections.Generic;

namespace Tekla.Structures.Plugins
{
    /// <summary>A model plug-in: the host asks it for its input, then runs it with that input.</summary>
    public abstract class PluginBase
    {
        public class InputDefinition
        {
        }

        public abstract List<InputDefinition> DefineInput();

        public abstract bool Run(List<InputDefinition> Input);
    }

    /// <summary>Names the plug-in; a component with this name runs it.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public string Name { get; }

        public PluginAttribute(string name) { Name = name; }
    }

    /// <summary>Full type name of the plug-in's dialog window.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginUserInterfaceAttribute : Attribute
    {
        public string Description { get; }

        public PluginUserInterfaceAttribute(string description) { Description = description; }
    }

    /// <summary>Names the component attribute that fills the field of the plug-in's data class.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StructuresFieldAttribute : Attribute
    {
        public string AttributeName { get; }

        public StructuresFieldAttribute(string attributeName) { AttributeName = attributeName; }
    }
}
