// Stand-in for the Tekla Structures Open API (assembly Tekla.Structures.Model): only the members this repo calls.
// The model is kept in memory per model folder: its inserted objects and the project's user properties.
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tekla.Structures.Catalogs")]
[assembly: InternalsVisibleTo("DRALAVIK.Tests")]

namespace Tekla.Structures.Model
{
    /// <summary>The data of one model folder.</summary>
    internal class ModelDatabase
    {
        internal readonly string Path;
        internal readonly List<ModelObject> Objects = new List<ModelObject>();
        internal readonly ProjectInfo ProjectInfo = new ProjectInfo();
        internal bool Saved = true;
        internal int LastId;

        internal ModelDatabase(string path) { Path = path; }

        private static readonly Dictionary<string, ModelDatabase> Opened = new Dictionary<string, ModelDatabase>();

        /// <summary>The open model, null while none is open.</summary>
        internal static ModelDatabase Current { get; set; }

        internal static ModelDatabase Open(string path)
        {
            path = System.IO.Path.GetFullPath(path);
            if (!Opened.TryGetValue(path, out var db))
                Opened[path] = db = new ModelDatabase(path);
            return Current = db;
        }
    }

    /// <summary>Connection to the model that is open.</summary>
    public class Model
    {
        public bool GetConnectionStatus() => ModelDatabase.Current != null;

        public ModelInfo GetInfo() => new ModelInfo { ModelPath = ModelDatabase.Current?.Path ?? string.Empty };

        public ProjectInfo GetProjectInfo() => ModelDatabase.Current?.ProjectInfo;

        public bool CommitChanges() => ModelDatabase.Current != null;
    }

    public class ModelInfo
    {
        public string ModelPath { get; set; }
    }

    public class ProjectInfo
    {
        private readonly Dictionary<string, string> userProperties = new Dictionary<string, string>();

        public bool GetUserProperty(string name, ref string value)
        {
            if (!userProperties.TryGetValue(name, out var stored)) return false;
            value = stored;
            return true;
        }

        public bool SetUserProperty(string name, string value)
        {
            userProperties[name] = value;
            if (ModelDatabase.Current != null) ModelDatabase.Current.Saved = false;
            return true;
        }
    }

    /// <summary>Opens, saves and closes model folders.</summary>
    public class ModelHandler
    {
        public bool IsModelSaved() => ModelDatabase.Current?.Saved ?? true;

        public bool Save(string comment, string user)
        {
            if (ModelDatabase.Current == null) return false;
            ModelDatabase.Current.Saved = true;
            return true;
        }

        public bool Close()
        {
            ModelDatabase.Current = null;
            return true;
        }

        public bool Open(string modelFolder, bool showErrorDialog)
        {
            if (!Directory.Exists(modelFolder)) return false;
            ModelDatabase.Open(modelFolder);
            return true;
        }
    }
}
