/*
 * Exception for missing profiles. It records whether the user has already seen it and, in Info,
 * how the profile check ended (NeedsAdministration by default). The parameterless form takes its
 * message from the translator.
 */
using System;


namespace DRALAVIK.TeklaStructures.Utilities
{
    public class MissingProfileException : Exception
    {
        public bool UserShown { get; set; } = false;
        public Result Info { get; set; } = Result.NeedsAdministration;
        public MissingProfileException() : 
            base(Translator.Instance.Translate("albl_missing_profiles"))
        {
        }

        public MissingProfileException(string message) : base(message)
        {
        }

        public enum Result
        {
            ProfilesAdded,
            NeedsAdministration,
            AmbiguousProfiles,
            Canceled
        }
    }
}
