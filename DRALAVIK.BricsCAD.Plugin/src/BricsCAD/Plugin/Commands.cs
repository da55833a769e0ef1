/*
 * Registers the plugin's BricsCAD commands: a settings dialog, windows for placing 3D and 2D
 * parts, L3D import with a file dialog or a typed path, a list of support marks, and support
 * creation in a chosen configuration. Most commands follow the same order: check that model space
 * is current, log the call, check the drawing settings, then do the work inside a try block.
 * Exceptions that reach these commands are shown through GlobalFunctions.ShowExceptionMessage,
 * mostly with a banner naming the command. The static m_LastConfigNo is shared state: the numbered
 * LICAD commands set it, lise_RunLicad_int hands it by reference to LICAD.CreateSupport, and
 * LICADmod sets it to -1 for one run and then restores it.
 */
using System;
using System.Text;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Bricscad.Windows;
using DRALAVIK.Plugin;
using DRALAVIK.Plugin.Views;
using DRALAVIK.Support.OLE;
using Application = Bricscad.ApplicationServices.Application;
using CommandMethod = Teigha.Runtime.CommandMethodAttribute;
using CommandFlags = Teigha.Runtime.CommandFlags;

namespace DRALAVIK.BricsCAD.Plugin
{
  /// <summary>
  /// CAD commands of the plugin; each one checks the drawing state first and reports failures in
  /// its own dialog instead of letting them reach the host.
  /// </summary>
  public class Commands
  {
    /// <summary>
    /// Every command name below is built from this prefix, so a non-empty value here renames all
    /// the commands at once.
    /// </summary>
    private const string CMD_PREFIX = "";
    private const string CMD_OPEN_SET_DIALOG = CMD_PREFIX + "LISET";
    private const string CMD_PLACE_PART3D = CMD_PREFIX + "LIPART3D";
    private const string CMD_PLACE_PART2D = CMD_PREFIX + "LIPART2D";
    private const string CMD_L3D_IMPORT = CMD_PREFIX + "L3DIMP";
    /// <summary>
    /// This is the typed-path variant of L3DIMP: lise_L3DimportNoGui reads the file path from the
    /// command line instead of a selection dialog.
    /// </summary>
    private const string CMD_L3D_IMPORT_NO_GUI = CMD_PREFIX + "-L3DIMP";
    private const string CMD_RUN_LICAD = CMD_PREFIX + "LICAD";
    private const string CMD_RUN_LICAD1 = CMD_PREFIX + "LICAD1";
    private const string CMD_RUN_LICAD2 = CMD_PREFIX + "LICAD2";
    private const string CMD_RUN_LICAD3 = CMD_PREFIX + "LICAD3";
    private const string CMD_RUN_LICAD4 = CMD_PREFIX + "LICAD4";
    private const string CMD_RUN_LICAD5 = CMD_PREFIX + "LICAD5";
    /// <summary>
    /// This command runs support creation with configuration -1 and does not keep that value
    /// afterwards.
    /// </summary>
    private const string CMD_RUN_LICAD_MOD = CMD_PREFIX + "LICADmod";
    private const string CMD_ANALYZE = CMD_PREFIX + "LIAnalyze";
    /// <summary>
    /// Support configuration 1 to 5 used by LICAD; it is passed by reference, so CreateSupport may
    /// change it for the next run.
    /// </summary>
    protected internal static int m_LastConfigNo = 1;

    private static bool IsDwgOk4PlugIn() // 26.09.2017
    {
      return true;
    }

    [CommandMethod( CMD_OPEN_SET_DIALOG, CommandFlags.NoUndoMarker | CommandFlags.InProgress )]
    public static void lise_set()
    {
      try
      {
        SettingsDialog settingsDialog = new SettingsDialog();
        // A new settings dialog is created on every call, while the part placement commands reuse
        // window instances held by Dialogs.
        Application.ShowModelessWindow( Application.MainWindow.Handle, settingsDialog );
      }
      catch( Exception ex )
      {
        // The banner holds a separator, the host version, the failing command's name and a closing
        // separator, and is shown together with the exception.
        var sInfos = "=========================================================================" + GlobalConsts.CRLF
          + String.Format( "AutoCAD version information: {0}{1}{2}"
                          , Application.Version, GlobalConsts.CRLF, GlobalConsts.CRLF )
          + "DRALAVIK plugin command \"" + CMD_OPEN_SET_DIALOG + "\" caused exception" + GlobalConsts.CRLF
          + "=========================================================================" + GlobalConsts.CRLF;
        GlobalFunctions.ShowExceptionMessage( sInfos, ex );
      }
    }

