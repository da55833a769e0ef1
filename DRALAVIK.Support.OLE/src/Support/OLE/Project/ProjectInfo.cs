/*
 * Describes projects as local or remote entries and keeps a list of them with one marked current.
 * ProjectInfo carries location, entry id, name and project id, and orders entries by name, project
 * id and, for remote ones, host and port. The subclasses only fix the location.
 * ProjectConfiguration finds the current entry by CurrentEntryID; its setter either points at an
 * existing equal entry or appends the value under a new id. The XmlInclude attributes let
 * XmlSerializer handle the subclasses through the base type.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DRALAVIK.Support.OLE.Project
{
    public enum Kind
    {
        Local,
        Remote
    }

    public interface IProjectInfo : IComparable
    {
        Kind Location { get; }
        int EntryID { get; }
        string Name { get; set; }
        int ProjectID { get; set; }
    }

    [Serializable]
    [XmlInclude(typeof(LocalProjectInfo))]
    [XmlInclude(typeof(RemoteProjectInfo))]
    public class ProjectInfo : IProjectInfo
    {
        // statischer Projekt-Pointer
        public static IProjectInfo Current { get; set; }

        /// <summary>
        /// The parameterless constructors leave this at -1; the CurrentProject setter assigns the
        /// next free number.
        /// </summary>
        public int EntryID { get; set; }
        public Kind Location { get; set; }
        public string Name { get; set; }
        public int ProjectID { get; set; }
        
        // für den Serialisierer
        internal ProjectInfo()
        {
            this.Location = Kind.Local;
            this.EntryID = -1;
        }

        public ProjectInfo(Kind kind, int id)
        {
            this.Location = kind;
            this.EntryID = id;
        }

        /// <summary>
        /// Remote entries show their entry id in braces, e.g. EntryID 3 gives "Remote {3}"; the
        /// doubled braces escape the format syntax.
        /// </summary>
        public override string ToString()
		{
            switch (this.Location)
            {
                case Kind.Local: 
                    return "Local";
                case Kind.Remote: 
                    return string.Format("Remote {{{0}}}", this.EntryID);
                default:
                    throw new System.IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns -1 for null, for an object that is not an IProjectInfo and for a different
        /// location. Otherwise it orders by name and then project id, and for remote entries by
        /// host and port. A null Name on this instance throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            IProjectInfo other = obj as IProjectInfo;
            int ret;

            if (other == null ||
                this.Location != other.Location)
                return -1;
            
            // allgemeiner Vergleich
            if ((ret = this.Name.CompareTo(other.Name)) != 0)
                return ret;
            
            if ((ret = this.ProjectID.CompareTo(other.ProjectID)) != 0)
                return ret;

            // spezifischer Vergleich
            if ((ret = this.Name.CompareTo(other.Name)) != 0)
                return (ret);

            // If either side lacks IRemoteInfo, the result is -1; otherwise host is compared first
            // and then port.
            if (this.Location == Kind.Remote)
            {
                IRemoteInfo rpi1 = this as IRemoteInfo;
                IRemoteInfo rpi2 = other as IRemoteInfo;

                if (rpi1 == null || rpi2 == null)
                    return (-1);

                else if ((ret = rpi1.Host.CompareTo(rpi2.Host)) != 0)
                    return ret;

                else if ((ret = rpi1.Port.CompareTo(rpi2.Port)) != 0)
                    return ret;
            }
            return 0;
        }
    }

    [Serializable]
    public class LocalProjectInfo : ProjectInfo
    {
        internal LocalProjectInfo() 
            : base(Kind.Local, -1) {}

        public LocalProjectInfo(int id)
            : base(Kind.Local, id) {}
    }
    
    /// <summary>
    /// stellt die Projektspezifischen Informationen bereit
    /// </summary>
    [Serializable]
    public class RemoteProjectInfo : ProjectInfo, IRemoteInfo
    {
        public RemoteProjectInfo()
            : base (Kind.Remote, -1) 
        { 
        }
        public RemoteProjectInfo(int id)
            : base(Kind.Remote, id)
        { 
        }

        public string Host { get; set; }
        public ushort Port { get; set; }
    }
    
    /// <summary>
    /// Beinhaltet ein bzw. mehrere IProjectInfo Objekte
    /// und die ID welches davon die Arbeitsgrundlage bildet
    /// </summary>
    [Serializable]
    public class ProjectConfiguration
    {
        /// <summary>
        /// Selects the entry in Items with this EntryID; the default value of -1 selects nothing.
        /// </summary>
        public int CurrentEntryID { get; set; }
        public List<ProjectInfo> Items { get; set; }

        /// <summary>
        /// XmlIgnore keeps this derived property out of the XML, where CurrentEntryID and Items are
        /// stored instead.
        /// </summary>
        [XmlIgnore]
        public IProjectInfo CurrentProject
        {
            // Searches Items in order and returns the first entry whose EntryID matches. It
            // returns null when Items is null or no entry matches.
            get
            {
                if (this.Items != null)
                {
                    foreach (ProjectInfo item in this.Items)
                    {
                        if (item.EntryID == this.CurrentEntryID)
                            return item;
                    }
                }
                return null;
            }
            // Selects an existing entry that compares equal; otherwise appends value with an id
            // one above the highest seen, e.g. ids 0, 2 and 5 give 6, and an empty list gives 0.
            // Items must be non-null, and only the append path updates ProjectInfo.Current.
            set
            {
                int max_id = -1;
                foreach (ProjectInfo item in this.Items)
                {
					max_id = Math.Max (max_id, item.EntryID);
                    if (value.CompareTo(item) == 0)
                    {
                        this.CurrentEntryID = item.EntryID;
                        return;
                    }
                }
                // If value does not derive from ProjectInfo, info is null and the next line throws
                // NullReferenceException.
                ProjectInfo info = value as ProjectInfo;
                info.EntryID = max_id + 1;
                this.Items.Add(info);
                this.CurrentEntryID = info.EntryID;
                ProjectInfo.Current = info;
            }
        }

        /// <summary>
        /// Items starts null, so the getter returns null until a list is assigned.
        /// </summary>
        public ProjectConfiguration()
        {
            this.CurrentEntryID = -1;
            this.Items = null;
        }
        public ProjectConfiguration(int currentID, List<ProjectInfo> list)
        {
            this.CurrentEntryID = currentID;
            this.Items = list;
        }
    }
}
