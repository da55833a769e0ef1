/*
 * Persists a settings object supplied by a derived class as XML in a per-user folder named after
 * the plugin assembly. Derived classes provide the file name, the object's type and the object
 * itself. SaveUserSettings serializes that object. LoadUserSettings replaces it either with the
 * file's content or, when the file is missing, unreadable or empty, with a fresh default instance
 * that is then written back.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using Bricscad.ApplicationServices;
using DRALAVIK.Support.Classes;

namespace DRALAVIK.BricsCAD.Plugin
{
  public abstract class PluginSettingsBase
  {
    protected abstract string UserConfigFileName { get; }
    /// <summary>
    /// XmlSerializer and Activator.CreateInstance both require this type to have a public
    /// parameterless constructor.
    /// </summary>
    protected abstract Type ConfigObjectType { get; }
    protected abstract object ConfigObject { get; set; }

    /// <summary>
    /// For example, a plugin at C:\x\Evn.dll with file name s.xml gives %APPDATA%\DRALAVIK\BricsCAD
    /// plugins\Evn\s.xml.
    /// </summary>
    private string UserConfigFile =>
      Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ), "DRALAVIK",
        "BricsCAD plugins", Path.GetFileNameWithoutExtension( Assembly.GetExecutingAssembly().Location ), UserConfigFileName );

    /// <summary>
    /// Save individ settings.
    /// </summary>
    public void SaveUserSettings()
    {
      try
      {
        // If creating the directory fails, the error is shown, but the write below is still
        // attempted and reports its own error.
        string directoryName = Path.GetDirectoryName( UserConfigFile );
        if( !Directory.Exists( directoryName ) )
          Directory.CreateDirectory( directoryName );
      }
      catch( Exception ex )
      {
        GlobalFunctions.LogAndPrint( ex );
        GlobalFunctions.ShowExceptionMessage( Properties.Resources.CanTCreateDirectoryForUserSettingsFile, ex );
      }

      try
      {
        var xmlCfg = new XmlSerializer( ConfigObjectType );

        // Overwrites any existing file, writing UTF-8 without a byte-order mark and indenting with
        // one tab per level.
        using( XmlTextWriter textWriter = new XmlTextWriter( UserConfigFile, new UTF8Encoding() ) )
        {
          textWriter.Formatting = Formatting.Indented;
          textWriter.Indentation = 1;
          textWriter.IndentChar = '\t';
          xmlCfg.Serialize( textWriter, ConfigObject );
        }
      }
      catch( Exception ex )
      {
        GlobalFunctions.LogAndPrint( ex );
        GlobalFunctions.ShowExceptionMessage( ex );
      }
    }

    /// <summary>
    /// Read individ settings.
    /// </summary>
    public void LoadUserSettings()
    {
      if( File.Exists( UserConfigFile ) )
      {
        try
        {
          var xmlCfg = new XmlSerializer( ConfigObjectType );

          using( FileStream textReader = File.OpenRead( UserConfigFile ) )
          {
            var reader = new XmlTextReader( textReader );
            // A file containing a DTD throws here and lands in the catch, so defaults are
            // restored.
            reader.DtdProcessing = DtdProcessing.Prohibit;

            ConfigObject = xmlCfg.Deserialize( reader );

            // A null deserialization result is treated like a missing file: defaults are created
            // and saved immediately.
            if( ConfigObject == null )
            {
              ConfigObject = Activator.CreateInstance( ConfigObjectType );
              SaveUserSettings();
            }

            // Only this successful path skips the reset to defaults at the end of the method.
            return;
          }
        }
        catch( Exception ex )
        {
          GlobalFunctions.LogAndPrint( ex );
          var pluginDllPath = Assembly.GetExecutingAssembly().Location;
          var fileInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo( pluginDllPath );
          var productName = fileInfo.ProductName;
          var message = string.Format( Properties.Resources.Cannot_load_user_configuration_X0_Restoring_defaults, ex.Message );
          // After the warning, execution falls through and the unreadable file is overwritten with
          // defaults.
          var result = MessageBox.Show( message, productName, MessageBoxButton.OK, MessageBoxImage.Exclamation );
        }
      }
      else
      {
        var documentManager = Bricscad.ApplicationServices.Application.DocumentManager;
        // With no active document, the message is silently skipped.
        documentManager.MdiActiveDocument?.Editor.WriteMessage( Properties.Resources.UserConfigurationFileDoesnTExistUsingDefau );
      }

      // Reached for a missing file or a failed load. It discards any previous ConfigObject and
      // persists defaults.
      ConfigObject = Activator.CreateInstance( ConfigObjectType );
      SaveUserSettings();
    }
  }
}
