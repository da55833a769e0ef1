/*
 * Entry point to a LICAD server. Static helpers check whether the server's COM classes are
 * registered, sort a server or version name into a product line, and build the wrapper. The
 * abstract base creates the server's Application object, asks the subclass for a fixed version
 * label, and leaves support generation, deletion and project lookup to subclasses. OleLicadV10
 * chooses between two call forms by comparing the server-reported Version with 10.3: newer servers
 * get a project database argument built from ProjectInfo, and older ones get project values inside
 * the input data.
 */
using DRALAVIK.LICAD.COM.Interop.Interfaces;
using DRALAVIK.Support.Interface;
using DRALAVIK.Support.OLE;
using DRALAVIK.Support.OLE.Project;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace DRALAVIK.LICAD.COM.Interop.Classes
{
    public abstract class OleLicad : COMwrapper, IOleLicad
    {
        //selection of all known types of strings referring to a version number of LICAD
        public static IEnumerable<string> KnownVersionStrings => new[] { "2020","V10","V11","V10/11",    "2010","V9",    "RS","R S", "2010RS",   "RSEN","RS EN","RS_EN"};
        #region some utils
        /// <summary>
        /// Null when no class is registered; server "LICAD13" and name "Pipe" look up ProgID
        /// "LICAD13.Pipe".
        /// </summary>
        private static System.Type GetLicadType(string LicadOleServerName, string name)
        {
            var progID=LicadOleServerName + "." + name;
            var type = System.Type.GetTypeFromProgID(progID);
            return type;
        }
        private static bool TypeExists(System.Type type)
        {
            return type != null;
        }
        #endregion

        #region OLE instanciation
        /// <summary>
        /// A server named LICAD13, in any case, is judged by its Application class alone; any other
        /// server also needs Pipe, Point and ConnectionPointCollection to be registered. OleName
        /// must not be null.
        /// </summary>
        public static bool IsLicadInstalled(string OleName)
        {
            var LicadVersionType = GetLicadType(OleName, "Application");
            if (OleName.ToUpperInvariant() == "LICAD13")
                return TypeExists(LicadVersionType);
            else
            {
                 var LicadPipeType = GetLicadType(OleName, "Pipe");
                 var LicadPointType = GetLicadType(OleName, "Point");
                 var LicadSupport2Collection = GetLicadType(OleName, "ConnectionPointCollection");

                return TypeExists(LicadVersionType) && TypeExists(LicadPipeType) && TypeExists(LicadPointType) && TypeExists(LicadSupport2Collection);
            }
        }
        /// <summary>
        /// Matching happens after upper-casing, so "v13" and "licad13" count as well; a null name
        /// throws NullReferenceException.
        /// </summary>
        public static bool IsLicad13_0(string OleName)
        {
            switch (OleName.ToUpperInvariant())
            {
                case "LICAD13":
                case "13":
                case "V13":
                    return true;
                default:
                    return false;
            }
        }
        public static bool IsLicad2020(string OleName)
        {
            switch (OleName.ToUpperInvariant())
            {
                case "LICAD2020":
                case "2020":
                case "V10":
                case "V11":
                case "V10/11":
                    return true;
                default:
                    return false;
            }
        }
        public static bool IsLicad2010(string OleName)
        {
            switch (OleName.ToUpperInvariant())
            {
                case "LICAD2010":
                case "2010":
                case "V9":
                    return true;
                default:
                    return false;
            }
        }
        public static bool IsLicadRS(string OleName)
        {
            switch (OleName.ToUpperInvariant())
            {
                case "LICAD2010RS":
                case "2010RS":
                case "R S":
                case "RS":
                    return true;
                default:
                    return false;
            }
        }
        public static bool IsLicad_RS_EN(string OleName)
        {
            switch (OleName.ToUpperInvariant())
            {
                case "LICAD_RS_EN":
                case "RSEN":
                case "RS EN":
                case "RS_EN":
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Returns the V13.0 wrapper for every name; the name serves only as the ProgID prefix.
        /// </summary>
        public static IOleLicad CreateInstance(string OleName)
        {
            return new OleLicadV13_0(OleName);
        }
        #endregion

        #region constructors
        protected string _LicadVersion = "";
        /// <summary>
        /// By the time Set_LicadVersion runs, the base constructor has created the Application
        /// object, or left it null if the ProgID is unknown.
        /// </summary>
        protected OleLicad(string OleServer)
            : base(OleServer, "Application")
        {
            _OleServer = OleServer;
            // This virtual call runs the subclass override before the subclass constructor body,
            // so an override must not rely on subclass fields; the V10 and V13.0 overrides return
            // constants.
            _LicadVersion = Set_LicadVersion();
            // A null or empty label aborts construction.
            if (string.IsNullOrEmpty(_LicadVersion)) throw new Exception("Implementation of method Set_LicadVersion does not return a valid string!");
            // nothing to do
        }
        protected abstract string Set_LicadVersion();
        #endregion

        #region IOleLicad impl.
        public abstract IOleSupport GenerateSupport(InputParameters input);
        public abstract void DeleteSupport(string HangerMarkNo, object LicadDrwNo);
        public abstract IBaseOleProjectInfo GetProjectInfo();

        //you can set project info in order to select which LICAD project to use for support placements
        public IProjectInfo ProjectInfo { get; set; }
        public string LicadVersion
        {
            get { return _LicadVersion; }
        }
        //e.g. "LICAD13.1"
        public string LicadOleServer
        {
            get { return _OleServer ?? ""; }
        }
        //LICAD version string returned from COM object e.g. "V 10.2", "RS Anybody Version 9.2.0.0", "V9.2 3"
        public string Version
        {
            // Reads the COM property Version; null when the read fails.
            get { return GetStringPropertyValue(); }
        }
        #endregion


    }
    public class OleLicadV10 : OleLicad
    {
        #region constructors
        public OleLicadV10(string OleName) : base(OleName) { }
        #endregion
        protected override string Set_LicadVersion() => "V 10";
        /// <summary>
        /// Calls the server method GenerateSupport, taking the name from the running method. The
        /// comparison is 0 or more when the server version is at least 10.3 over the common parts.
        /// "V 10.4" gives [10,4] against [10,3], so +1 and the new form; "V9.2 3" gives [9,2], so
        /// -1 and the old form.
        /// </summary>
        public override IOleSupport GenerateSupport(InputParameters input)
        {
            var inputX = new OleSupportInputData(LicadOleServer, input);

            //LICAD versions 10.3 and above
            if (0 <= VersionCompare("10.3", Version))
            {
                // The project database wrapper goes first and is null when ProjectInfo is unset; a
                // failed call yields null and no support.
                var support = CallMethod(MethodBase.GetCurrentMethod().Name, new object[] { GetProjectDatabase(), inputX });
                return support == null ? null : new OleSupportV10(support);
            }
            //older versions of LICAD
            else
            {
                //ProjectId, ProjectDatabasePath werden durch LICAD VB-Methode write_Data_X nicht ausgewertet, da diese bereits als OleProjektinfo im aufrufenden Programm in Version 10.3 und aufwaerts uebergeben werden.
                if (inputX.IsProjectIdAvailable) inputX.ProjectID = ProjectInfo?.ProjectID ?? 0;
                // With no ProjectInfo, the id becomes 0 and this path an empty string; each is set
                // only when the input data reports it as available.
                if (inputX.IsProjectDatabasePathAvailable) inputX.ProjectDatabasePath = ProjectInfo?.Name ?? String.Empty;

                var support = CallMethod(MethodBase.GetCurrentMethod().Name, new object[] { inputX });
                return (support == null) ? null : new OleSupportV10(support);
            }
        }

        /// <summary>
        /// Codes 0, 1 and 2 count as success; each listed negative code throws a LicadException
        /// with its resource message, and any other code throws with the number formatted in. The
        /// result is unboxed to int, so the server must return an integer code; the catch only
        /// rethrows.
        /// </summary>
        public override void DeleteSupport(string HangerMarkNo, object LicadDrwNo)
        {
            int hr;
            try
            {
                //LICAD versions 10.3 and above
                if (0 <= VersionCompare("10.3", Version))
                {
                    hr = (int)CallMethod(MethodBase.GetCurrentMethod().Name, new object[] { GetProjectDatabase(), HangerMarkNo, LicadDrwNo });
                }
                //older versions of LICAD
                else
                {
                    // Older servers receive 0 in the project database position.
                    hr = (int)CallMethod(MethodBase.GetCurrentMethod().Name, new object[] { 0, HangerMarkNo, LicadDrwNo });
                }
            }
            catch (Exception)
            {
                throw;
            }

            switch (hr)
            {
                case 0:
                case 1:
                case 2:
                    break;
                case -1: throw new LicadException(Support.OLE.Properties.Resources.ErrorLICADProjectDirectoryDoesnTExist);
                case -2: throw new LicadException(Support.OLE.Properties.Resources.ErrorLICADProjectDirectoryNotSpecified);
                case -3: throw new LicadException(Support.OLE.Properties.Resources.ErrorLICADDrawingNumberNotSpecified);
                case -4: throw new LicadException(Support.OLE.Properties.Resources.ErrorLICADDrawingNumberHasWrongFormat);
                case -94: throw new LicadException(Support.OLE.Properties.Resources.ErrorFileKonstz8DbDoesnTExistInLICADProjec);
                case -95: throw new LicadException(Support.OLE.Properties.Resources.ErrorFileKonstr8DbDoesnTExistInLICADProjec);
                case -96: throw new LicadException(Support.OLE.Properties.Resources.ErrorFileKonbtl8DbDoesnTExistInLICADProjec);
                case -97: throw new LicadException(Support.OLE.Properties.Resources.ErrorFileKonetr8DbDoesnTExistInLICADProjec);
                case -98: throw new LicadException(Support.OLE.Properties.Resources.ErrorCheckIfSupportExistFailed);
                case -99: throw new LicadException(Support.OLE.Properties.Resources.ErrorDuringDeletionOfSupportInLICAD);

                default: throw new LicadException(string.Format(Support.OLE.Properties.Resources.UnknownErrorX0Occured, hr));
            }
        }

        /// <summary>
        /// Reads ProjectDatabase by explicit name: an object exposing a Host property becomes
        /// remote, any other becomes local, and a failed read gives null.
        /// </summary>
        public override IBaseOleProjectInfo GetProjectInfo()
        {
            var project = GetPropertyValue("ProjectDatabase");

            //handle remote or local project directory
            if (project != null)
            {
                var members = TypeDescriptor.GetProperties(project);
                foreach (PropertyDescriptor m in members)
                {
                    if (m.Name.Equals("Host"))
                    {
                        return new OleRemoteProjectInfo(project);
                    }
                }
                //default is local
                return new OleLocalProjectInfo(project);
            }
            else return null;
        }

        //helper method
        private IBaseOleProjectInfo GetProjectDatabase()
        {
            // Builds a fresh wrapper from ProjectInfo on each call; null when ProjectInfo is
            // unset.
            IBaseOleProjectInfo ret = null;
            if (ProjectInfo != null)
            {
                //Projekt databse is a remoteProject
                if (ProjectInfo.Location != Kind.Local)
                {
                    // Host and Port come from IRemoteInfo; a ProjectInfo that does not implement
                    // it gives an empty host and port 0. Name is the database here and the
                    // directory in the local case.
                    ret = new OleRemoteProjectInfo(LicadOleServer)
                    {
                        Host = (ProjectInfo as Support.OLE.Project.IRemoteInfo)?.Host ?? String.Empty,
                        Port = (ProjectInfo as Support.OLE.Project.IRemoteInfo)?.Port ?? 0,
                        Database = ProjectInfo.Name
                    };
                }
                //Projekt databse is a localProject
                else
                {
                    ret = new OleLocalProjectInfo(LicadOleServer) { Directory = ProjectInfo.Name };
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns +1 when version1 is lower, -1 when higher, and 0 when equal over the common
        /// parts. Only the first run of dot-separated digits in each string is compared, and text
        /// around it is ignored; a string without digits throws FormatException. Example:
        /// ("10.3", "10.4") gives +1, and ("10.3", "10.3.1") gives 0 because only
        /// two parts are compared.
        /// </summary>
        private int VersionCompare(string version1, string version2)
        {
            // Convert.ToInt32 throws OverflowException for a part beyond the int range.
            var v1 = Regex.Match(version1, @"\d+(\.\d+)*").Value.Split('.').Select(v => Convert.ToInt32(v)).ToArray();
            var v2 = Regex.Match(version2, @"\d+(\.\d+)*").Value.Split('.').Select(v => Convert.ToInt32(v)).ToArray();

            for (int v = 0, count = Math.Min(v1.Length,v2.Length); v < count; v++)
            {
                if (v1[v] < v2[v]) return +1;
                if (v1[v] > v2[v]) return -1;
            }
            return 0;
        }
    }
}