    [CommandMethod( CMD_PLACE_PART3D, CommandFlags.NoUndoMarker | CommandFlags.InProgress )]
    public static void lise_part3d()
    {
      // Placement is refused unless model space is current, before any logging or settings check.
      if( !IsModelSpaceActive() ) return;
      // The reflected method name, here lise_part3d, goes into the log line next to the command
      // name.
      var methodInfo = System.Reflection.MethodBase.GetCurrentMethod();
      GlobalFunctions.LogAndPrint( "Command " + CMD_PLACE_PART3D + " / method( " + methodInfo.Name + " ) called" );

      // The drawing settings are checked before the window opens and after the call has been
      // logged.
      CheckSettings.CheckDbSettings( false );
      if( !IsDwgOk4PlugIn() ) return;

      try
      {
        // Shows a shared window instance from Dialogs; being modeless, the command returns while
        // the window stays open.
        Application.ShowModelessWindow( Application.MainWindow.Handle, Dialogs.InsertPartWindow );
      }
      catch( Exception ex )
      {
        var sInfos = "=========================================================================" + GlobalConsts.CRLF
          + String.Format( "AutoCAD version information: {0}{1}{2}"
                          , Application.Version, GlobalConsts.CRLF, GlobalConsts.CRLF )
          + "DRALAVIK plugin command \"" + CMD_PLACE_PART3D + "\" caused exception" + GlobalConsts.CRLF
          + "=========================================================================" + GlobalConsts.CRLF;
        GlobalFunctions.ShowExceptionMessage( sInfos, ex );
      }
    }

    /// <summary>
    /// Returns false on any failure, so callers abort without a further message.
    /// </summary>
    static bool IsModelSpaceActive()
    {
      try
      {
        //Determine if modelspace is active
        var doc = Application.DocumentManager.MdiActiveDocument;
        // The access object is disposed when the check ends, whatever the result.
        using( DatabaseAccess dba = DatabaseAccess.Create( doc, false ) )
        {
          var edit = doc.Editor;

          using( var bt =
            (Teigha.DatabaseServices.BlockTable)dba.GetObject( dba.Database.BlockTableId, Teigha.DatabaseServices.OpenMode.ForRead ) )
          {
            // The ModelSpace key gives the id of the model space block record, which is then
            // compared with the database's current space.
            var idMspace = bt[Teigha.DatabaseServices.BlockTableRecord.ModelSpace];
            // Compares object ids, so a drawing with a layout tab current is refused.
            if( dba.Database.CurrentSpaceId != idMspace )
            {
              // The reason goes to the command line; the false result makes every caller return
              // without any further output.
              edit.WriteMessage( Environment.NewLine + " Modelspace is not the active view - command aborted!" );
              return false;
            }

            return true;
          }
        }
      }
      catch( Exception ex )
      {
        // Also runs when there is no active document; then this access throws again out of the
        // catch block.
        Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage( $"{Environment.NewLine}"
                                                                         + $"{Environment.NewLine}"
                                                                         + $"{ex}"
                                                                         + $"{Environment.NewLine} -- ABORT" );
      }

      // Reached only after the catch block has written the exception and "ABORT" to the command
      // line.
      return false;
    }

