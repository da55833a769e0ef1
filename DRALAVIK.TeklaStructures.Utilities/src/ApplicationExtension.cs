using System.Windows;
using static DRALAVIK.TeklaStructures.Utilities.ProfileTester;


namespace DRALAVIK.TeklaStructures.Utilities
{
    public static class ApplicationExtension
    {
        /// <summary>
        /// test for Profiles and startup new Instance if needed
        /// </summary>
        public static bool TestProfilesAndRestart(this Application application, string APP_NAME)
        {
            // The application instance is not used; the check depends only on APP_NAME.
            return ProfileTester.TestProfilesAndRestart(APP_NAME);
        }
    }
}
