// Stand-in for MicroStation's API (Bentley.DgnPlatformNET): only the members this product calls. Files, models,
// levels and colours are kept in lists; tools, redraws and notifications record what they were given.
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;

namespace Bentley.DgnPlatformNET
{
    public enum BentleyStatus
    {
        Success,
        Error
    }

    public class DgnFile
    {
        internal readonly List<DgnModel> Models = new List<DgnModel>();
        internal readonly List<DgnEC.ItemTypeLibrary> ItemTypeLibraries = new List<DgnEC.ItemTypeLibrary>();
        internal readonly List<Tuple<RgbColorDef, string>> Colors = new List<Tuple<RgbColorDef, string>>();
    }

    public class DgnModelRef
    {
        internal readonly FileLevelCache Levels = new FileLevelCache();

        public FileLevelCache GetLevelCache() => Levels;
    }

    public class DgnModel : DgnModelRef
    {
        internal readonly List<Element> Elements = new List<Element>();
        internal readonly ModelInfo Info;

        internal DgnModel(UnitDefinition masterUnit, double uorPerMaster) { Info = new ModelInfo(masterUnit, uorPerMaster); }

        public ModelInfo GetModelInfo() => Info;
    }

    public class ModelInfo
    {
        private readonly UnitDefinition masterUnit;

        internal ModelInfo(UnitDefinition masterUnit, double uorPerMaster) { this.masterUnit = masterUnit; UorPerMaster = uorPerMaster; }

        public UnitDefinition GetMasterUnit() => masterUnit;

        public double UorPerMaster { get; }
    }

    public enum UnitBase
    {
        Meter
    }

    public enum UnitSystem
    {
        Metric
    }

    /// <summary>A unit of numerator/denominator units per base unit.</summary>
    public class UnitDefinition
    {
        private readonly double numerator, denominator;

        /// <summary>
        /// The unit base, system and label are dropped, unlike MicroStation, which keeps them; only
        /// the numerator and denominator take part in conversions here.
        /// </summary>
        public UnitDefinition(UnitBase unitBase, UnitSystem system, double numerator, double denominator, string label)
        {
            this.numerator = numerator; this.denominator = denominator;
        }

        /// <summary>How many of this unit make one <paramref name="from"/>.</summary>
        public BentleyStatus GetConversionFactorFrom(out double factor, UnitDefinition from)
        {
            factor = (numerator / denominator) / (from.numerator / from.denominator);
            return BentleyStatus.Success;
        }
    }

    public struct LevelId
    {
        internal int Id;
    }

    public class LevelHandle
    {
        internal LevelHandle(string name, LevelId id, bool valid) { Name = name; LevelId = id; IsValid = valid; }

        public bool IsValid { get; }
        public string Name { get; }
        public LevelId LevelId { get; }
    }

    public class FileLevelCache
    {
        internal readonly List<LevelHandle> Levels = new List<LevelHandle>();

        internal FileLevelCache() { Add("Default"); }

        internal LevelHandle Add(string name)
        {
            var level = new LevelHandle(name, new LevelId { Id = Levels.Count + 1 }, true);
            Levels.Add(level);
            return level;
        }

        /// <summary>An invalid handle when no level has that name.</summary>
        public LevelHandle GetLevelByName(string name) =>
            Levels.FirstOrDefault(l => l.Name == name) ?? new LevelHandle(name, default(LevelId), false);
    }

    public class ElementPropertiesSetter : IDisposable
    {
        private LevelId? level;
        private uint? color;

        public void SetLevel(LevelId level) { this.level = level; }
        public void SetColor(uint color) { this.color = color; }

        public void Apply(Element element)
        {
            if (level.HasValue) element.Level = level.Value;
            if (color.HasValue) element.Color = color.Value;
        }

        public void Dispose() { }
    }

    public struct RgbColorDef
    {
        internal byte Red, Green, Blue;
        public RgbColorDef(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
    }

    public static class DgnColorMap
    {
        /// <summary>The index of the colour in the file's colour list, added when new.</summary>
        public static uint CreateElementColor(RgbColorDef color, string book, string name, DgnFile file)
        {
            var index = file.Colors.FindIndex(c => c.Item1.Equals(color) && c.Item2 == name);
            if (index < 0)
            {
                file.Colors.Add(Tuple.Create(color, name));
                index = file.Colors.Count - 1;
            }
            return (uint)index;
        }
    }

    public class TransformInfo
    {
        internal readonly DTransform3d Transform;
        public TransformInfo(DTransform3d transform) { Transform = transform; }
    }

    public static class DraftingElementSchema
    {
        /// <summary>
        /// The template is ignored, so no properties are copied from it, whereas MicroStation takes
        /// the new element's properties from the template.
        /// </summary>
        public static Element ToElement(DgnModel model, SolidPrimitive primitive, Element template) => new SolidElement(model, primitive);
    }

    /// <summary>A body: the solids united into it and the solids subtracted from it.</summary>
    public class SolidKernelEntity
    {
        internal readonly List<Element> United = new List<Element>();
        internal readonly List<Element> Subtracted = new List<Element>();
    }

    public static class Convert1
    {
        /// <summary>Only solids convert to a body.</summary>
        public static BentleyStatus ElementToBody(out SolidKernelEntity body, Element element, bool acceptSolids, bool acceptSheets, bool acceptWires)
        {
            body = null;
            if (!(element is SolidElement))
                return BentleyStatus.Error;
            body = new SolidKernelEntity();
            body.United.Add(element);
            return BentleyStatus.Success;
        }

        public static BentleyStatus BodyToElement(out Element element, SolidKernelEntity body, Element template, DgnModelRef modelRef)
        {
            element = new SolidElement(modelRef as DgnModel, body);
            return BentleyStatus.Success;
        }
    }

