// Stand-in for BricsCAD's .NET API (Bricscad.EditorInput): the command line of a drawing, prompts, selections and
// jigs; only the members the plug-in calls. The user's answers are read line by line from the console: a point as
// "x,y,z", a keyword, object handles for a selection; an empty line answers "none", the end of input cancels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bricscad.ApplicationServices;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace Bricscad.EditorInput
{
  public enum PromptStatus { None = 5000, OK = 5100, Keyword = -5005, Cancel = -5002, Error = -5001 }

  public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }

  [Flags]
  public enum UserInputControls
  {
    NoZeroResponseAccepted = 0x2,
    NoNegativeResponseAccepted = 0x4,
    Accept3dCoordinates = 0x80,
  }

  public class PromptResult
  {
    internal PromptResult(PromptStatus status, string stringResult) { Status = status; StringResult = stringResult; }

    public PromptStatus Status { get; }
    public string StringResult { get; }
  }

  public class PromptPointResult : PromptResult
  {
    internal PromptPointResult(PromptStatus status, string stringResult, Point3d value) : base(status, stringResult) { Value = value; }

    public Point3d Value { get; }
  }

  public class SelectionSet
  {
    private readonly ObjectId[] ids;

    internal SelectionSet(IEnumerable<ObjectId> ids) { this.ids = ids.ToArray(); }

    public int Count => ids.Length;

    public ObjectId[] GetObjectIds() => (ObjectId[])ids.Clone();
  }

  public class PromptSelectionResult
  {
    internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }

    public PromptStatus Status { get; }
    public SelectionSet Value { get; }
  }

  public class PromptSelectionOptions
  {
    public bool SingleOnly { get; set; }
    public string MessageForAdding { get; set; } = string.Empty;
  }

  public class SelectionFilter
  {
    public SelectionFilter(TypedValue[] value) { Value = value; }

    internal TypedValue[] Value { get; }

    /// <summary>DXF names (code 0) and application names of the extended data (code 1001) must match.</summary>
    internal bool Accepts(DBObject o)
    {
      var xdata = o.XData?.AsArray() ?? new TypedValue[0];
      foreach (var tv in Value)
      {
        // Type codes other than 0 and 1001 are skipped here, and names are compared whole, without
        // wildcards, lists or logical grouping; a filter value of "LINE,ARC" therefore matches no
        // entity here, though BricsCAD accepts both lines and arcs for it.
        if (tv.TypeCode == 0 && !string.Equals(o.GetRXClass().DxfName, tv.Value as string, StringComparison.OrdinalIgnoreCase)) return false;
        if (tv.TypeCode == 1001 && !xdata.Any(x => x.TypeCode == 1001 && Equals(x.Value, tv.Value))) return false;
      }
      return true;
    }
  }

  public class KeywordCollection : IEnumerable<string>
  {
    private readonly List<string> keywords = new List<string>();

    public void Add(string globalName) => keywords.Add(globalName);

    public IEnumerator<string> GetEnumerator() => keywords.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class JigPromptPointOptions
  {
    public JigPromptPointOptions() { }

    public JigPromptPointOptions(string message) { Message = message; }

    public string Message { get; set; } = string.Empty;
    public UserInputControls UserInputControls { get; set; }
    public KeywordCollection Keywords { get; } = new KeywordCollection();
  }

  public class InputPointContext
  {
    /// <summary>
    /// No object snap is applied here: the snapped point is the typed point itself.
    /// </summary>
    internal InputPointContext(Point3d point) { ComputedPoint = point; ObjectSnappedPoint = point; }

    public bool PointComputed => true;
    public Point3d ComputedPoint { get; }
    public Point3d ObjectSnappedPoint { get; }
  }

  public class PointMonitorEventArgs : EventArgs
  {
    internal PointMonitorEventArgs(InputPointContext context) { Context = context; }

    public InputPointContext Context { get; }
    internal string ToolTipText { get; private set; } = string.Empty;

    public void AppendToolTipText(string value) => ToolTipText += value;
  }

  public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);

  public class JigPrompts
  {
    private readonly Editor editor;

    internal JigPrompts(Editor editor) { this.editor = editor; }

    internal PromptResult Last { get; private set; }

    public PromptPointResult AcquirePoint(JigPromptPointOptions options)
    {
      var r = editor.AcquirePoint(options.Message, options.Keywords);
      Last = r;
      return r;
    }
  }

  public abstract class Jig
  {
    internal abstract PromptResult Run(JigPrompts prompts);
  }

  public abstract class EntityJig : Jig
  {
    protected EntityJig(Entity entity) { Entity = entity; }

    protected Entity Entity { get; }

    protected abstract SamplerStatus Sampler(JigPrompts prompts);

    protected abstract bool Update();

    internal override PromptResult Run(JigPrompts prompts)
    {
      // Sampler runs once and Update's result is ignored, whereas BricsCAD samples again and
      // updates the entity each time the cursor moves until the user picks a point.
      if (Sampler(prompts) == SamplerStatus.OK) Update();
      return prompts.Last;
    }
  }

  public abstract class DrawJig : Jig
  {
    protected DrawJig() { }

    protected abstract SamplerStatus Sampler(JigPrompts prompts);

    protected abstract bool WorldDraw(Teigha.GraphicsInterface.WorldDraw draw);

    internal override PromptResult Run(JigPrompts prompts)
    {
      if (Sampler(prompts) == SamplerStatus.OK) WorldDraw(new Teigha.GraphicsInterface.WorldDraw());
      return prompts.Last;
    }
  }

  public sealed class Editor
  {
    private ViewTableRecord view = new ViewTableRecord();

    internal Editor(Document document) { Document = document; }

    public Document Document { get; }

    public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

    public ObjectId ActiveViewportId
    {
      get
      {
        using (var tr = Document.Database.TransactionManager.StartOpenCloseTransaction())
          return ((ViewportTable)tr.GetObject(Document.Database.ViewportTableId, OpenMode.ForRead))["*Active"];
      }
    }

    /// <summary>The objects selected before the command started.</summary>
    internal List<ObjectId> PickFirst { get; } = new List<ObjectId>();

    public event PointMonitorEventHandler PointMonitor;

    public void WriteMessage(string message) => Console.Write(message);

    public void Regen() { }

    public void UpdateScreen() { }

    public ViewTableRecord GetCurrentView() => new ViewTableRecord
    {
      ViewDirection = view.ViewDirection, Target = view.Target, ViewTwist = view.ViewTwist,
      Width = view.Width, Height = view.Height, CenterPoint = view.CenterPoint,
    };

    public void SetCurrentView(ViewTableRecord value) => view = value;

    private string Read(string prompt)
    {
      Console.Write(prompt);
      return Console.In.ReadLine();
    }

    public PromptResult GetString(string prompt)
    {
      var line = Read(prompt);
      return line == null ? new PromptResult(PromptStatus.Cancel, string.Empty) : new PromptResult(PromptStatus.OK, line);
    }

    public PromptResult Drag(Jig jig)
      => jig.Run(new JigPrompts(this)) ?? new PromptResult(PromptStatus.None, string.Empty);

    internal PromptPointResult AcquirePoint(string message, IEnumerable<string> keywords)
    {
      var words = keywords.ToList();
      while (true)
      {
        var line = Read(message + (words.Count > 0 ? " [" + string.Join("/", words) + "]" : "") + ": ");
        if (line == null) return new PromptPointResult(PromptStatus.Cancel, string.Empty, Point3d.Origin);
        line = line.Trim();
        if (line.Length == 0) return new PromptPointResult(PromptStatus.None, string.Empty, Point3d.Origin);
        var c = line.Split(',');
        if ((c.Length == 2 || c.Length == 3) && c.All(s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
        {
          var v = c.Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
          // The typed coordinates become the point unchanged and the options' UserInputControls
          // are not applied; BricsCAD reads typed points in the current UCS and returns world
          // coordinates.
          var p = new Point3d(v[0], v[1], v.Length == 3 ? v[2] : 0);
          PointMonitor?.Invoke(this, new PointMonitorEventArgs(new InputPointContext(p)));
          return new PromptPointResult(PromptStatus.OK, string.Empty, p);
        }
        var word = words.FirstOrDefault(w => w.StartsWith(line, StringComparison.OrdinalIgnoreCase));
        if (word != null) return new PromptPointResult(PromptStatus.Keyword, word, Point3d.Origin);
        WriteMessage("Invalid point." + Environment.NewLine);
      }
    }

    public PromptSelectionResult SelectImplied()
      => PickFirst.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(PickFirst));

    /// <summary>Reads the handles of the objects to select; objects that are gone or that the filter refuses are left out.</summary>
    public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
    {
      var line = Read(options.MessageForAdding + ": ");
      if (line == null) return new PromptSelectionResult(PromptStatus.Cancel, null);
      var db = Document.Database;
      var ids = new List<ObjectId>();
      foreach (var s in line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
      {
        if (!long.TryParse(s, out long h)) return new PromptSelectionResult(PromptStatus.Error, null);
        var o = db.Find(h);
        if (o is Entity && !o.IsErased && (filter == null || filter.Accepts(o))) ids.Add(o.ObjectId);
        if (options.SingleOnly && ids.Count == 1) break;
      }
      return ids.Count == 0 ? new PromptSelectionResult(PromptStatus.None, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
    }
  }
}
