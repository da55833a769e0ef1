// Stand-in for BricsCAD's .NET API (Bricscad.ApplicationServices): the host program with its open drawings and
// system variables; only the members the plug-in calls. The host starts with one drawing open.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Bricscad.EditorInput;
using Teigha.DatabaseServices;

namespace Bricscad.ApplicationServices
{
  public static class Application
  {
    private static readonly Dictionary<string, object> systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
    {
      ["LOCALE"] = CultureInfo.CurrentUICulture.Name.Replace("-", "_"),
      ["CVPORT"] = (short)2,
    };

    private static readonly List<string> menuGroups = new List<string>();

    public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

    public static Version Version => typeof(Application).Assembly.GetName().Version;

    public static Windows.Window MainWindow { get; } = new Windows.Window();

    public static Windows.StatusBar StatusBar { get; } = new Windows.StatusBar();

    /// <summary>
    /// Any variable other than LOCALE and CVPORT gives null here, whereas BricsCAD returns the
    /// variable's current value.
    /// </summary>
    public static object GetSystemVariable(string name) => systemVariables.TryGetValue(name, out var v) ? v : null;

    /// <summary>
    /// The message goes to the console here instead of a dialog that the user must close.
    /// </summary>
    public static void ShowAlertDialog(string message) => Console.WriteLine(message);

    /// <summary>
    /// The owner handle is ignored and the window is shown without a parent.
    /// </summary>
    public static void ShowModelessWindow(IntPtr owner, System.Windows.Window window) => window.Show();

    public static void UpdateScreen() { }

    public static bool IsMenuGroupLoaded(string groupName) => menuGroups.Exists(g => string.Equals(g, groupName, StringComparison.OrdinalIgnoreCase));

    /// <summary>The menu group is named as the file.</summary>
    public static void LoadPartialMenu(string fileName)
    {
      if (!File.Exists(fileName)) throw new FileNotFoundException("menu file not found", fileName);
      menuGroups.Add(Path.GetFileNameWithoutExtension(fileName));
    }
  }

  public sealed class DocumentCollectionEventArgs : EventArgs
  {
    internal DocumentCollectionEventArgs(Document document) { Document = document; }

    public Document Document { get; }
  }

  public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

  public sealed class DocumentCollection : IEnumerable
  {
    private readonly List<Document> documents = new List<Document>();

    internal DocumentCollection()
    {
      var doc = new Document("Drawing1.dwg", new Database(true, false));
      documents.Add(doc);
      MdiActiveDocument = doc;
      HostApplicationServices.WorkingDatabase = doc.Database;
    }

    public Document MdiActiveDocument { get; private set; }

    public int Count => documents.Count;

    /// <summary>
    /// None of these four events is raised in this stub, whereas BricsCAD raises them as drawings
    /// are opened, made current or closed.
    /// </summary>
    public event DocumentCollectionEventHandler DocumentCreated;
    public event DocumentCollectionEventHandler DocumentBecameCurrent;
    public event DocumentCollectionEventHandler DocumentToBeDestroyed;
    public event DocumentCollectionEventHandler DocumentActivated;

    public IEnumerator GetEnumerator() => documents.GetEnumerator();
  }

  public sealed class DocumentLock : IDisposable
  {
    private readonly Document document;

    internal DocumentLock(Document document) { this.document = document; document.LockCount++; }

    public void Dispose() => document.LockCount--;
  }

  public sealed class CommandEventArgs : EventArgs
  {
    internal CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }

    public string GlobalCommandName { get; }
  }

  public delegate void CommandEventHandler(object sender, CommandEventArgs e);

  public sealed class Document
  {
    internal Document(string name, Database database)
    {
      Name = name;
      Database = database;
      Editor = new Editor(this);
    }

    public string Name { get; }
    public Database Database { get; }
    public Editor Editor { get; }
    internal int LockCount { get; set; }
    public bool IsLocked => LockCount > 0;

    public event CommandEventHandler CommandWillStart;
    public event CommandEventHandler CommandEnded;
    public event CommandEventHandler CommandCancelled;
    public event CommandEventHandler CommandFailed;

    public DocumentLock LockDocument() => new DocumentLock(this);

    /// <summary>Queues the string for the command line; the host runs it after the current command.</summary>
    public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
    {
      Pending.Enqueue(command);
      if (echoCommand) Editor.WriteMessage(command);
    }

    public Queue<string> Pending { get; } = new Queue<string>();

    /// <summary>Runs a command as the host does: start, the command's work, then the end or the failure.</summary>
    public void RunCommand(string globalName, Action work)
    {
      CommandWillStart?.Invoke(this, new CommandEventArgs(globalName));
      try
      {
        work();
      }
      catch (OperationCanceledException)
      {
        CommandCancelled?.Invoke(this, new CommandEventArgs(globalName));
        return;
      }
      catch
      {
        CommandFailed?.Invoke(this, new CommandEventArgs(globalName));
        throw;
      }
      CommandEnded?.Invoke(this, new CommandEventArgs(globalName));
    }
  }
}
