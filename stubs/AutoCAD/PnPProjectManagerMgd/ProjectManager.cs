// Stand-in for Plant 3D's API (Autodesk.ProcessPower.ProjectManager, .PlantInstance): only the members this
// product calls. A project is a folder; a drawing belongs to it when the drawing's file lies in that folder.
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.ProjectManager
{
    public enum CategoryType { General = 0 }

    public enum DwgProject { CURRENT = 0, CurrentProject = 0, NOTINPROJECT = 1, NOCURRENTPROJECT = 2 }

    public class Project
    {
        private readonly Dictionary<string, List<KeyValuePair<string, string>>> categories = new Dictionary<string, List<KeyValuePair<string, string>>>();
        public Project(string name) { Name = name; }
        public string Name { get; }
        public DataLinksManager DataLinksManager { get; } = new DataLinksManager();
        public IEnumerable<string> GetCategoryNames(CategoryType type) => categories.Keys;
        public IEnumerable<KeyValuePair<string, string>> GetCategoryDetails(CategoryType type, string category) =>
            categories.TryGetValue(category, out var d) ? d : new List<KeyValuePair<string, string>>();
        public void SetCategoryDetail(CategoryType type, string category, string key, string value)
        {
            if (!categories.TryGetValue(category, out var d)) categories[category] = d = new List<KeyValuePair<string, string>>();
            d.RemoveAll(p => p.Key == key);
            d.Add(new KeyValuePair<string, string>(key, value));
        }
    }

    public class ProjectParts
    {
        private readonly Dictionary<string, Project> parts = new Dictionary<string, Project>(StringComparer.OrdinalIgnoreCase);
        public Project this[string name]
        {
            get => parts.TryGetValue(name, out var p) ? p : null;
            set => parts[name] = value;
        }
    }

    public static class PnPProjectUtils
    {
        public static DwgProject DoesCurrentDwgBelongtoCurrentProject(out string projectPath, out string dwgFileName)
        {
            var project = PlantInstance.PlantApplication.CurrentProject;
            dwgFileName = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Name ?? string.Empty;
            projectPath = project?.ProjectFolderPath ?? string.Empty;
            if (project == null) return DwgProject.NOCURRENTPROJECT;
            var folder = Path.GetFullPath(project.ProjectFolderPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.IsPathRooted(dwgFileName) && Path.GetFullPath(dwgFileName).StartsWith(folder, StringComparison.OrdinalIgnoreCase)
                ? DwgProject.CURRENT : DwgProject.NOTINPROJECT;
        }
    }
}

namespace Autodesk.ProcessPower.PlantInstance
{
    public class PlantProject
    {
        public PlantProject(string projectFolderPath) { ProjectFolderPath = projectFolderPath; }
        public string ProjectFolderPath { get; }
        public ProjectManager.ProjectParts ProjectParts { get; } = new ProjectManager.ProjectParts();
    }

    public static class PlantApplication
    {
        /// <summary>The project open in the host; null when none is.</summary>
        public static PlantProject CurrentProject { get; set; }
    }
}