    public static class Modify
    {
        /// <summary>
        /// No geometry is combined: each tool's united and subtracted solids are only appended to
        /// the target's lists, whereas MicroStation computes a real Boolean union of the bodies.
        /// </summary>
        public static BentleyStatus BooleanUnion(ref SolidKernelEntity target, ref SolidKernelEntity[] tools, int count)
        {
            foreach (var tool in tools.Take(count))
            {
                target.United.AddRange(tool.United);
                target.Subtracted.AddRange(tool.Subtracted);
            }
            return BentleyStatus.Success;
        }

        /// <summary>
        /// Only appends each tool's united solids to the target's subtracted list, whereas
        /// MicroStation cuts the tool bodies out of the target's geometry.
        /// </summary>
        public static BentleyStatus BooleanSubtract(ref SolidKernelEntity target, ref SolidKernelEntity[] tools, int count)
        {
            foreach (var tool in tools.Take(count))
                target.Subtracted.AddRange(tool.United);
            return BentleyStatus.Success;
        }
    }

    public class Viewport
    {
    }

    public enum DgnDrawMode
    {
        TempDraw
    }

    public enum DrawPurpose
    {
        ForceRedraw = 0,
        ConstructionModify = 1
    }

    /// <summary>Draws elements temporarily; the stand-in records the elements of the views' last frame.</summary>
    public class RedrawElems
    {
        internal Viewport Viewport;
        internal static readonly List<Element> Drawn = new List<Element>();

        public RedrawElems() { Drawn.Clear(); }

        public void SetDynamicsViewsFromActiveViewSet(Viewport viewport) { Viewport = viewport; }
        public DgnDrawMode DrawMode { get; set; }
        public DrawPurpose DrawPurpose { get; set; }
        public void DoRedraw(Element element) { Drawn.Add(element); }
    }

    public class DgnButtonEvent
    {
        internal DgnButtonEvent(DPoint3d point) { Point = point; }
        public DPoint3d Point { get; }
    }

    /// <summary>A tool the user drives with data and reset buttons; the installed tool is the active one.</summary>
    public abstract class DgnPrimitiveTool : IDisposable
    {
        internal static DgnPrimitiveTool Active;
        internal bool InDynamics;

        protected DgnPrimitiveTool(int toolName, int toolPrompt) { }

        public void InstallTool()
        {
            Active?.ExitTool();
            Active = this;
            OnPostInstall();
        }

        public void BeginDynamics() { InDynamics = true; }

        protected virtual void OnPostInstall() { }

        protected virtual void ExitTool()
        {
            InDynamics = false;
            if (Active == this) Active = null;
        }

        protected virtual bool OnDataButton(DgnButtonEvent ev) => false;
        protected virtual bool OnResetButton(DgnButtonEvent ev) => false;
        protected virtual void OnRestartTool() { }
        protected virtual void OnDynamicFrame(DgnButtonEvent ev) { }

        /// <summary>What the host does on a data button, a reset button and a cursor move.</summary>
        internal bool DataButton(DPoint3d point) => OnDataButton(new DgnButtonEvent(point));
        internal bool ResetButton(DPoint3d point) => OnResetButton(new DgnButtonEvent(point));
        internal void DynamicFrame(DPoint3d point) => OnDynamicFrame(new DgnButtonEvent(point));

        protected virtual void Dispose(bool disposing) { }

        /// <summary>A disposed tool is no longer installed.</summary>
        public void Dispose()
        {
            Dispose(true);
            if (Active == this) Active = null;
        }
    }

    public enum OutputMessagePriority
    {
        Error,
        Info,
        Information = Info
    }

    [Flags]
    public enum NotifyTextAttributes
    {
        None = 0
    }

    public enum OutputMessageAlert
    {
        Balloon,
        Dialog
    }

    public class NotifyMessageDetails
    {
        internal readonly OutputMessagePriority Priority;
        internal readonly string Brief, Detailed;
        internal readonly OutputMessageAlert Alert;

        public NotifyMessageDetails(OutputMessagePriority priority, string brief, string detailed, NotifyTextAttributes attributes, OutputMessageAlert alert)
        {
            Priority = priority; Brief = brief; Detailed = detailed; Alert = alert;
        }
    }

    /// <summary>The stand-in keeps every prompt, message and message box in order.</summary>
    public static class NotificationManager
    {
        public enum MessageBoxType
        {
            OkCancel
        }

        public enum MessageBoxIconType
        {
            Information,
            Warning,
            Critical
        }

        internal static readonly List<string> Prompts = new List<string>();
        internal static readonly List<NotifyMessageDetails> Messages = new List<NotifyMessageDetails>();
        internal static readonly List<string> MessageBoxes = new List<string>();

        public static void OutputPrompt(string prompt) { Prompts.Add(prompt); }
        public static void OutputMessage(NotifyMessageDetails message) { Messages.Add(message); }
        /// <summary>
        /// Only records the message text, whereas MicroStation shows a message box that waits for
        /// the user to answer.
        /// </summary>
        public static void OpenMessageBox(MessageBoxType type, string message, MessageBoxIconType icon) { MessageBoxes.Add(message); }
    }
}

namespace DgnPlatformNET
{
    /// <summary>Names a key-in on its handler; the host registers key-ins from the add-in's key-in table.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class FunctionAttribute : Attribute
    {
        public FunctionAttribute(string keyin) { Keyin = keyin; }

        internal string Keyin { get; }
        public string DisplayName { get; set; }
        public string LocalizeID { get; set; }
        public int MinArgs { get; set; }
        public int MaxArgs { get; set; }
    }
}
