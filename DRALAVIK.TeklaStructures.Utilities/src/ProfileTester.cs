/*
 * Checks that the plugin's parametric profiles exist in the open Tekla Structures model, and turns
 * the MissingProfileException raised by Profiles.Initialize into a user message and a boolean.
 * When Initialize has written missing profile files, the user is asked whether the model may be
 * saved, closed and reopened. True comes back only when nothing was missing or that reopen
 * succeeded. Exceptions of other types, such as the connection errors Initialize throws, pass
 * through to the caller.
 */
using System;
using System.Windows;
using Tekla.Structures.Model;

namespace DRALAVIK.TeklaStructures.Utilities
{
    static class ProfileTester
    {
        /// <summary>
        /// APP_NAME is the caption of every message box shown here. A false result means the user
        /// has already been told why the caller cannot go on.
        /// </summary>
        internal static bool TestProfilesAndRestart(string APP_NAME) {
            try {
                Profiles profiles = new Profiles();
                // A fresh Profiles object has InitDone false, so Initialize always runs its
                // checks. It returns normally only when every embedded profile is found in the
                // catalog; otherwise it writes the missing .clb files and throws.
                profiles.Initialize();

                return true;
            }
            catch (MissingProfileException missingProfile) {
                switch (missingProfile.Info) {
                    // Initialize wrote the missing profiles into the model's ParametricProfiles
                    // folder. OK starts the save, close and reopen sequence; Cancel returns false
                    // without touching the model.
                    case MissingProfileException.Result.ProfilesAdded:
                        if( System.Windows.MessageBox.Show(
                             Translator.Instance.Translate("albl_Reopen_Model_needed"),
                             APP_NAME,
                             System.Windows.MessageBoxButton.OKCancel,
                             MessageBoxImage.Asterisk,
                             MessageBoxResult.None,
                             MessageBoxOptions.ServiceNotification) == MessageBoxResult.OK ) {

                            // Check if model is saved. If not: save now with confirmation. After that reload model.

                            Model currentModel = new Model();
                            // The path is read while the model is still open, so the same model
                            // can be opened again after Close.
                            ModelInfo modelInfo = currentModel.GetInfo();
                            string currentModelPath = modelInfo.ModelPath;

                            ModelHandler modelHandler = new ModelHandler();

                            bool isSaved = modelHandler.IsModelSaved();
                            if( !isSaved ) {
                                // If the unsaved model cannot be saved, false is returned before
                                // Close, so the model stays open with its changes.
                                if( !modelHandler.Save("", "") ) {
                                    return false;
                                }
                            }
                            modelHandler.Close();
                            if( !modelHandler.Open(currentModelPath, false) ) {
                                // reopening of model failed
                                System.Windows.MessageBox.Show(
                                    Translator.Instance.Translate("albl_reopening_of_model_failed"),
                                    APP_NAME,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                                return false;
                            }
                            return true;
                        }
                        return false;

                    case MissingProfileException.Result.NeedsAdministration:
                        // The translated text is used as a format string, with a newline and hint
                        // texts as its arguments.
                        System.Windows.MessageBox.Show(
                             string.Format(Translator.Instance.Translate("albl_missing_profiles_needs_administration"), Environment.NewLine, "loo at XS_PROJECT, XS_FIRM, XS_PROFDB", "profitab.inp"),
                             APP_NAME,
                             MessageBoxButton.OK,
                             MessageBoxImage.Warning,
                             MessageBoxResult.None,
                             MessageBoxOptions.ServiceNotification);
                        return false;

                    case MissingProfileException.Result.AmbiguousProfiles:
                        System.Windows.MessageBox.Show(
                            string.Format(Translator.Instance.Translate("albl_ambiguous_profiles_needs_administration"), Environment.NewLine, "Look at XS_PROJECT, XS_FIRM. XS_PRFDB for profitab.inp file"),
                            APP_NAME,
                            System.Windows.MessageBoxButton.OK,
                            MessageBoxImage.Warning,
                            MessageBoxResult.None,
                            MessageBoxOptions.ServiceNotification);
                        return false;

                    // Canceled, and any value not matched above, end in the same stop message.
                    case MissingProfileException.Result.Canceled:
                    default:
                        System.Windows.MessageBox.Show(
                            Translator.Instance.Translate("albl_missing_profiles_plugin_cannot_proceed"),
                            APP_NAME,
                            MessageBoxButton.OK,
                            MessageBoxImage.Stop);
                        return false;
                }
            }
        }
    }
}