    /// <summary>
    /// Throws if the visual style dictionary has no "2dWireframe" entry, because GetAt does not
    /// return null.
    /// </summary>
    static bool Is2dWireFrameActive()
    {
      // The active document is used without a null check, so callers first run IsModelSpaceActive,
      // which fails when there is no usable document.
      var doc = Application.DocumentManager.MdiActiveDocument;
      var edit = doc.Editor;
      var db = doc.Database;

      using( var currentTask = db.TransactionManager.StartTransaction() )
      {
        var ViewPortTable = (Teigha.DatabaseServices.ViewportTable)currentTask.GetObject( db.ViewportTableId, Teigha.DatabaseServices.OpenMode.ForRead );
        // "*Active" selects the active viewport record, whose visual style is the one being
        // tested.
        var ViewPortTableRecordMain = (Teigha.DatabaseServices.ViewportTableRecord)currentTask.GetObject( ViewPortTable["*Active"], Teigha.DatabaseServices.OpenMode.ForRead );

        //BricsCAD: Gets the specified DBDictionary object identified by an ObjectId within the given Transaction
        var vsd = (Teigha.DatabaseServices.DBDictionary)currentTask.GetObject( db.VisualStyleDictionaryId, Teigha.DatabaseServices.OpenMode.ForRead );
        Teigha.DatabaseServices.ObjectId vs2dWireframeId = vsd.GetAt( "2dWireframe" );
        // Both ids refer to visual style objects, so any style other than the 2dWireframe entry,
        // for example a shaded one, gives false.
        return ViewPortTableRecordMain.VisualStyleId == vs2dWireframeId;
      }
    }

    [CommandMethod( CMD_PLACE_PART2D, CommandFlags.NoUndoMarker | CommandFlags.InProgress )]
    public static void lise_part2d()
    {
      // The model space check runs first, so Is2dWireFrameActive is only reached after the active
      // document has been read successfully.
      if( !IsModelSpaceActive() ) return;
      // Only a warning: placement continues in any other visual style.
      if( !Is2dWireFrameActive() )
        Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage( "\nJig can not be displayed correctly, because Visual Style not set to \"2D WireFrame\"\n" );

      var methodInfo = System.Reflection.MethodBase.GetCurrentMethod();
      GlobalFunctions.LogAndPrint( "Command " + CMD_PLACE_PART2D + " / method( " + methodInfo.Name + " ) called" );

      CheckSettings.CheckDbSettings( false );
      if( !IsDwgOk4PlugIn() ) return;

      try
      {
        // The shared 2D window instance from Dialogs is shown modeless, so the command ends while
        // the window remains open.
        Application.ShowModelessWindow( Application.MainWindow.Handle, Dialogs.InsertPart2DWindow );
      }
      catch( Exception ex )
      {
        var sInfos = "=========================================================================" + GlobalConsts.CRLF
          + String.Format( "AutoCAD version information: {0}{1}{2}"
                          , Application.Version, GlobalConsts.CRLF, GlobalConsts.CRLF )
          + "DRALAVIK plugin command \"" + CMD_PLACE_PART2D + "\" caused exception" + GlobalConsts.CRLF
          + "=========================================================================" + GlobalConsts.CRLF;
        GlobalFunctions.ShowExceptionMessage( sInfos, ex );
      }
    }

    // [01.03.2021]
    [CommandMethod( CMD_L3D_IMPORT, CommandFlags.NoUndoMarker | CommandFlags.InProgress )]
    public static void lise_L3Dimport()
    {
      // Same order as the 3D placement: model space, then log, then settings check, then the
      // action.
      if( !IsModelSpaceActive() ) return;

      var methodInfo = System.Reflection.MethodBase.GetCurrentMethod();
      GlobalFunctions.LogAndPrint( "Command " + CMD_L3D_IMPORT + " / method( " + methodInfo.Name + " ) called" );

      CheckSettings.CheckDbSettings( false );
      if( !IsDwgOk4PlugIn() ) return;

      try
      {
        // The user cancelling the file selection arrives as L3DImportAbortException and is only
        // logged, not shown as an error.
        L3DfileFuncs.SelectL3DFiles();
      }
      catch( L3DImportAbortException ex )
      {
        GlobalFunctions.LogAndPrint( ex );
        return;
      }
      catch( Exception ex )
      {
        var sInfos = "=========================================================================" + GlobalConsts.CRLF
           + String.Format( "AutoCAD version information: {0}{1}{2}"
                           , Application.Version, GlobalConsts.CRLF, GlobalConsts.CRLF )
           + "DRALAVIK plugin command \"" + CMD_L3D_IMPORT + "\" caused exception" + GlobalConsts.CRLF
           + "=========================================================================" + GlobalConsts.CRLF;
        GlobalFunctions.ShowExceptionMessage( sInfos, ex );
      }
    }

