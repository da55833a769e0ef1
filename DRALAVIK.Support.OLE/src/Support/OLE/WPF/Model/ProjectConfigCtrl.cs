/*
 * Holds the list of local and remote project entries and tracks the selected one through
 * ProjectInfo.Current. Selecting an entry copies it into editable properties, with write-back
 * switched off during the copy, and later edits write straight into that entry. Data converts the
 * list and the selection to and from a ProjectConfiguration.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using DRALAVIK.Support.OLE.Project;


namespace DRALAVIK.Support.OLE.WPF.Model {
  public class ProjectConfigCtrl : ModelBase {
    private ObservableCollection<IProjectInfo> projects;

    /// <summary>
    /// Cleared while FillTextBoxes copies an entry into the edit properties, so their setters do
    /// not write the same values back into the entry.
    /// </summary>
    private bool handleChangedEvent = true;
    private string projectName = string.Empty;
    private int projectId = 0;
    private string host = string.Empty;
    private ushort port = 0;

    public ProjectConfigCtrl() {
      InitializeCommands();
      Init();
    }

    public CommandBase CommandAdd { get; set; }

    public CommandBase CommandDelete { get; set; }

    public CommandBase CommandNone { get; set; }

    private void InitializeCommands() {
      CommandAdd = new CommandBase(CommandAdd_Executed);
      CommandDelete = new CommandBase(CommandDelete_Executed);
      CommandNone = new CommandBase(CommandNone_Executed);
    }

    /// <summary>
    /// Appends a remote entry with the next free EntryID and selects it, which also refreshes the
    /// edit fields.
    /// </summary>
    private void CommandAdd_Executed(object sender, EventArgs e) {
      Projects.Add(new RemoteProjectInfo(NextID));
      SelectedProject = Projects[Projects.Count - 1];
    }

    /// <summary>
    /// Selects the entry now at the removed index, or the new last one, so removing index 2 of
    /// three entries selects index 1.
    /// </summary>
    private void CommandDelete_Executed(object sender, EventArgs e) {
      if (SelectedProject != null) {
        var i = Projects.IndexOf(SelectedProject);
        Projects.Remove(SelectedProject);
        SelectedProject = Projects[Math.Min(i, Projects.Count - 1)];
      }
    }

    private void CommandNone_Executed(object sender, EventArgs e) {
      SelectedProject = null;
    }

    public ProjectConfiguration Data {
      get {
        var selId = -1;
        if (SelectedProject != null) {
          selId = SelectedProject.EntryID;
        }

        // CurrentEntryID is -1 when nothing is selected, and Cast throws if any entry is not a
        // ProjectInfo.
        return new ProjectConfiguration(selId, Projects.Cast<ProjectInfo>().ToList());
      }

      set {
        // A null value leaves the list untouched. Otherwise the entries are replaced, and the
        // selection is matched by EntryID and becomes null when none matches.
        if (value != null) {
          Projects.Clear();
          if (value.Items != null) {
            foreach (var item in value.Items) Projects.Add(item);
          }

          SelectedProject = Projects.Where(i => i.EntryID == value.CurrentEntryID).FirstOrDefault();
        }
      }
    }

    public ObservableCollection<IProjectInfo> Projects {
      get {
        if (projects == null) projects = new ObservableCollection<IProjectInfo>();
        return projects;
      }
    }

    private int NextID {
      get {
        // One above the largest EntryID, so IDs 0 and 3 give 4, and gaps are not reused.
        if (Projects.Count == 0) return 0;
        return 1 + Projects.Select(i => i.EntryID).Max();
      }
    }

    #region Local project
    public void Init() {
      Projects.Clear();

      // NextID is read after each Add, so these two defaults get EntryIDs 0 and 1.
      Projects.Add(new LocalProjectInfo(NextID) { Name = @"C:\LICADV103PRJDB.FDB", ProjectID = 0 });
      Projects.Add(new RemoteProjectInfo(NextID) { Name = "DRALAVIK_LICAD", ProjectID = 0, Host = "localhost", Port = 3050 });

      SelectedProject = null;
    }
    #endregion

    public IProjectInfo SelectedProject {
      // Because the selection is kept in ProjectInfo.Current, it is shared with any other code
      // that reads it.
      get => ProjectInfo.Current;
      set {
        ProjectInfo.Current = value;
        NotifyChange(nameof(SelectedProject));

        if (value is null) {
          IsProjectSelected = false;
          CommandDelete.IsExecutionPossible = false;
        }
        else {
          IsProjectSelected = true;
          IsNetworkGroupEnabled = value.Location == Kind.Remote;
          // Delete is enabled only from the second entry onward, so the first entry cannot be
          // removed this way.
          CommandDelete.IsExecutionPossible = 0 < Projects.IndexOf(SelectedProject);
          NotifyChange(nameof(IsNetworkGroupEnabled));
        }
        NotifyChange(nameof(IsProjectSelected));
        FillTextBoxes(ProjectInfo.Current);
      }
    }

    public bool IsProjectSelected { get; set; }

    public bool IsNetworkGroupEnabled { get; set; }

    private void FillTextBoxes(IProjectInfo info) {
      handleChangedEvent = false;
      if (info != null) {
        ProjectName = info.Name;
        ProjectId = info.ProjectID;
      }
      else {
        ProjectName = string.Empty;
        ProjectId = 0;
      }

      if (info is IRemoteInfo remoteInfo) {
        Host = remoteInfo.Host;
        Port = remoteInfo.Port;
      }
      else {
        Host = string.Empty;
        Port = 0;
      }
      handleChangedEvent = true;
    }

    public string ProjectName {
      get => projectName;
      set {
        projectName = value;

        // Writes through to the selected entry only when it is not being filled from that entry.
        if (handleChangedEvent && SelectedProject is IProjectInfo pi) pi.Name = projectName;
        NotifyChange(nameof(ProjectName));
      }
    }

    public int ProjectId {
      get => projectId;
      set {
        projectId = value;

        if (handleChangedEvent && SelectedProject is IProjectInfo pi) pi.ProjectID = projectId;
        NotifyChange(nameof(ProjectId));
      }
    }

    public string Host {
      get => host;
      set {
        host = value;

        // Only remote entries take a host, so for any other entry the value stays in this field.
        if (handleChangedEvent && SelectedProject is IRemoteInfo ri) ri.Host = host;
        NotifyChange(nameof(Host));
      }
    }

    public ushort Port {
      get => port;
      set {
        port = value;

        if (handleChangedEvent && SelectedProject is IRemoteInfo ri) ri.Port = port;
        NotifyChange(nameof(Port));
      }
    }
  }
}
