/*
 * Lets a Tekla plug-in run the shared profile test as an extension method on its PluginBase. The
 * call and its boolean result pass straight through to ProfileTester.TestProfilesAndRestart with
 * the given application name.
 */
using System.Windows;
using Tekla.Structures.Model.Operations;
using Tekla.Structures.Plugins;
using Tekla.Structures.Model;
using DRALAVIK.Utilities.Logging;
using Tekla.Structures.Model.UI;
using DRALAVIK.Support.Interface;

using TSD = Tekla.Structures.Datatype;
using TSM = Tekla.Structures.Model;
using TSMO = Tekla.Structures.Model.Operations;
using TSP = Tekla.Structures.Plugins;
using TSMU = Tekla.Structures.Model.UI;
using static DRALAVIK.TeklaStructures.Utilities.ProfileTester;


namespace DRALAVIK.TeklaStructures.Utilities
{
    public static class PluginBaseExtension
    {
        /// <summary>
        /// test for Profiles and startup new Instance if needed
        /// </summary>
        public static bool TestProfilesAndRestart(this PluginBase plugin, string APP_NAME)
        {
            return ProfileTester.TestProfilesAndRestart(APP_NAME);
        }

    }
}
