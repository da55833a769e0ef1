// Stand-in for AutoCAD's API (Autodesk.AutoCAD.Runtime): only the members this product calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    public class DisposableWrapper : IDisposable
    {
        public bool IsDisposed { get; private set; }
        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            DeleteUnmanagedObject();
        }
        protected virtual void DeleteUnmanagedObject() { }
    }

    public class RXObject : DisposableWrapper
    {
        public static RXClass GetClass(Type type) => RXClass.GetClass(type);
    }

    /// <summary>Run-time class of a managed type; the name follows the host's prefixes (AcDb…, AcPpDb3d…).</summary>
    public class RXClass : RXObject
    {
        private static readonly Dictionary<Type, RXClass> classes = new Dictionary<Type, RXClass>();
        private readonly Type type;
        private RXClass(Type type)
        {
            this.type = type;
            Name = type.Namespace switch
            {
                "Autodesk.AutoCAD.DatabaseServices" => "AcDb" + type.Name,
                "Autodesk.ProcessPower.PnP3dObjects" => "AcPpDb3d" + type.Name,
                _ => type.FullName,
            };
        }
        /// <summary>
        /// Name and the DxfName below are built from the managed type's namespace and name, whereas
        /// AutoCAD reports the registered class's own names, so a BlockReference gets
        /// BLOCKREFERENCE here but INSERT in AutoCAD.
        /// </summary>
        public string Name { get; }
        /// <summary>Entity type name used by selection filters (LINE, ACPPPIPE, …).</summary>
        public string DxfName => (type.Namespace == "Autodesk.ProcessPower.PnP3dObjects" ? "ACPP" : "") + type.Name.ToUpperInvariant();
        public bool IsDerivedFrom(RXClass other) => other != null && other.type.IsAssignableFrom(type);
        public new static RXClass GetClass(Type type)
        {
            lock (classes)
            {
                if (!classes.TryGetValue(type, out var c)) classes[type] = c = new RXClass(type);
                return c;
            }
        }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [Flags]
    public enum CommandFlags { Modal = 0, Transparent = 1, UsePickSet = 2 }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string groupName, string globalName, CommandFlags flags)
        {
            GroupName = groupName; GlobalName = globalName; Flags = flags;
        }
        public string GroupName { get; }
        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }

    public enum ErrorStatus { OK = 0, NotApplicable = 3, InvalidInput = 4 }

    /// <summary>Named services of the host; a module registers its service name when it is loaded.</summary>
    public class Dictionary : IEnumerable
    {
        private readonly Hashtable entries = new Hashtable();
        public object At(string name) => entries[name];
        internal void Set(string name, object value) => entries[name] = value;
        public IEnumerator GetEnumerator() => entries.GetEnumerator();
    }

    public class DynamicLinker
    {
        /// <summary>The host's own hidden-line module registers its service; any other module must exist beside the host.</summary>
        public void LoadModule(string fileName, bool printIt, bool asCmd)
        {
            // Nothing is loaded into the process here, and printIt and asCmd are ignored; the call
            // only records a service entry, whereas AutoCAD loads the module, which then registers
            // its own services.
            if (System.Text.RegularExpressions.Regex.IsMatch(fileName, @"^AsdkHlrApi\d+\.dbx$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                SystemObjects.ServiceDictionary.Set("ASDK_HLR_API_SERVICES", fileName);
                return;
            }
            var path = System.IO.Path.IsPathRooted(fileName) ? fileName : System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            if (!System.IO.File.Exists(path)) throw new System.IO.FileNotFoundException("module not found", fileName);
            SystemObjects.ServiceDictionary.Set(System.IO.Path.GetFileName(fileName), path);
        }
    }

    public static class SystemObjects
    {
        public static Dictionary ServiceDictionary { get; } = new Dictionary();
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }
}
