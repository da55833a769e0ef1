// Stand-in for AutoCAD's API (Autodesk.AutoCAD.EditorInput): only the members this product calls. The command
// line is text: prompts and messages go to Output, the user's answers (words, points "x,y,z", object handles)
// are read line by line from Input; the end of input cancels.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { None = 5000, Modeless = 5027, Other = 5028, OK = 5100, Keyword = -5005, Cancel = -5002, Error = -5001 }
    public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }
    [Flags]
    public enum UserInputControls { Accept3dCoordinates = 128, NoZeroResponseAccepted = 2, NoNegativeResponseAccepted = 4, NullResponseAccepted = 32 }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult) { Status = status; StringResult = stringResult; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
    }
    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value, string keyword = null) : base(status, keyword) { Value = value; }
        public Point3d Value { get; }
    }
    public class SelectionSet
    {
        private readonly ObjectId[] ids;
        internal SelectionSet(ObjectId[] ids) { this.ids = ids; }
        public int Count => ids.Length;
        public ObjectId[] GetObjectIds() => (ObjectId[])ids.Clone();
    }
    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }
    public class SelectionFilter
    {
        public SelectionFilter(TypedValue[] value) { Values = value ?? new TypedValue[0]; }
        internal TypedValue[] Values { get; }
        /// <summary>
        /// Only group code 0 entries are checked, each by an exact, case-insensitive match of the
        /// DXF name, and other codes are ignored; wildcards or comma lists such as LINE,ARC, which
        /// AutoCAD accepts, never match here.
        /// </summary>
        internal bool Accepts(DBObject o) => Values.Where(v => v.TypeCode == (short)DxfCode.Start)
            .All(v => string.Equals(o.GetRXClass().DxfName, v.Value as string, StringComparison.OrdinalIgnoreCase));
    }

    public class KeywordCollection : List<string>
    {
        public string Default { get; set; }
        /// <summary>
        /// showNoDefault is ignored and the default keyword is never shown, unlike AutoCAD, which
        /// shows it in angle brackets.
        /// </summary>
        public string GetDisplayString(bool showNoDefault) => Count == 0 ? string.Empty : " [" + string.Join("/", this) + "]";
        internal string Match(string input) => this.FirstOrDefault(k => k.Equals(input, StringComparison.OrdinalIgnoreCase));
    }

    public class PromptOptions
    {
        public PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }
    public class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
    }
    public class SelectionTextInputEventArgs : EventArgs
    {
        public SelectionTextInputEventArgs(string input) { Input = input; }
        public string Input { get; }
    }
    public delegate void SelectionTextInputEventHandler(object sender, SelectionTextInputEventArgs e);
    public class PromptSelectionOptions
    {
        public bool SingleOnly { get; set; }
        public string MessageForAdding { get; set; } = string.Empty;
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public event SelectionTextInputEventHandler KeywordInput;
        internal void OnKeyword(string keyword) => KeywordInput?.Invoke(this, new SelectionTextInputEventArgs(keyword));
    }

    public class JigPromptOptions
    {
        public JigPromptOptions() { }
        public JigPromptOptions(string message) { Message = message; }
        public string Message { get; set; } = string.Empty;
        /// <summary>
        /// Stored but never read, so zero, negative and empty answers are not handled as these
        /// flags ask in AutoCAD.
        /// </summary>
        public UserInputControls UserInputControls { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }
    public class JigPromptPointOptions : JigPromptOptions
    {
        public JigPromptPointOptions() { }
        public JigPromptPointOptions(string message) : base(message) { }
    }

    public class JigPrompts
    {
        private readonly Editor editor;
        internal JigPrompts(Editor editor) { this.editor = editor; }
        internal PromptPointResult Last { get; private set; }
        public PromptPointResult AcquirePoint(JigPromptPointOptions options) => Last = editor.ReadPoint(options.Message, options.Keywords);
    }

    public abstract class Jig
    {
        internal abstract SamplerStatus RunSampler(JigPrompts prompts);
        internal abstract void RunUpdate();
    }
    public abstract class DrawJig : Jig
    {
        protected abstract SamplerStatus Sampler(JigPrompts prompts);
        protected abstract bool WorldDraw(WorldDraw draw);
        internal override SamplerStatus RunSampler(JigPrompts prompts) => Sampler(prompts);
        internal override void RunUpdate() => WorldDraw(new WorldDraw());
    }
    public abstract class EntityJig : Jig
    {
        protected EntityJig(Entity entity) { Entity = entity; }
        protected Entity Entity { get; }
        protected abstract SamplerStatus Sampler(JigPrompts prompts);
        protected abstract bool Update();
        internal override SamplerStatus RunSampler(JigPrompts prompts) => Sampler(prompts);
        internal override void RunUpdate() => Update();
    }

    public class InputPointContext
    {
        internal InputPointContext(Point3d point) { ComputedPoint = ObjectSnappedPoint = point; }
        /// <summary>
        /// Always true here, and the snapped point is the computed one, whereas in AutoCAD there
        /// may be no computed point and object snap can move it.
        /// </summary>
        public bool PointComputed => true;
        public Point3d ComputedPoint { get; }
        public Point3d ObjectSnappedPoint { get; }
    }
    public class PointMonitorEventArgs : EventArgs
    {
        public PointMonitorEventArgs(InputPointContext context) { Context = context; }
        public InputPointContext Context { get; }
        public string ToolTipText { get; private set; } = string.Empty;
        public void AppendToolTipText(string value) => ToolTipText += value;
    }
    public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);

    public class Editor
    {
        private readonly List<ObjectId> pickFirst = new List<ObjectId>();
        internal Editor(Document document) { Document = document; }
        public Document Document { get; }
        /// <summary>Where the user's answers come from (the console unless the host sets another reader).</summary>
        public static TextReader Input { get; set; } = Console.In;
        public static TextWriter Output { get; set; } = Console.Out;
        public ObjectId ActiveViewportId => ((ViewportTable)Document.Database.ViewportTableId.GetObject(OpenMode.ForRead))["*Active"];
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;
        public event PointMonitorEventHandler PointMonitor;

        public void WriteMessage(string message) => Output.Write(message);
        public void WriteMessage(string message, params object[] parameter) => Output.Write(message, parameter);
        /// <summary>
        /// These three do nothing here; AutoCAD regenerates and redraws the display.
        /// </summary>
        public void Regen() { }
        public void UpdateScreen() { }
        public void UpdateTiledViewportsFromDatabase() { }

        private string ReadLine(string prompt)
        {
            Output.Write(prompt);
            var line = Input.ReadLine();
            Output.WriteLine();
            return line?.Trim();
        }
        public PromptResult GetString(string message)
        {
            var line = ReadLine(message);
            return line == null ? new PromptResult(PromptStatus.Cancel, null) : new PromptResult(PromptStatus.OK, line);
        }
        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                var line = ReadLine(options.Message + options.Keywords.GetDisplayString(true) + ": ");
                if (line == null) return new PromptResult(PromptStatus.Cancel, null);
                if (line.Length == 0 && options.Keywords.Default != null) return new PromptResult(PromptStatus.OK, options.Keywords.Default);
                var k = options.Keywords.Match(line);
                if (k != null) return new PromptResult(PromptStatus.OK, k);
            }
        }
        internal PromptPointResult ReadPoint(string message, KeywordCollection keywords)
        {
            while (true)
            {
                var line = ReadLine(message + keywords.GetDisplayString(true) + ": ");
                if (line == null) return new PromptPointResult(PromptStatus.Cancel, Point3d.Origin);
                var k = keywords.Match(line);
                if (k != null) return new PromptPointResult(PromptStatus.Keyword, Point3d.Origin, k);
                var c = line.Split(',').Select(s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? (double?)d : null).ToList();
                if (c.Count >= 2 && c.Count <= 3 && c.All(d => d.HasValue))
                {
                    var p = new Point3d(c[0].Value, c[1].Value, c.Count == 3 ? c[2].Value : 0);
                    // Raised once for each typed point, whereas AutoCAD raises it on every cursor
                    // move.
                    PointMonitor?.Invoke(this, new PointMonitorEventArgs(new InputPointContext(p)));
                    return new PromptPointResult(PromptStatus.OK, p);
                }
            }
        }
        /// <summary>One point picked by the user ends the drag; the jig samples it and redraws once.</summary>
        public PromptResult Drag(Jig jig)
        {
            var prompts = new JigPrompts(this);
            var status = jig.RunSampler(prompts);
            var last = prompts.Last;
            if (status == SamplerStatus.Cancel || last == null || last.Status == PromptStatus.Cancel)
                return new PromptPointResult(PromptStatus.Cancel, last?.Value ?? Point3d.Origin);
            if (last.Status == PromptStatus.Keyword) return last;
            jig.RunUpdate();
            return last;
        }
        private IEnumerable<DBObject> ModelSpaceObjects()
        {
            var db = Document.Database;
            var ms = (BlockTableRecord)SymbolUtilityServices.GetBlockModelSpaceId(db).GetObject(OpenMode.ForRead);
            return ms.Select(id => id.GetObject(OpenMode.ForRead));
        }
        /// <summary>The user types the handles of the objects to select.</summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            while (true)
            {
                var line = ReadLine(options.MessageForAdding + ": ");
                if (line == null || line.Length == 0) return new PromptSelectionResult(PromptStatus.Cancel, null);
                var k = options.Keywords.Match(line);
                if (k != null) { options.OnKeyword(k); return new PromptSelectionResult(PromptStatus.Keyword, null); }
                var handles = line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                var ids = ModelSpaceObjects().Where(o => handles.Contains(o.ObjectId.ToString().Trim('(', ')')) && (filter == null || filter.Accepts(o)))
                    .Select(o => o.ObjectId).ToArray();
                if (options.SingleOnly && ids.Length > 1) ids = ids.Take(1).ToArray();
                if (ids.Length > 0) return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
            }
        }
        public PromptSelectionResult SelectImplied() =>
            pickFirst.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(pickFirst.ToArray()));
        public void SetImpliedSelection(ObjectId[] selectedObjects)
        {
            pickFirst.Clear();
            pickFirst.AddRange(selectedObjects);
        }
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            // Looks only at model space; AutoCAD's SelectAll also takes objects in paper space
            // layouts.
            var ids = ModelSpaceObjects().Where(o => !o.IsErased && (filter == null || filter.Accepts(o))).Select(o => o.ObjectId).ToArray();
            return ids.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }
    }
}
