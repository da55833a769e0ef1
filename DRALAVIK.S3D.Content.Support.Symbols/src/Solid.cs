/*
 * Holds one named, typed piece of symbol geometry: an optional Geometry3d element, an untyped
 * geometry data object, a construction name and a color string. Type, Name and GeometryData are
 * set only by the constructor. Element, ConstructionName and Color stay settable, and setting
 * Color also runs the ApplyColor hook.
 */
using System.Runtime.CompilerServices;

using Ingr.SP3D.Common.Middle;

namespace DRALAVIK.S3D.Content.Support.Symbols.Geometry;

public class Solid
{
    private string fConstructionName = string.Empty;
    private string fColor            = string.Empty;

    #region  >Properties<
    public object GeometryData { get; private set; }
    public string Type         { get; private set; }
    public string Name         { get; private set; }
    public Geometry3d Element { get; set; }

    public string ConstructionName
    {
        get => this.fConstructionName;
        set => this.fConstructionName = value;
    }

    public string Color
    {
        get => this.fColor;
        set
        {
            this.fColor = value;
            // The field is stored first, so an override of ApplyColor reads the new color. The
            // base hook does nothing.
            this.ApplyColor();
        }
    }

    #endregion  >Properties<

    protected virtual void ApplyColor() { }
    private Solid() {}

    public Solid(string type, string name, Geometry3d graphic = null, object GeometryData = null)
    {
        this.Type    = type;
        this.Name    = name;
        this.Element = graphic;
        this.GeometryData = GeometryData;
    }

    public override string ToString() =>
        $"Solid/{this.Type}({this.Name}:\nColor={this.fColor}\nGeometryData={this.GeometryData})";

    /// <summary>
    /// Returns the calling member's name, filled in at the call site through CallerMemberName.
    /// </summary>
    private static string CurrentMethodName([CallerMemberName] string methodName = "")
    {
        return methodName;
    }
}
