/*
 * Keeps a project configuration as XML in a user property of the open Tekla model and exposes the
 * current project from it. Initialize connects to the model, clears the configuration, reads it
 * back from the property and publishes its current project to ProjectInfo.Current. WriteToModel
 * stores the configuration in the same property and reads it back to check it. On a mismatch it
 * shows an error and writes a single space, which ReadFromModel skips. All methods share the
 * static info and ProjectConfiguration fields, so Initialize must run before the rest.
 */
using System;
using System.Reflection;
using System.Windows;
using DRALAVIK.Support.OLE.Project;
using DRALAVIK.TeklaStructures.Utilities;
using DRALAVIK.Utilities.Logging;
using Tekla.Structures;
using Tekla.Structures.Model;
using ProjectInfo = DRALAVIK.Support.OLE.Project.ProjectInfo;

namespace DRALAVIK.TeklaStructures.RunLicad
{
   public static class Settings
   {
      /// <summary>
      /// Returns the item whose EntryID equals CurrentEntryID, or null when the configuration, its
      /// item list or a matching item is missing.
      /// </summary>
      public static IProjectInfo CurrentProject
      {
         get
         {
            if (ProjectConfiguration is null) return null;
            if (ProjectConfiguration.Items is null) return null;
            foreach (ProjectInfo item in ProjectConfiguration.Items)
               if (item.EntryID == ProjectConfiguration.CurrentEntryID) return item;
            return null;
         }
      }

      public static void Initialize()
      {
         Tekla.Structures.Model.Model model = new();
         // Without a model connection info is null, so reading and writing the configuration
         // both do nothing.
         info = model.GetConnectionStatus() ? model.GetProjectInfo() : null;
         // Cleared first so that a missing or unreadable property leaves no configuration from an
         // earlier call.
         ProjectConfiguration = null;
         ReadFromModel();
         ProjectInfo.Current = ProjectConfiguration?.CurrentProject;
      }

      private static readonly string Licad4TSkey = "Licad4TS.LICAD.10.Project";
      private const string APP_NAME = "RunLicad - Settings";
      private static ProjectConfiguration ProjectConfiguration;
      private static Tekla.Structures.Model.ProjectInfo info;

      private static void ReadFromModel()
      {
         string value = string.Empty;
         // A parse error is shown to the user and leaves the configuration null.
         if ((info?.GetUserProperty(Licad4TSkey, ref value) ?? false) && !value.Equals(" "))
         {
            try
            {
               ProjectConfiguration = (ProjectConfiguration)value.ToProjectConfiguration();
            }
            catch (Exception e)
            {
               Logger.ShowExceptionMessage(e);
            }
         }
      }

      private static void WriteToModel()
      {
         try
         {
            if (!(ProjectConfiguration is null))
            {
               string s = ProjectConfiguration.ToXml();
               if (!(info?.SetUserProperty(Licad4TSkey, s) ?? false))
                  MessageBox.Show(Translator.Instance.Translate("albl_ErrWritingModel"), APP_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
               string test = "";
               // Reading the value back catches a write that reports success but stores different
               // text; the stored text must equal s exactly.
               if (!(info?.GetUserProperty(Licad4TSkey, ref test) ?? false) || !s.Equals(test))
               {
                  MessageBox.Show(Translator.Instance.Translate("albl_ErrWritingModel") + " (2)", APP_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
                  info?.SetUserProperty(Licad4TSkey, " ");
               }
            }
         }
         catch (Exception e)
         {
            Logger.ShowExceptionMessage(e);
         }
      }
      private static Identifier GetModelIdentifier(Tekla.Structures.Model.Model model)
      {
         PropertyInfo identifierProp = model.GetType().GetProperty(
             "Identifier",
             System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

         // If the model type has no such non-public property, identifierProp is null and this line
         // throws.
         return identifierProp.GetValue(model, null) as Identifier;
      }

      private static void SetModelUDA(Tekla.Structures.Model.Model model, String UDA, String Value)
      {

         var ModelIdentifier = GetModelIdentifier(model);

         // The Beam is only used to carry the model's identifier, so its user-property call works
         // on that identifier.
         var modelObject = new Beam();
         modelObject.Identifier = ModelIdentifier;

         modelObject.SetUserProperty(UDA, Value);
      }

      private static void GetModelUDA(Tekla.Structures.Model.Model model, String UDA, ref String Value)
      {
         var ModelIdentifier = GetModelIdentifier(model);

         var modelObject = new Beam();
         modelObject.Identifier = ModelIdentifier;

         modelObject.GetUserProperty(UDA, ref Value);
      }
   }
}
