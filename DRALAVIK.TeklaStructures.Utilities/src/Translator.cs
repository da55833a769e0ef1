using Tekla.Structures.Datatype;
using Tekla.Structures.Dialog;

using System.Windows;
using System.Reflection;
using System.Collections.Generic;
using System;
using TsDialogs = Tekla.Structures.Dialog.Dialogs;
using Localization = Tekla.Structures.Dialog.Localization;


namespace DRALAVIK.TeklaStructures.Utilities
{
    /// <summary>
    /// Singleton translator-class for localization of messages in the Tekla Structures language based on .ail files
    /// </summary>
    public class Translator
    {
        #region Singleton

        /// <summary>
        /// Dictionary to hold a translator for each calling assembly
        /// </summary>
        private readonly static Dictionary<string, Translator> instances = new Dictionary<string, Translator>();

        /// <summary>
        /// Get an instance of the translator for the calling assembly
        /// </summary>
        public static Translator Instance
        {
            // The cache is keyed by the calling assembly's full name, so each assembly gets its
            // own translator and loads its own .ail file.
            get
            {
                var key = Assembly.GetCallingAssembly();
                var name = key.FullName;

                if (instances.TryGetValue(name, out var instance)) return instance;

                instance = new Translator(key);
                instances.Add(name, instance);

                return instance;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// A localisation object using the .ail files of the calling assembly
        /// </summary>
        private Localization Localizer { get; set; }

        /// <summary>
        /// The calling assembly
        /// </summary>
        private Assembly Assembly { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Translator constructor
        /// </summary>
        private Translator(Assembly assembly)
        {
            Assembly = assembly;
            try
            {
                try
                {
                    // The .ail file must sit beside the assembly under the same name, e.g. Foo.dll
                    // → Foo.ail.
                    string path = System.IO.Path.ChangeExtension(Assembly.Location, "ail");
                    Localizer = new Localization();
                    Localizer.LoadAilFile(path);
                    TsDialogs.SetSettings(string.Empty);
                    Localizer.Language = (string)Settings.GetValue("language");
                }
                catch (Exception ex)
                {
                    // Localizer is non-null only if the failure happened after it was created; in
                    // that case translation falls back to "enu". Otherwise it stays null and
                    // Translate returns every input unchanged.
                    if (Localizer != null)
                    {
                        Localizer.Language = "enu";
                        ErrorMsgbox($"Tekla.Structures.DRALAVIK.Translator:\n\nLanguage set to enu due to exception: \n\n{ex.ToString()}");
                    }
                    else
                    {
                        ErrorMsgbox($"Tekla.Structures.DRALAVIK.Translator:\n\nNo translation will be performed, because Translator can't be intialized due to exception: \n\n{ex.ToString()}");
                    }
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                }
            }
            catch (Exception ex)
            {
                ErrorMsgbox(ex.ToString());
            }
        }

        private static void ErrorMsgbox(string text)
        {
            MyMsgbox(text, MessageBoxImage.Error);
        }
        private static void MyMsgbox(string text, MessageBoxImage icon)
        {

            var titletext = "LICAD4TS";
            // The caption follows the icon: Error, Information or Warning, and any other icon
            // keeps the default title.
            if (icon == MessageBoxImage.Error) titletext = "Error";
            if (icon == MessageBoxImage.Information) titletext = "Information";
            if (icon == MessageBoxImage.Warning) titletext = "Warning";

            MessageBox.Show(messageBoxText: text, caption: titletext,
                    button: MessageBoxButton.OK, icon: icon,
                    defaultResult: MessageBoxResult.OK, options: MessageBoxOptions.ServiceNotification);

        }
        #endregion

        #region Methods

        /// <summary>
        /// Translate a given string if translation is available.
        ///
        /// Returns the input string if no translation is possible.
        /// </summary>
        /// <param name="str">The string to translate</param>
        /// <returns>The translation of the give string</returns>
        public string Translate(string str)
        {
            try
            {
                // A null Localizer or a null result from GetText returns the input string. An
                // exception shows an error box and also returns the input.
                return Localizer?.GetText(str) ?? str;
            }
            catch (Exception ex)
            {
                ErrorMsgbox("DRALAVIK.TeklaStructures.Translator:\n\n" + ex.ToString());
                return str;
            }
        }
        #endregion
    }
}