    /// <summary>
    /// Unlike the other commands this is an instance method; the host needs an instance of Commands
    /// to call it, but the method uses no instance state.
    /// </summary>
    [CommandMethod( CMD_L3D_IMPORT_NO_GUI, CommandFlags.NoUndoMarker | CommandFlags.InProgress )]
    public void lise_L3DimportNoGui()
    {
      if( !IsModelSpaceActive() ) return;

      var methodInfo = System.Reflection.MethodBase.GetCurrentMethod();
      GlobalFunctions.LogAndPrint( "Command " + CMD_L3D_IMPORT_NO_GUI + " / method( " + methodInfo.Name + " ) called" );

      CheckSettings.CheckDbSettings( false );
      if( !IsDwgOk4PlugIn() ) return;

      // Declared outside the try block so the catch block can name the file and try to read it.
      string l3dFile = string.Empty;
      try
      {

        PromptResult prs = Application.DocumentManager.MdiActiveDocument.Editor.GetString( Properties.Resources.EnterCompleteL3DFilePath );
        // Any status other than OK, such as a cancelled prompt, prints the cancel message with
        // this command's name and ends the command without an error dialog.
        if( prs.Status != PromptStatus.OK )
        {
          Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage( Environment.NewLine + string.Format( Properties.Resources.X0CommandCanceled, CMD_L3D_IMPORT_NO_GUI ) + Environment.NewLine );
          return;
        }
        l3dFile = prs.StringResult;
        // The extension test ignores case, so ".L3D" and ".l3d" both pass; a path without an
        // extension is rejected.
        if( System.IO.Path.GetExtension( l3dFile ).ToLowerInvariant().Equals( ".l3d" ) )
        {
          // A missing file only gets a command-line message; ImportL3DFile is called only for an
          // existing file with the right extension.
          if( System.IO.File.Exists( l3dFile ) )
          {
            L3DfileFuncs.ImportL3DFile( l3dFile );
          }
          else
          {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage( GlobalConsts.CRLF
                                                     + "File \"" + l3dFile + "\" not found - command canceled" + GlobalConsts.CRLF );
          }
        }
        else
        {
          Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage( GlobalConsts.CRLF
                                                   + "File extension is not: .L3D - command canceled" + GlobalConsts.CRLF );
        }
      }
      catch( Exception ex )
      {
        var sInfos = "=========================================================================" + GlobalConsts.CRLF
           + String.Format( "AutoCAD version information: {0}{1}{2}"
                           , Application.Version, GlobalConsts.CRLF, GlobalConsts.CRLF )
           + "DRALAVIK plugin command \"" + CMD_L3D_IMPORT_NO_GUI + "\" caused exception" + GlobalConsts.CRLF;
        // Reading the file has its own try with an empty catch, so a read failure cannot replace
        // the original exception; content then stays empty.
        string content = string.Empty;
        try
        {
          // l3dFile is still empty if the prompt itself threw, and then no content is read.
          if( System.IO.File.Exists( l3dFile ) )
          {
            content = System.IO.File.ReadAllText( l3dFile, Encoding.UTF8 );
          }
        }
        catch { }

        sInfos += "=========================================================================" + GlobalConsts.CRLF;
        sInfos += "L3D file name: " + l3dFile + GlobalConsts.CRLF;
        // An empty or unreadable file leads to the could-not-read line instead of the content
        // block.
        if( string.IsNullOrEmpty( content ) )
        {
          sInfos += "Could Not read content AddressOf L3D file" + GlobalConsts.CRLF;
        }
        else
        {
          sInfos += "L3D file content:" + GlobalConsts.CRLF;
          // The whole file text is appended to the message shown in the exception dialog.
          sInfos += content;
        }
        sInfos += "=========================================================================" + GlobalConsts.CRLF;

        GlobalFunctions.ShowExceptionMessage( sInfos, ex );
      }
    }

