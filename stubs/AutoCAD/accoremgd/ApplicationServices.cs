// Stand-in for AutoCAD's API (Autodesk.AutoCAD.ApplicationServices, .Windows, Runtime.ProgressMeter): only the
// members this product calls. The host starts with one drawing open; messages go to the editor's output.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class DocumentLock : IDisposable
    {
        private readonly Document document;
        /// <summary>
        /// Only counts locks and blocks nothing while one is held, whereas AutoCAD's lock gives the
        /// holder sole access to the drawing.
        /// </summary>
        internal DocumentLock(Document document) { this.document = document; document.LockCount++; }
        public void Dispose()
        {
            if (document.LockCount > 0) document.LockCount--;
        }
    }

    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }
        public string GlobalCommandName { get; }
    }
    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class Document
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
        public int LockCount { get; internal set; }
        public DocumentLock LockDocument() => new DocumentLock(this);
        /// <summary>The stand-in has no command interpreter: the command text is echoed to the command line.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            if (echoCommand) Editor.WriteMessage(command);
        }
        /// <summary>
        /// None of these four events is ever raised here, since no command runs; AutoCAD raises
        /// them around each command.
        /// </summary>
        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;
        public event CommandEventHandler CommandCancelled;
        public event CommandEventHandler CommandFailed;
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollection : IEnumerable
    {
        private readonly List<Document> documents = new List<Document>();
        private Document active;
        internal DocumentCollection() { Add(string.Empty); }
        public int Count => documents.Count;
        public Document MdiActiveDocument
        {
            get => active;
            set
            {
                if (value == active) return;
                active = value;
                HostApplicationServices.WorkingDatabase = value?.Database;
                if (value == null) return;
                DocumentBecameCurrent?.Invoke(this, new DocumentCollectionEventArgs(value));
                DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(value));
            }
        }
        /// <summary>Opens a new drawing and makes it the active one.</summary>
        public Document Add(string templateFileName) => Open("Drawing" + (documents.Count + 1) + ".dwg", false);
        /// <summary>Opens the drawing file (as an empty drawing: the stand-in reads no DWG) and makes it the active one.</summary>
        public Document Open(string fileName, bool forReadOnly)
        {
            var doc = new Document(fileName, new Database(true, false));
            documents.Add(doc);
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            MdiActiveDocument = doc;
            return doc;
        }
        public void Close(Document document)
        {
            if (!documents.Contains(document)) return;
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(document));
            documents.Remove(document);
            if (active == document) MdiActiveDocument = documents.Count > 0 ? documents[documents.Count - 1] : null;
        }
        public IEnumerator GetEnumerator() => documents.GetEnumerator();
        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentBecameCurrent;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;
        public event DocumentCollectionEventHandler DocumentActivated;
    }

    public class SystemVariableChangedEventArgs : EventArgs
    {
        public SystemVariableChangedEventArgs(string name, bool changed) { Name = name; Changed = changed; }
        public string Name { get; }
        public bool Changed { get; }
    }
    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static readonly Dictionary<string, object> systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "COLORTHEME", (short)0 },
        };
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static Windows.Window MainWindow { get; } = new Windows.Window();
        public static Version Version { get; } = new Version(25, 0);
        /// <summary>
        /// Writes the text to the console instead of showing AutoCAD's modal alert box.
        /// </summary>
        public static void ShowAlertDialog(string message) => Console.WriteLine(message);
        public static void ShowModelessWindow(IntPtr parent, System.Windows.Window window) => window.Show();
        public static void UpdateScreen() { }
        /// <summary>
        /// Only COLORTHEME is known here: any other name gives null, and SetSystemVariable stores
        /// any name, whereas AutoCAD rejects names it does not have.
        /// </summary>
        public static object GetSystemVariable(string name) => systemVariables.TryGetValue(name, out var v) ? v : null;
        public static void SetSystemVariable(string name, object value)
        {
            systemVariables[name] = value;
            SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name, true));
        }
        public static event SystemVariableChangedEventHandler SystemVariableChanged;
    }
}

namespace Autodesk.AutoCAD.Windows
{
    public class Window
    {
        /// <summary>
        /// Always zero here; AutoCAD gives the handle of its main window.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        public bool Visible { get; set; } = true;
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Progress on the host's status line, written to the console.</summary>
    public class ProgressMeter : DisposableWrapper
    {
        private int limit, position;
        public void SetLimit(int max) => limit = max;
        public void Start(string displayString) { position = 0; Console.WriteLine(displayString); }
        public void MeterProgress() => position++;
        public int Position => position;
        public void Stop() { }
    }
}
