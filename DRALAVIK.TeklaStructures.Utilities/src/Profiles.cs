using System;
using System.IO;
using System.Reflection;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Model;

namespace DRALAVIK.TeklaStructures.Utilities
{
    /// <summary>
    /// Installs the embedded parametric profile definitions into the open model and builds the
    /// profile strings that use them. InitDone belongs to each instance, so a new Profiles object
    /// checks the catalog again.
    /// </summary>
    public class Profiles
    {
        #region Members

        private static readonly Assembly CurrentAssembly = typeof(Profiles).Assembly;

        private const string ProfilePrefix = "LI_";

        /// <summary>
        /// Only manifest resources whose names start with this text count as profiles. The key is
        /// the text after the last dot, so "Resources.DRALAVIK.Profiles.LI_CAP" yields the key
        /// "LI_CAP".
        /// </summary>
        private const string ProfileResNameStart = "Resources.DRALAVIK.Profiles." + ProfilePrefix;

        /// <summary>
        /// Filled on first use and then shared by all instances for the life of the process.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> _DralavikProfiles = null;

        private bool InitDone = false;
        #endregion

        #region Properties

        /// <summary>
        /// These give "LI_D", "LI_BL", "LI_PL_V", "LI_CAP" and "LI_SPHERE". Every generated profile
        /// string starts with one of them.
        /// </summary>
        public static string CirclePrefix { get; } = ProfilePrefix + 'D';
        public static string PlatePrefix { get; } = ProfilePrefix + "BL";
        public static string PyramidPrefix { get; } = ProfilePrefix + "PL_V";
        public static string CapPrefix { get; } = ProfilePrefix + "CAP";
        public static string SpherePrefix { get; } = ProfilePrefix + "SPHERE";

        private static System.Collections.Generic.Dictionary<string, string> DralavikProfiles {
            get {
                if (_DralavikProfiles == null) {
                    _DralavikProfiles = new System.Collections.Generic.Dictionary<string, string>();
                    foreach( string resName in System.Linq.Enumerable.Where(CurrentAssembly.GetManifestResourceNames(), (string resName) => { return resName.StartsWith(Profiles.ProfileResNameStart); }) ) {
                        // Dictionary.Add throws ArgumentException if two resources end in the same
                        // last segment.
                        _DralavikProfiles.Add(resName.Substring(resName.LastIndexOf('.') + 1), resName);
                    }
                }

                return _DralavikProfiles;
            }
        }

        CatalogHandler CatalogHandler { get; set; } = new CatalogHandler();

        Model Model { get; set; } = new Model();
        #endregion

        #region constructor

        public Profiles()
        {
        }
        #endregion

        /// <summary>
        /// Copies one embedded resource to DestinationDirectory as ProfileName.clb. If that file
        /// exists, the name gets the first free suffix: LI_D.clb, then LI_D_01.clb, LI_D_02.clb,
        /// and after 99 the suffix grows to three digits. Any exception, including a missing
        /// resource, makes it return false.
        /// </summary>
        static bool SaveProfileResourceAsClbFile(string ProfileName, string resName, string DestinationDirectory) {
            try {
                if (!Directory.Exists(DestinationDirectory)) {
                    Directory.CreateDirectory(DestinationDirectory);
                }

                using (Stream resStream = CurrentAssembly.GetManifestResourceStream(resName) ?? throw new System.ArgumentException("No such resource", resName) ) {
                    string clbFile = Path.Combine(DestinationDirectory, ProfileName + ".clb");
                    if (File.Exists(clbFile)) {
                        for (int i = 1; ; ++i) {
                            clbFile = Path.Combine(DestinationDirectory, string.Format("{0}_{1:D2}.clb", ProfileName, i));
                            if( !File.Exists(clbFile) )
                                break;
                        }
                    }

                    using( Stream clb = File.OpenWrite(clbFile) ) {
                        resStream.CopyTo(clb);
                    }
                }

                return true;
            }
            catch( Exception ) {
                return false;
            }
        }