    /// <summary>
    /// Lists the supports of the drawing by hanger mark. BricsCAD has no pipe ports to connect a
    /// support to (BlockGroupSingleton.ConnectSupportToPipe), so every support is listed as not
    /// connected.
    /// </summary>
    [CommandMethod( CMD_ANALYZE, CommandFlags.UsePickSet )]
    public static void lise_analyze()
    {
      try
      {
        var doc = Application.DocumentManager.MdiActiveDocument;
        // The header line is built from resource strings; mark lines are appended below it.
        var text = new StringBuilder( Environment.NewLine + Properties.Resources.DRALAVIK_hangers + " - " + Properties.Resources.Not_connected + ":" );
        // This access is created with true as the second argument, while IsModelSpaceActive passes
        // false.
        using( DatabaseAccess dba = DatabaseAccess.Create( doc, true ) )
        {
          var bt = (Teigha.DatabaseServices.BlockTable)dba.GetObject( dba.Database.BlockTableId, Teigha.DatabaseServices.OpenMode.ForRead );
          // Every block table record is scanned, including model space, paper space and anonymous
          // blocks, so no block definition is left out.
          foreach( Teigha.DatabaseServices.ObjectId id in bt )
          {
            // The third argument opens erased records too; the next line then skips them.
            var btr = (Teigha.DatabaseServices.BlockTableRecord)dba.GetObject( id, Teigha.DatabaseServices.OpenMode.ForRead, true );
            if( btr.IsErased ) continue;
            // directOnly true returns only references that insert this block directly;
            // forceValidity false leaves unresolved references as they are.
            foreach( Teigha.DatabaseServices.ObjectId refId in btr.GetBlockReferenceIds( true, false ) )
            {
              var data = XData.GetExtensionData( dba, dba.GetObject( refId, Teigha.DatabaseServices.OpenMode.ForRead ) );
              // A reference without extension data, or without a Hangermark ASCII string, yields
              // null and adds no line.
              var mark = data == null ? null : XData.GetSupportValue( data, Teigha.DatabaseServices.DxfCode.ExtendedDataAsciiString, "Hangermark" )?.ToString();
              // Each mark gets its own line, so a mark found on several references appears once
              // for each of them.
              if( mark != null ) text.Append( Environment.NewLine + mark );
            }
          }
        }
        // The text is written even when no marks were found; then only the header line appears.
        doc.Editor.WriteMessage( text + Environment.NewLine );
      }
      catch( Exception ex )
      {
        // Unlike the other commands, the exception is shown without a banner naming the command.
        GlobalFunctions.ShowExceptionMessage( ex );
      }
    }

    [CommandMethod( CMD_RUN_LICAD, CommandFlags.NoUndoMarker | CommandFlags.WsNeeded | CommandFlags.InProgress )]
    public static void lise_RunLicad()
    {
      GlobalFunctions.LogAndPrint( "Command " + CMD_RUN_LICAD + " / method( " + System.Reflection.MethodBase.GetCurrentMethod().Name + " ) called" );
      // Keeps the last configuration chosen through LICAD1 to LICAD5 and resets anything outside 1
      // to 5 to 1.
      if( m_LastConfigNo < 1 || m_LastConfigNo > 5 ) m_LastConfigNo = 1;
      // The command name is passed only for the banner if the run throws.
      lise_RunLicad_int( CMD_RUN_LICAD );
    }

    [CommandMethod( CMD_RUN_LICAD1, CommandFlags.NoUndoMarker | CommandFlags.WsNeeded | CommandFlags.InProgress )]
    public static void lise_RunLicad1()
    {
      GlobalFunctions.LogAndPrint( "Command " + CMD_RUN_LICAD1 + " / method( " + System.Reflection.MethodBase.GetCurrentMethod().Name + " ) called" );
      // Setting the field before the run means a later plain LICAD reuses 1 unless CreateSupport
      // changes it through the ref parameter.
      m_LastConfigNo = 1;
      lise_RunLicad_int( CMD_RUN_LICAD1 );
    }

    [CommandMethod( CMD_RUN_LICAD2, CommandFlags.NoUndoMarker | CommandFlags.WsNeeded | CommandFlags.InProgress )]
    public static void lise_RunLicad2()
    {
      GlobalFunctions.LogAndPrint( "Command " + CMD_RUN_LICAD2 + " / method( " + System.Reflection.MethodBase.GetCurrentMethod().Name + " ) called" );
      m_LastConfigNo = 2;
      lise_RunLicad_int( CMD_RUN_LICAD2 );
    }

    [CommandMethod( CMD_RUN_LICAD3, CommandFlags.NoUndoMarker | CommandFlags.WsNeeded | CommandFlags.InProgress )]
    public static void lise_RunLicad3()
    {
      GlobalFunctions.LogAndPrint( "Command " + CMD_RUN_LICAD3 + " / method( " + System.Reflection.MethodBase.GetCurrentMethod().Name + " ) called" );
      m_LastConfigNo = 3;
      lise_RunLicad_int( CMD_RUN_LICAD3 );
    }

