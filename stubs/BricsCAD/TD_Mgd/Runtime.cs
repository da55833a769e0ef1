// Stand-in for BricsCAD's .NET API (Teigha.Runtime): only the members the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("BrxMgd")]

namespace Teigha.Runtime
{
  [Flags]
  public enum CommandFlags
  {
    Modal = 0,
    UsePickSet = 0x2,
    InProgress = 0x400,
    WsNeeded = 0x10000,
    NoUndoMarker = 0x1000000,
  }

  [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
  public sealed class CommandMethodAttribute : Attribute
  {
    public CommandMethodAttribute(string globalName, CommandFlags flags) : this(null, globalName, flags) { }

    public CommandMethodAttribute(string groupName, string globalName, CommandFlags flags)
    {
      GroupName = groupName;
      GlobalName = globalName;
      Flags = flags;
    }

    public string GroupName { get; }
    public string GlobalName { get; }
    public CommandFlags Flags { get; }
  }

  [AttributeUsage(AttributeTargets.Assembly)]
  public sealed class ExtensionApplicationAttribute : Attribute
  {
    public ExtensionApplicationAttribute(Type type) { Type = type; }

    public Type Type { get; }
  }

  public interface IExtensionApplication
  {
    void Initialize();
    void Terminate();
  }

  public enum ErrorStatus { OK = 0, InvalidInput = 3 }

  /// <summary>The runtime class of an object: the .NET type it stands for.</summary>
  public class RXClass
  {
    private static readonly Dictionary<Type, RXClass> classes = new Dictionary<Type, RXClass>();

    private RXClass(Type type) { Type = type; }

    internal Type Type { get; }

    public string Name => Type.Name;

    /// <summary>The name in DXF, which selection filters compare: INSERT for a block reference.</summary>
    internal string DxfName => Type.Name switch { "BlockReference" => "INSERT", "DBPoint" => "POINT", "DBText" => "TEXT", "Solid3d" => "3DSOLID",
      "AttributeDefinition" => "ATTDEF", "Polyline3d" => "POLYLINE", _ => Type.Name.ToUpperInvariant() };

    internal static RXClass Of(Type type)
    {
      lock (classes)
      {
        if (!classes.TryGetValue(type, out var c)) classes[type] = c = new RXClass(type);
        return c;
      }
    }

    public bool IsDerivedFrom(RXClass other) => other != null && other.Type.IsAssignableFrom(Type);

    public override string ToString() => Name;
  }

  public abstract class RXObject : IDisposable
  {
    public static RXClass GetClass(Type type) => RXClass.Of(type);

    public virtual object Clone() => MemberwiseClone();

    public virtual void Dispose() { }
  }

  public static class SystemObjects
  {
    /// <summary>Services registered in the host, by name.</summary>
    public static IDictionary ServiceDictionary { get; } = new Hashtable();
  }

  public class ProgressMeter : IDisposable
  {
    private int limit, position;
    private string caption;

    public void SetLimit(int max) => limit = max;

    /// <summary>
    /// Start and Stop only write to the console, and MeterProgress only counts, whereas the host
    /// shows a progress meter in its status bar.
    /// </summary>
    public void Start(string displayString) { caption = displayString; position = 0; Console.WriteLine(caption); }

    public void MeterProgress() => position++;

    public void Stop() => Console.WriteLine($"{caption} {position}/{limit}");

    public void Dispose() { }
  }
}