        #region methods
        /// <summary>
        /// This function should be called once,
        /// before the APP_NAME model will be generated.
        /// It may throw an exception, which description and
        /// Information content shows the next steps.
        /// </summary>
        public void Initialize() {

            if( InitDone )
                return;

            if( !Model.GetConnectionStatus() ) {
                throw new Exception("Can not get a connection to Tekla Structures process!");
            }

            if( !CatalogHandler.GetConnectionStatus() ) {
                throw new Exception("Can not get a connection to Tekla Structures catalog handler!");
            }

            // Definitions are written into the ParametricProfiles folder inside the current model
            // folder.
            string tsParamProfilesDir = Path.Combine( Model.GetInfo().ModelPath, "ParametricProfiles" );

            bool AddedProfilesHasToReopenModel = false;

            foreach ( var kvp in DralavikProfiles ) { 
                string profile = kvp.Key;

                ParametricProfileItem pi = new ParametricProfileItem();
                // Select returns false when the catalog does not know this profile name, so only
                // unknown profiles are written.
                if( !pi.Select(profile) )
                {
                    AddedProfilesHasToReopenModel = true;

                    string resName = kvp.Value;

                    SaveProfileResourceAsClbFile(profile, resName, tsParamProfilesDir);
                }
            }

            // Throwing after the loop writes every missing profile before the user is asked once.
            // InitDone stays false, so the next call checks again.
            if ( AddedProfilesHasToReopenModel ) {
                throw new MissingProfileException() { UserShown = true, Info = MissingProfileException.Result.ProfilesAdded };
            }

            this.InitDone = true;
        }

        /// <summary>
        /// Returns a profile string for a plate.
        /// </summary>
        /// <param name="h">Plate height.</param>
        /// <returns>An "LI_BL..." profile string.</returns>

        public string Plate(double h)
        {
            return string.Format("{0}{1}", PlatePrefix, h.ToProfile());
        }

        /// <summary>
        /// Returns a profile string for a rectangle.
        /// </summary>
        /// <param name="h">Height.</param>
        /// <param name="b">Width.</param>
        /// <returns>An "LI_BL..." profile string.</returns>
        public string Rectangle(double h, double b)
        {
            // The result has the form "LI_BL{h}*{b}", with each value passed through ToProfile.
            return string.Format("{0}{1}*{2}", PlatePrefix, h.ToProfile(), b.ToProfile());
        }

        /// <summary>
        /// Returns a profile string for a circle.
        /// </summary>
        /// <param name="d">Diameter.</param>
        /// <returns>An "LI_D..." profile string.</returns>
        public string Circle(double d)
        {
            return string.Format("{0}{1}", CirclePrefix, d.ToProfile());
        }

        /// <summary>
        /// Returns a profile string for a snout.
        /// </summary>
        /// <param name="bd">Diameter at begin.</param>
        /// <param name="td">Diameter at end.</param>
        /// <param name="ze">Len.</param>
        /// <returns>An "LI_D..." profile string.</returns>
        public string Snout(double bd, double td, double ze)
        {
            // Only zero ze is supported; any other value throws. Each diameter is written twice,
            // giving the form "LI_D{bd}*{bd}-{td}*{td}".
            if (ze != 0) { throw new NotImplementedException("snout with offset not implemented"); }
            return string.Format("{0}{1}*{2}-{3}*{4}", CirclePrefix, bd.ToProfile(), bd.ToProfile(), td.ToProfile(), td.ToProfile());
        }

        public string Pyramid(double h, double b, double he, double be, double ye, double ze)
        {
            // ye and ze are rounded down rather than passed through ToProfile, so 12.7 becomes 12
            // and -0.5 becomes -1.
            return string.Format("{0}{1}*{2}*{3}*{4}*{5}*{6}", PyramidPrefix, h.ToProfile(), b.ToProfile(), he.ToProfile(), be.ToProfile(), Math.Floor(ye), Math.Floor(ze));
        }

        /// <summary>
        /// Returns a rotation profile string (cap).
        /// </summary>
        /// <param name="d">Diameter.</param>
        /// <param name="h">Height.</param>
        /// <returns>An "LI_CAP..." profile string.</returns>
        public string Cap(double d, double h)
        {
            return string.Format("{0}{1}", CapPrefix, d.ToProfile());
        }
        public string Sphere(double d)
        {
            return string.Format("{0}{1}", SpherePrefix, d.ToProfile());
        }
        #endregion
    }
}