    [CommandMethod( CMD_RUN_LICAD4, CommandFlags.NoUndoMarker | CommandFlags.WsNeeded | CommandFlags.InProgress )]
    public static void lise_RunLicad4()
    {
      GlobalFunctions.LogAndPrint( "Command " + CMD_RUN_LICAD4 + " / method( " + System.Reflection.MethodBase.GetCurrentMethod().Name + " ) called" );
      m_LastConfigNo = 4;
      lise_RunLicad_int( CMD_RUN_LICAD4 );
    }

    [CommandMethod( CMD_RUN_LICAD5, CommandFlags.NoUndoMarker | CommandFlags.WsNeeded | CommandFlags.InProgress )]
    public static void lise_RunLicad5()
    {
      GlobalFunctions.LogAndPrint( "Command " + CMD_RUN_LICAD5 + " / method( " + System.Reflection.MethodBase.GetCurrentMethod().Name + " ) called" );
      m_LastConfigNo = 5;
      lise_RunLicad_int( CMD_RUN_LICAD5 );
    }

    [CommandMethod( CMD_RUN_LICAD_MOD, CommandFlags.NoUndoMarker | CommandFlags.WsNeeded | CommandFlags.InProgress )]
    public static void lise_RunLicad_Mod()
    {
      // Runs with configuration -1 and then restores the previous number, even when the run
      // throws, so LICAD keeps using it.
      int m_StoredConfigNo = m_LastConfigNo;
      try
      {
        GlobalFunctions.LogAndPrint( "Command " + CMD_RUN_LICAD_MOD + " / method( " + System.Reflection.MethodBase.GetCurrentMethod().Name + " ) called" );
        m_LastConfigNo = -1;
        lise_RunLicad_int( CMD_RUN_LICAD_MOD );
      }
      finally
      {
        // Because CreateSupport receives the field itself by reference, any value it writes during
        // this run is replaced here by the stored number.
        m_LastConfigNo = m_StoredConfigNo;
      }
    }

    /// <summary>
    /// Shared body of all seven LICAD commands; cmdName only labels the exception banner, and the
    /// configuration is read from m_LastConfigNo.
    /// </summary>
    public static void lise_RunLicad_int( string cmdName )
    {
      // The model space check comes first, so an aborted run writes no log entry.
      if( !IsModelSpaceActive() ) return;
      try
      {
        // The log records the configuration in use, for example "Configno = 3" after LICAD3 or
        // "Configno = -1" after LICADmod.
        GlobalFunctions.LogAndPrint( string.Format( "method( {0} ) called, Configno = {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, m_LastConfigNo ) );
        CheckSettings.CheckDbSettings( false );
        // The support layer check runs after the settings check and before the installation test,
        // on every run.
        CheckSettings.CheckDoc4DralavikSupportLayer( false );
        if( !IsDwgOk4PlugIn() ) return;

        // Stops before CreateSupport when LICAD is not installed, passing the key "2020" to
        // IsInstalled.
        if( !DRALAVIK.Support.OLE.Licad.IsInstalled( "2020" ) )
        {
          // This message appears in an alert dialog rather than on the command line, and
          // CreateSupport is not called.
          Application.ShowAlertDialog( "It seems that LICAD 10/11 isn't installed! - Command aborted" );
          return;
        }
        // Passed by reference, so CreateSupport can write back the number that the next LICAD run
        // without a number will use.
        LICAD.CreateSupport( ref m_LastConfigNo );
      }
      catch( Exception ex )
      {
        var sInfos = "=========================================================================" + GlobalConsts.CRLF
          + String.Format( "AutoCAD version information: {0}{1}{2}"
                          , Application.Version, GlobalConsts.CRLF, GlobalConsts.CRLF )
          + "DRALAVIK plugin command \"" + cmdName + "\" caused exception" + GlobalConsts.CRLF
          + "=========================================================================" + GlobalConsts.CRLF;
        GlobalFunctions.ShowExceptionMessage( sInfos, ex );
      }
    }
  }
}
