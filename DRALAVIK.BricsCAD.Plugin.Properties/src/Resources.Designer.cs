namespace DRALAVIK.BricsCAD.Plugin.Properties {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    public class Resources {
        
        private const string csRESOURCES_NAMESPACE = "DRALAVIK.BricsCAD.Plugin.Properties.Resources";
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        private static string Translate([global::System.Runtime.CompilerServices.CallerMemberName] string ResName = "xxx") {
            string text = ResourceManager.GetString(ResName, resourceCulture);
            return text;
        }
        
        internal Resources() {
        }
        
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(csRESOURCES_NAMESPACE, typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string All_parts_exported {
            get { return ResourceManager.GetString("All_parts_exported", resourceCulture); }
        }
        
        public static string SetDlg_Title {
            get { return ResourceManager.GetString("SetDlg_Title", resourceCulture); }
        }
        
        public static string SetDlg_Description {
            get { return ResourceManager.GetString("SetDlg_Description", resourceCulture); }
        }
        
        public static string SetDlg__3D_drawing {
            get { return ResourceManager.GetString("SetDlg__3D_drawing", resourceCulture); }
        }
        
        public static string SetDlg_Support_on_Layer {
            get { return ResourceManager.GetString("SetDlg_Support_on_Layer", resourceCulture); }
        }
        
        public static string SetDlg_HangerMarkText {
            get { return ResourceManager.GetString("SetDlg_HangerMarkText", resourceCulture); }
        }
        
        public static string SetDlg_HangerMarkOnLayer {
            get { return ResourceManager.GetString("SetDlg_HangerMarkOnLayer", resourceCulture); }
        }
        
        public static string SetDlg_FontHeight_mm {
            get { return ResourceManager.GetString("SetDlg_FontHeight_mm", resourceCulture); }
        }
        
        public static string SetDlg_SysVarUsedForScaling {
            get { return ResourceManager.GetString("SetDlg_SysVarUsedForScaling", resourceCulture); }
        }
        
        public static string An_0_Exception_occured_in_Function_1_Details {
            get { return ResourceManager.GetString("An_0_Exception_occured_in_Function_1_Details", resourceCulture); }
        }
        
        public static string An_Error_occured_during_check_of_blocking_position_value {
            get { return ResourceManager.GetString("An_Error_occured_during_check_of_blocking_position_value", resourceCulture); }
        }
        
        public static string An_Error_occured_during_check_of_E_dim_value {
            get { return ResourceManager.GetString("An_Error_occured_during_check_of_E_dim_value", resourceCulture); }
        }
        
        public static string AnX0ExceptionOccuredInFunctionX1DetailsX2X {
            get { return ResourceManager.GetString("AnX0ExceptionOccuredInFunctionX1DetailsX2X", resourceCulture); }
        }
        
        public static string AssemblyDesignedForAutoCADVersionX0XX1Plea {
            get { return ResourceManager.GetString("AssemblyDesignedForAutoCADVersionX0XX1Plea", resourceCulture); }
        }
        
        public static string AssemblyX0Loaded {
            get { return ResourceManager.GetString("AssemblyX0Loaded", resourceCulture); }
        }
        
        public static string ATTENTION_Support_0_defined_1_already_exists_Override {
            get { return ResourceManager.GetString("ATTENTION_Support_0_defined_1_already_exists_Override", resourceCulture); }
        }
        
        public static string Attention_This_assembly_XXX_is_a_beta_test_version {
            get { return ResourceManager.GetString("Attention_This_assembly_XXX_is_a_beta_test_version", resourceCulture); }
        }
        
        public static string Block {
            get { return ResourceManager.GetString("Block", resourceCulture); }
        }
        
        public static string BlockWithTheSameNameAlreadyInTheDatabaseAn {
            get { return ResourceManager.GetString("BlockWithTheSameNameAlreadyInTheDatabaseAn", resourceCulture); }
        }
        
        public static string Can_not_set_correct_block_name {
            get { return ResourceManager.GetString("Can_not_set_correct_block_name", resourceCulture); }
        }
        
        public static string Cannot_load_user_configuration_X0_Restoring_defaults {
            get { return ResourceManager.GetString("Cannot_load_user_configuration_X0_Restoring_defaults", resourceCulture); }
        }
        
        public static string CanTAccessDataLinkManagerForPipingDataNotS {
            get { return ResourceManager.GetString("CanTAccessDataLinkManagerForPipingDataNotS", resourceCulture); }
        }
        
        public static string CanTAccessPlantManagerPlantProjectDataNotS {
            get { return ResourceManager.GetString("CanTAccessPlantManagerPlantProjectDataNotS", resourceCulture); }
        }
        
        public static string CanTCreateDirectoryForCommonSettingsFile {
            get { return ResourceManager.GetString("CanTCreateDirectoryForCommonSettingsFile", resourceCulture); }
        }
        
        public static string CanTCreateDirectoryForUserSettingsFile {
            get { return ResourceManager.GetString("CanTCreateDirectoryForUserSettingsFile", resourceCulture); }
        }
        
        public static string CanTOpenTheDatabaseExitingFunction {
            get { return ResourceManager.GetString("CanTOpenTheDatabaseExitingFunction", resourceCulture); }
        }
        
        public static string Change_installation_situation {
            get { return ResourceManager.GetString("Change_installation_situation", resourceCulture); }
        }
        
        public static string CheckingNowPreSelectionObjectType {
            get { return ResourceManager.GetString("CheckingNowPreSelectionObjectType", resourceCulture); }
        }
        
        public static string CheckingNowSelectionObjectType {
            get { return ResourceManager.GetString("CheckingNowSelectionObjectType", resourceCulture); }
        }
        
        public static string ClampBase {
            get { return ResourceManager.GetString("ClampBase", resourceCulture); }
        }
        
        public static string ClampBaseWithHanger {
            get { return ResourceManager.GetString("ClampBaseWithHanger", resourceCulture); }
        }
        
        public static string Command_not_available {
            get { return ResourceManager.GetString("Command_not_available", resourceCulture); }
        }
        
        public static string CommandSupAborted3 {
            get { return ResourceManager.GetString("CommandSupAborted3", resourceCulture); }
        }
        
        public static string CommandX0MethodX1Called {
            get { return ResourceManager.GetString("CommandX0MethodX1Called", resourceCulture); }
        }
        
        public static string Comment_sign_found_not_at_the_beginning_of_the_line {
            get { return ResourceManager.GetString("Comment_sign_found_not_at_the_beginning_of_the_line", resourceCulture); }
        }
        
        public static string CommonConfigurationFileDoesnTExistUsingDef {
            get { return ResourceManager.GetString("CommonConfigurationFileDoesnTExistUsingDef", resourceCulture); }
        }
        
        public static string ConnectionEstablishedStep1Of3Done {
            get { return ResourceManager.GetString("ConnectionEstablishedStep1Of3Done", resourceCulture); }
        }
        
        public static string DatabaseFileX0NotFound {
            get { return ResourceManager.GetString("DatabaseFileX0NotFound", resourceCulture); }
        }
        
        public static string DatabaseSettingNotCorrectPleaseCheck {
            get { return ResourceManager.GetString("DatabaseSettingNotCorrectPleaseCheck", resourceCulture); }
        }
        
        public static string DatabaseSettingNotCorrectPleaseRunCommandX {
            get { return ResourceManager.GetString("DatabaseSettingNotCorrectPleaseRunCommandX", resourceCulture); }
        }
        
        public static string DatabaseSettingNotCorrectPleaseRunCommandX1 {
            get { return ResourceManager.GetString("DatabaseSettingNotCorrectPleaseRunCommandX1", resourceCulture); }
        }
        
        public static string DatabaseSettingNotCorrectPleaseRunCommandX2 {
            get { return ResourceManager.GetString("DatabaseSettingNotCorrectPleaseRunCommandX2", resourceCulture); }
        }
        
        public static string DatabaseSettingNotCorrectPleaseRunCommandX3 {
            get { return ResourceManager.GetString("DatabaseSettingNotCorrectPleaseRunCommandX3", resourceCulture); }
        }
        
        public static string directory_does_not_exist {
            get { return ResourceManager.GetString("directory_does_not_exist", resourceCulture); }
        }
        
        public static string DOTNET_assembly_not_registered_unregistration_not_needed {
            get { return ResourceManager.GetString("DOTNET_assembly_not_registered_unregistration_not_needed", resourceCulture); }
        }
        
        public static string DOTNET_assembly_registered_for_on_demand_load_Available_Commands {
            get { return ResourceManager.GetString("DOTNET_assembly_registered_for_on_demand_load_Available_Commands", resourceCulture); }
        }
        
        public static string DOTNET_assembly_registered_for_on_startup_load {
            get { return ResourceManager.GetString("DOTNET_assembly_registered_for_on_startup_load", resourceCulture); }
        }
        
        public static string DOTNET_assembly_registration_failed {
            get { return ResourceManager.GetString("DOTNET_assembly_registration_failed", resourceCulture); }
        }
        
        public static string DOTNET_assembly_unregistered_for_automatically_loading {
            get { return ResourceManager.GetString("DOTNET_assembly_unregistered_for_automatically_loading", resourceCulture); }
        }
        
        public static string DOTNET_assembly_unregisttration_failed {
            get { return ResourceManager.GetString("DOTNET_assembly_unregisttration_failed", resourceCulture); }
        }
        
        public static string DOTNET_assembly_XXX_loaded {
            get { return ResourceManager.GetString("DOTNET_assembly_XXX_loaded", resourceCulture); }
        }
        
        public static string EmptyBlockNameFound {
            get { return ResourceManager.GetString("EmptyBlockNameFound", resourceCulture); }
        }
        
        public static string EnterCompleteL3DFilePath {
            get { return ResourceManager.GetString("EnterCompleteL3DFilePath", resourceCulture); }
        }
        
        public static string Entered_PartNo_not_in_list {
            get { return ResourceManager.GetString("Entered_PartNo_not_in_list", resourceCulture); }
        }
        
        public static string Error_during_filling_the_combobox_for_part_numbers {
            get { return ResourceManager.GetString("Error_during_filling_the_combobox_for_part_numbers", resourceCulture); }
        }
        
        public static string ErrorCheckIfSupportExistFailed {
            get { return ResourceManager.GetString("ErrorCheckIfSupportExistFailed", resourceCulture); }
        }
        
        public static string ErrorDuringDeletionOfSupportInLICAD {
            get { return ResourceManager.GetString("ErrorDuringDeletionOfSupportInLICAD", resourceCulture); }
        }
        
        public static string ErrorDuringFillingTheComboboxForPartNumber {
            get { return ResourceManager.GetString("ErrorDuringFillingTheComboboxForPartNumber", resourceCulture); }
        }
        
        public static string ErrorDuringFillingTheComboboxForTypeNumber {
            get { return ResourceManager.GetString("ErrorDuringFillingTheComboboxForTypeNumber", resourceCulture); }
        }
        
        public static string ErrorDuringPlugInInitialization {
            get { return ResourceManager.GetString("ErrorDuringPlugInInitialization", resourceCulture); }
        }
        
        public static string ErrorDuringPlugInInitialization1 {
            get { return ResourceManager.GetString("ErrorDuringPlugInInitialization1", resourceCulture); }
        }
        
        public static string ErrorDuringPlugInInitialization2 {
            get { return ResourceManager.GetString("ErrorDuringPlugInInitialization2", resourceCulture); }
        }
        
        public static string ErrorDuringSetOfVariableDimensionInfo {
            get { return ResourceManager.GetString("ErrorDuringSetOfVariableDimensionInfo", resourceCulture); }
        }
        
        public static string ErrorFileKonbtl8DbDoesnTExistInLICADProjec {
            get { return ResourceManager.GetString("ErrorFileKonbtl8DbDoesnTExistInLICADProjec", resourceCulture); }
        }
        
        public static string ErrorFileKonetr8DbDoesnTExistInLICADProjec {
            get { return ResourceManager.GetString("ErrorFileKonetr8DbDoesnTExistInLICADProjec", resourceCulture); }
        }
        
        public static string ErrorFileKonstr8DbDoesnTExistInLICADProjec {
            get { return ResourceManager.GetString("ErrorFileKonstr8DbDoesnTExistInLICADProjec", resourceCulture); }
        }
        
        public static string ErrorFileKonstz8DbDoesnTExistInLICADProjec {
            get { return ResourceManager.GetString("ErrorFileKonstz8DbDoesnTExistInLICADProjec", resourceCulture); }
        }
        
        public static string ErrorLICADDrawingNumberHasWrongFormat {
            get { return ResourceManager.GetString("ErrorLICADDrawingNumberHasWrongFormat", resourceCulture); }
        }
        
        public static string ErrorLICADDrawingNumberNotSpecified {
            get { return ResourceManager.GetString("ErrorLICADDrawingNumberNotSpecified", resourceCulture); }
        }
        
        public static string ErrorLICADProjectDirectoryDoesnTExist {
            get { return ResourceManager.GetString("ErrorLICADProjectDirectoryDoesnTExist", resourceCulture); }
        }
        
        public static string ErrorLICADProjectDirectoryNotSpecified {
            get { return ResourceManager.GetString("ErrorLICADProjectDirectoryNotSpecified", resourceCulture); }
        }
        
        public static string ErrorOccuredNoDataSet {
            get { return ResourceManager.GetString("ErrorOccuredNoDataSet", resourceCulture); }
        }
        
        public static string Excactly_only_1_object_selected {
            get { return ResourceManager.GetString("Excactly_only_1_object_selected", resourceCulture); }
        }
        
        public static string FileOpenDialog_L3D_FilterText {
            get { return ResourceManager.GetString("FileOpenDialog_L3D_FilterText", resourceCulture); }
        }
        
        public static string FunctionX0NoGeometryCreatedForPartNX1 {
            get { return ResourceManager.GetString("FunctionX0NoGeometryCreatedForPartNX1", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX3 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX3", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX31 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX31", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX310 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX310", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX311 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX311", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX3111 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX3111", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX312 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX312", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX313 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX313", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX314 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX314", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX315 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX315", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX316 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX316", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX317 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX317", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX318 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX318", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX319 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX319", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX32 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX32", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX320 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX320", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX321 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX321", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX322 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX322", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX323 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX323", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX324 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX324", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX325 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX325", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX326 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX326", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX327 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX327", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX33 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX33", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX34 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX34", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX35 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX35", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX36 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX36", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX37 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX37", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX38 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX38", resourceCulture); }
        }
        
        public static string FunctionX0PartX1NotFoundInDataTableX2SQLX39 {
            get { return ResourceManager.GetString("FunctionX0PartX1NotFoundInDataTableX2SQLX39", resourceCulture); }
        }
        
        public static string FunctionX0RohrIdX1NotDefined {
            get { return ResourceManager.GetString("FunctionX0RohrIdX1NotDefined", resourceCulture); }
        }
        
        public static string FunctionX0SelStrX1ReturnedNoRows {
            get { return ResourceManager.GetString("FunctionX0SelStrX1ReturnedNoRows", resourceCulture); }
        }
        
        public static string Group {
            get { return ResourceManager.GetString("Group", resourceCulture); }
        }
        
        public static string HorizontalPipeButConfignoNotInRange1To5 {
            get { return ResourceManager.GetString("HorizontalPipeButConfignoNotInRange1To5", resourceCulture); }
        }
        
        public static string IL3EXPORT_command_called {
            get { return ResourceManager.GetString("IL3EXPORT_command_called", resourceCulture); }
        }
        
        public static string IL3PART_command_called {
            get { return ResourceManager.GetString("IL3PART_command_called", resourceCulture); }
        }
        
        public static string IL3SET_command_called {
            get { return ResourceManager.GetString("IL3SET_command_called", resourceCulture); }
        }
        
        public static string Import_of_one_L3D_file_finished {
            get { return ResourceManager.GetString("Import_of_one_L3D_file_finished", resourceCulture); }
        }
        
        public static string Import_of_X0_L3D_files_finished {
            get { return ResourceManager.GetString("Import_of_X0_L3D_files_finished", resourceCulture); }
        }
        
        public static string Importing_file_X0_of_X1_files {
            get { return ResourceManager.GetString("Importing_file_X0_of_X1_files", resourceCulture); }
        }
        
        public static string Importing_L3D_files {
            get { return ResourceManager.GetString("Importing_L3D_files", resourceCulture); }
        }
        
        public static string Input_value_greater_than_allowed_maximum {
            get { return ResourceManager.GetString("Input_value_greater_than_allowed_maximum", resourceCulture); }
        }
        
        public static string Input_value_less_than_allowed_minimum {
            get { return ResourceManager.GetString("Input_value_less_than_allowed_minimum", resourceCulture); }
        }
        
        public static string It_seems_that_LICAD_10_isnt_installed_ABORTING {
            get { return ResourceManager.GetString("It_seems_that_LICAD_10_isnt_installed_ABORTING", resourceCulture); }
        }
        
        public static string L3D_import_with_errors {
            get { return ResourceManager.GetString("L3D_import_with_errors", resourceCulture); }
        }
        
        public static string lblDatabaseFileName {
            get { return ResourceManager.GetString("lblDatabaseFileName", resourceCulture); }
        }
        
        public static string lblDatabaseName {
            get { return ResourceManager.GetString("lblDatabaseName", resourceCulture); }
        }
        
        public static string LICAD_run_finished_with_errors {
            get { return ResourceManager.GetString("LICAD_run_finished_with_errors", resourceCulture); }
        }
        
        public static string LICAD_run_finished_without_error {
            get { return ResourceManager.GetString("LICAD_run_finished_without_error", resourceCulture); }
        }
        
        public static string Licad4AcadSelectedLayerForDRALAVIKSupportsNo {
            get { return ResourceManager.GetString("Licad4AcadSelectedLayerForDRALAVIKSupportsNo", resourceCulture); }
        }
        
        public static string Licad4AcadSelectedLayerForDRALAVIKSupportsNo1 {
            get { return ResourceManager.GetString("Licad4AcadSelectedLayerForDRALAVIKSupportsNo1", resourceCulture); }
        }
        
        public static string Licad4Plant3DTheCurrentDwgFileBelongsToThe {
            get { return ResourceManager.GetString("Licad4Plant3DTheCurrentDwgFileBelongsToThe", resourceCulture); }
        }
        
        public static string Licad4Plant3DTheCurrentDwgFileIsnTPartOfTh {
            get { return ResourceManager.GetString("Licad4Plant3DTheCurrentDwgFileIsnTPartOfTh", resourceCulture); }
        }
        
        public static string Licad4Plant3DTheCurrentDwgFilesIsnTPartOfT {
            get { return ResourceManager.GetString("Licad4Plant3DTheCurrentDwgFilesIsnTPartOfT", resourceCulture); }
        }
        
        public static string Licad4Plant3DTheCurrentDwgFilesIsnTPartOfT1 {
            get { return ResourceManager.GetString("Licad4Plant3DTheCurrentDwgFilesIsnTPartOfT1", resourceCulture); }
        }
        
        public static string LICADPlugInForAutoCADERRORX0 {
            get { return ResourceManager.GetString("LICADPlugInForAutoCADERRORX0", resourceCulture); }
        }
        
        public static string DRALAVIKSupportSelectedOk {
            get { return ResourceManager.GetString("DRALAVIKSupportSelectedOk", resourceCulture); }
        }
        
        public static string LoadingAborted {
            get { return ResourceManager.GetString("LoadingAborted", resourceCulture); }
        }
        
        public static string LoggingInformationWillBeWrittenToTheFileX0 {
            get { return ResourceManager.GetString("LoggingInformationWillBeWrittenToTheFileX0", resourceCulture); }
        }
        
        public static string More_than_1_object_pre_selected_but_only_one_expected {
            get { return ResourceManager.GetString("More_than_1_object_pre_selected_but_only_one_expected", resourceCulture); }
        }
        
        public static string MoreThanOneBlockReferenceForSupportBlockX0 {
            get { return ResourceManager.GetString("MoreThanOneBlockReferenceForSupportBlockX0", resourceCulture); }
        }
        
        public static string MoreThanOneObjectSelectedCommandCanceled {
            get { return ResourceManager.GetString("MoreThanOneObjectSelectedCommandCanceled", resourceCulture); }
        }
        
        public static string No {
            get { return ResourceManager.GetString("No", resourceCulture); }
        }
        
        public static string No_Blocking_Position_Entered {
            get { return ResourceManager.GetString("No_Blocking_Position_Entered", resourceCulture); }
        }
        
        public static string No_E_dimension_entered {
            get { return ResourceManager.GetString("No_E_dimension_entered", resourceCulture); }
        }
        
        public static string No_geometry_elements_return_from_part_function {
            get { return ResourceManager.GetString("No_geometry_elements_return_from_part_function", resourceCulture); }
        }
        
        public static string No_geometry_elements_returned_from_function_CreateLiPart_for_type_no_0 {
            get { return ResourceManager.GetString("No_geometry_elements_returned_from_function_CreateLiPart_for_type_no_0", resourceCulture); }
        }
        
        public static string NO_HANGER_MARK_SPECIFIED {
            get { return ResourceManager.GetString("NO_HANGER_MARK_SPECIFIED", resourceCulture); }
        }
        
        public static string No_L_dimension_entered {
            get { return ResourceManager.GetString("No_L_dimension_entered", resourceCulture); }
        }
        
        public static string No_LineGroup_relation_defined_Abort {
            get { return ResourceManager.GetString("No_LineGroup_relation_defined_Abort", resourceCulture); }
        }
        
        public static string No_LineGroup_relation_to_pipe_defined {
            get { return ResourceManager.GetString("No_LineGroup_relation_to_pipe_defined", resourceCulture); }
        }
        
        public static string No_PartNo_in_list {
            get { return ResourceManager.GetString("No_PartNo_in_list", resourceCulture); }
        }
        
        public static string No_parts_found_aborting_L3D_file_processing {
            get { return ResourceManager.GetString("No_parts_found_aborting_L3D_file_processing", resourceCulture); }
        }
        
        public static string NoHangerMarkNFoundInXDataCommandAborted {
            get { return ResourceManager.GetString("NoHangerMarkNFoundInXDataCommandAborted", resourceCulture); }
        }
        
        public static string NoPartsFoundAbortingL3DFileProcessing {
            get { return ResourceManager.GetString("NoPartsFoundAbortingL3DFileProcessing", resourceCulture); }
        }
        
        public static string NothingSelectedCommandCanceled {
            get { return ResourceManager.GetString("NothingSelectedCommandCanceled", resourceCulture); }
        }
        
        public static string Number_of_objects_in_Pickfirst_selection {
            get { return ResourceManager.GetString("Number_of_objects_in_Pickfirst_selection", resourceCulture); }
        }
        
        public static string Object_is_a_DRALAVIK_support {
            get { return ResourceManager.GetString("Object_is_a_DRALAVIK_support", resourceCulture); }
        }
        
        public static string Object_is_a_pipe {
            get { return ResourceManager.GetString("Object_is_a_pipe", resourceCulture); }
        }
        
        public static string Object_is_NOT_a_pipe_or_a_support {
            get { return ResourceManager.GetString("Object_is_NOT_a_pipe_or_a_support", resourceCulture); }
        }
        
        public static string Object_is_only_a_Plant3D_support {
            get { return ResourceManager.GetString("Object_is_only_a_Plant3D_support", resourceCulture); }
        }
        
        public static string ObjectEventManagerIsnTAssigned {
            get { return ResourceManager.GetString("ObjectEventManagerIsnTAssigned", resourceCulture); }
        }
        
        public static string ObjectEventManagerIsStillExisting {
            get { return ResourceManager.GetString("ObjectEventManagerIsStillExisting", resourceCulture); }
        }
        
        public static string OnlyOneObjectAllowedInThePreSelection {
            get { return ResourceManager.GetString("OnlyOneObjectAllowedInThePreSelection", resourceCulture); }
        }
        
        public static string OnlyOneObjectAllowedToSelectCommandCancele {
            get { return ResourceManager.GetString("OnlyOneObjectAllowedToSelectCommandCancele", resourceCulture); }
        }
        
        public static string OnlyOneObjectSelectedOk {
            get { return ResourceManager.GetString("OnlyOneObjectSelectedOk", resourceCulture); }
        }
        
        public static string Pick_Object_to_obtain_properties {
            get { return ResourceManager.GetString("Pick_Object_to_obtain_properties", resourceCulture); }
        }
        
        public static string PickFirstSelectionFuncsErrorX0X1 {
            get { return ResourceManager.GetString("PickFirstSelectionFuncsErrorX0X1", resourceCulture); }
        }
        
        public static string PipeCenterPointSelection {
            get { return ResourceManager.GetString("PipeCenterPointSelection", resourceCulture); }
        }
        
        public static string PipeFound {
            get { return ResourceManager.GetString("PipeFound", resourceCulture); }
        }
        
        public static string PipeOrientation {
            get { return ResourceManager.GetString("PipeOrientation", resourceCulture); }
        }
        
        public static string PipeSlopeOutSideTheLimitsNotAHorizontalOrV {
            get { return ResourceManager.GetString("PipeSlopeOutSideTheLimitsNotAHorizontalOrV", resourceCulture); }
        }
        
        public static string PkwOpt_Keyword_display_Free {
            get { return ResourceManager.GetString("PkwOpt_Keyword_display_Free", resourceCulture); }
        }
        
        public static string PkwOpt_Keyword_display_Horizontal {
            get { return ResourceManager.GetString("PkwOpt_Keyword_display_Horizontal", resourceCulture); }
        }
        
        public static string PkwOpt_Keyword_display_on_Pipe {
            get { return ResourceManager.GetString("PkwOpt_Keyword_display_on_Pipe", resourceCulture); }
        }
        
        public static string PkwOpt_Keyword_display_Vertical {
            get { return ResourceManager.GetString("PkwOpt_Keyword_display_Vertical", resourceCulture); }
        }
        
        public static string PkwOpt_Keyword_global_F {
            get { return ResourceManager.GetString("PkwOpt_Keyword_global_F", resourceCulture); }
        }
        
        public static string PkwOpt_Keyword_global_H {
            get { return ResourceManager.GetString("PkwOpt_Keyword_global_H", resourceCulture); }
        }
        
        public static string PkwOpt_Keyword_global_P {
            get { return ResourceManager.GetString("PkwOpt_Keyword_global_P", resourceCulture); }
        }
        
        public static string PkwOpt_Keyword_global_V {
            get { return ResourceManager.GetString("PkwOpt_Keyword_global_V", resourceCulture); }
        }
        
        public static string PkwOpt_Keyword_local_F {
            get { return ResourceManager.GetString("PkwOpt_Keyword_local_F", resourceCulture); }
        }
        
        public static string PkwOpt_Keyword_local_H {
            get { return ResourceManager.GetString("PkwOpt_Keyword_local_H", resourceCulture); }
        }
        
        public static string PkwOpt_Keyword_local_P {
            get { return ResourceManager.GetString("PkwOpt_Keyword_local_P", resourceCulture); }
        }
        
        public static string PkwOpt_Keyword_local_V {
            get { return ResourceManager.GetString("PkwOpt_Keyword_local_V", resourceCulture); }
        }
        
        public static string Please_select_a_directory_first {
            get { return ResourceManager.GetString("Please_select_a_directory_first", resourceCulture); }
        }
        
        public static string Please_select_a_straight_pipe {
            get { return ResourceManager.GetString("Please_select_a_straight_pipe", resourceCulture); }
        }
        
        public static string Please_select_a_straight_pipe_or {
            get { return ResourceManager.GetString("Please_select_a_straight_pipe_or", resourceCulture); }
        }
        
        public static string PleaseCheckManually {
            get { return ResourceManager.GetString("PleaseCheckManually", resourceCulture); }
        }
        
        public static string PleaseEnterPoint {
            get { return ResourceManager.GetString("PleaseEnterPoint", resourceCulture); }
        }
        
        public static string PleaseMakeAScreenShotOfThisMessageAndSendI {
            get { return ResourceManager.GetString("PleaseMakeAScreenShotOfThisMessageAndSendI", resourceCulture); }
        }
        
        public static string PreSelectionIsnTUsedDueToTheSelectionSetIn {
            get { return ResourceManager.GetString("PreSelectionIsnTUsedDueToTheSelectionSetIn", resourceCulture); }
        }
        
        public static string PreSelectionOnlyOneObjectSelectedOk {
            get { return ResourceManager.GetString("PreSelectionOnlyOneObjectSelectedOk", resourceCulture); }
        }
        
        public static string Previously_selected_layers_for_construction_are_not_in_the_current_drawing {
            get { return ResourceManager.GetString("Previously_selected_layers_for_construction_are_not_in_the_current_drawing", resourceCulture); }
        }
        
        public static string Processing_file_X0_of_X1_X2 {
            get { return ResourceManager.GetString("Processing_file_X0_of_X1_X2", resourceCulture); }
        }
        
        public static string Registry_key_NotCreate {
            get { return ResourceManager.GetString("Registry_key_NotCreate", resourceCulture); }
        }
        
        public static string Registry_key_NotOpenedForRead {
            get { return ResourceManager.GetString("Registry_key_NotOpenedForRead", resourceCulture); }
        }
        
        public static string Registry_key_NotOpenedForWrite {
            get { return ResourceManager.GetString("Registry_key_NotOpenedForWrite", resourceCulture); }
        }
        
        public static string RegValSetError {
            get { return ResourceManager.GetString("RegValSetError", resourceCulture); }
        }
        
        public static string Select_Entry_From_List {
            get { return ResourceManager.GetString("Select_Entry_From_List", resourceCulture); }
        }
        
        public static string SelectALISEGAPipeSupport {
            get { return ResourceManager.GetString("SelectALISEGAPipeSupport", resourceCulture); }
        }
        
        public static string Selected_object_wasn_t_a_straight_pipe {
            get { return ResourceManager.GetString("Selected_object_wasn_t_a_straight_pipe", resourceCulture); }
        }
        
        public static string SelectedObjectIsNotDRALAVIKSupportCommandAbo {
            get { return ResourceManager.GetString("SelectedObjectIsNotDRALAVIKSupportCommandAbo", resourceCulture); }
        }
        
        public static string SelectedObjectIsNotSupportCommandAborted {
            get { return ResourceManager.GetString("SelectedObjectIsNotSupportCommandAborted", resourceCulture); }
        }
        
        public static string SelectFirstBuildingConnectionPointOrientat {
            get { return ResourceManager.GetString("SelectFirstBuildingConnectionPointOrientat", resourceCulture); }
        }
        
        public static string SelectFirstBuildingConnectionPointOrientat1 {
            get { return ResourceManager.GetString("SelectFirstBuildingConnectionPointOrientat1", resourceCulture); }
        }
        
        public static string SelectFirstBuildingConnectionPointOrientat2 {
            get { return ResourceManager.GetString("SelectFirstBuildingConnectionPointOrientat2", resourceCulture); }
        }
        
        public static string Selection_Error_Return_value {
            get { return ResourceManager.GetString("Selection_Error_Return_value", resourceCulture); }
        }
        
        public static string SelectionWrongCommandCanceled {
            get { return ResourceManager.GetString("SelectionWrongCommandCanceled", resourceCulture); }
        }
        
        public static string SelectSecondBuildingConnectionPoint {
            get { return ResourceManager.GetString("SelectSecondBuildingConnectionPoint", resourceCulture); }
        }
        
        public static string SelectTheBuildingConnectionPointOrientatio {
            get { return ResourceManager.GetString("SelectTheBuildingConnectionPointOrientatio", resourceCulture); }
        }
        
        public static string SelectTheBuildingConnectionPointOrientatio1 {
            get { return ResourceManager.GetString("SelectTheBuildingConnectionPointOrientatio1", resourceCulture); }
        }
        
        public static string SelectTheBuildingConnectionPointOrientatio2 {
            get { return ResourceManager.GetString("SelectTheBuildingConnectionPointOrientatio2", resourceCulture); }
        }
        
        public static string SelectThePipeCenterPointOrientationInXOrYA {
            get { return ResourceManager.GetString("SelectThePipeCenterPointOrientationInXOrYA", resourceCulture); }
        }
        
        public static string SelectThePipeCenterPointOrientationOfClamp {
            get { return ResourceManager.GetString("SelectThePipeCenterPointOrientationOfClamp", resourceCulture); }
        }
        
        public static string SelectTrapezePoint {
            get { return ResourceManager.GetString("SelectTrapezePoint", resourceCulture); }
        }
        
        public static string SelectTrapezePoint1 {
            get { return ResourceManager.GetString("SelectTrapezePoint1", resourceCulture); }
        }
        
        public static string SelectTrapezePoint2 {
            get { return ResourceManager.GetString("SelectTrapezePoint2", resourceCulture); }
        }
        
        public static string SettingLanguageToX0 {
            get { return ResourceManager.GetString("SettingLanguageToX0", resourceCulture); }
        }
        
        public static string SettingLanguageToX01 {
            get { return ResourceManager.GetString("SettingLanguageToX01", resourceCulture); }
        }
        
        public static string SimpleHangerForHorizontalPipes {
            get { return ResourceManager.GetString("SimpleHangerForHorizontalPipes", resourceCulture); }
        }
        
        public static string SomeBlocksWithNameX0WillNotBeDeleted {
            get { return ResourceManager.GetString("SomeBlocksWithNameX0WillNotBeDeleted", resourceCulture); }
        }
        
        public static string Support_0_not_imported_Deleting_of_existing_1_failed {
            get { return ResourceManager.GetString("Support_0_not_imported_Deleting_of_existing_1_failed", resourceCulture); }
        }
        
        public static string Support_BlockName_not_imported {
            get { return ResourceManager.GetString("Support_BlockName_not_imported", resourceCulture); }
        }
        
        public static string SupportDeletedInLICAD {
            get { return ResourceManager.GetString("SupportDeletedInLICAD", resourceCulture); }
        }
        
        public static string TheCurrentDwgFilesIsnTPartOfTheCurrentPlan {
            get { return ResourceManager.GetString("TheCurrentDwgFilesIsnTPartOfTheCurrentPlan", resourceCulture); }
        }
        
        public static string TrapezeWithOneBuildingConnectionPoint {
            get { return ResourceManager.GetString("TrapezeWithOneBuildingConnectionPoint", resourceCulture); }
        }
        
        public static string TrapezeWithTwoBuildingConnectionPoints {
            get { return ResourceManager.GetString("TrapezeWithTwoBuildingConnectionPoints", resourceCulture); }
        }
        
        public static string TryToOpenDatabaseStep1Of3 {
            get { return ResourceManager.GetString("TryToOpenDatabaseStep1Of3", resourceCulture); }
        }
        
        public static string TypeOfPipeSupport {
            get { return ResourceManager.GetString("TypeOfPipeSupport", resourceCulture); }
        }
        
        public static string Unknown_Type_0 {
            get { return ResourceManager.GetString("Unknown_Type_0", resourceCulture); }
        }
        
        public static string UnknownErrorX0Occured {
            get { return ResourceManager.GetString("UnknownErrorX0Occured", resourceCulture); }
        }
        
        public static string unsupported_product {
            get { return ResourceManager.GetString("unsupported_product", resourceCulture); }
        }
        
        public static string Unsupported_version_X0_of_file_X1 {
            get { return ResourceManager.GetString("Unsupported_version_X0_of_file_X1", resourceCulture); }
        }
        
        public static string UserConfigurationFileDoesnTExistUsingDefau {
            get { return ResourceManager.GetString("UserConfigurationFileDoesnTExistUsingDefau", resourceCulture); }
        }
        
        public static string VerticalPipeButConfigNo4Or5 {
            get { return ResourceManager.GetString("VerticalPipeButConfigNo4Or5", resourceCulture); }
        }
        
        public static string VerticalPipeSupportWithConfigNoX0NotPossib {
            get { return ResourceManager.GetString("VerticalPipeSupportWithConfigNoX0NotPossib", resourceCulture); }
        }
        
        public static string VerticalPipeSupportWithConfigNoX0NotPossib1 {
            get { return ResourceManager.GetString("VerticalPipeSupportWithConfigNoX0NotPossib1", resourceCulture); }
        }
        
        public static string WarningSupportDoesnTExistInTheLICADProject {
            get { return ResourceManager.GetString("WarningSupportDoesnTExistInTheLICADProject", resourceCulture); }
        }
        
        public static string with_type_71 {
            get { return ResourceManager.GetString("with_type_71", resourceCulture); }
        }
        
        public static string with_type_72 {
            get { return ResourceManager.GetString("with_type_72", resourceCulture); }
        }
        
        public static string X0_Support_information_Trapeze_Offset_X1_Width_X2 {
            get { return ResourceManager.GetString("X0_Support_information_Trapeze_Offset_X1_Width_X2", resourceCulture); }
        }
        
        public static string X0CommandCalled {
            get { return ResourceManager.GetString("X0CommandCalled", resourceCulture); }
        }
        
        public static string X0CommandCanceled {
            get { return ResourceManager.GetString("X0CommandCanceled", resourceCulture); }
        }
        
        public static string X0CommandSupAborted1X0 {
            get { return ResourceManager.GetString("X0CommandSupAborted1X0", resourceCulture); }
        }
        
        public static string X0CommandSupAborted1X01 {
            get { return ResourceManager.GetString("X0CommandSupAborted1X01", resourceCulture); }
        }
        
        public static string X0CommandSupAborted1X02 {
            get { return ResourceManager.GetString("X0CommandSupAborted1X02", resourceCulture); }
        }
        
        public static string X0CommandSupAborted2X0 {
            get { return ResourceManager.GetString("X0CommandSupAborted2X0", resourceCulture); }
        }
        
        public static string X0CommandSupAborted3X0 {
            get { return ResourceManager.GetString("X0CommandSupAborted3X0", resourceCulture); }
        }
        
        public static string X0PlaceDRALAVIKPartX1 {
            get { return ResourceManager.GetString("X0PlaceDRALAVIKPartX1", resourceCulture); }
        }
        
        public static string X0PlaceDRALAVIKSupportX1 {
            get { return ResourceManager.GetString("X0PlaceDRALAVIKSupportX1", resourceCulture); }
        }
        
        public static string X0PlaceX1 {
            get { return ResourceManager.GetString("X0PlaceX1", resourceCulture); }
        }
        
        public static string X0SelectedTypeOfSupportX0 {
            get { return ResourceManager.GetString("X0SelectedTypeOfSupportX0", resourceCulture); }
        }
        
        public static string X0Support_information_Height_X1 {
            get { return ResourceManager.GetString("X0Support_information_Height_X1", resourceCulture); }
        }
        
        public static string X0Support_information_Height_X1_Width_X2 {
            get { return ResourceManager.GetString("X0Support_information_Height_X1_Width_X2", resourceCulture); }
        }
        
        public static string X0Support_information_Height2_X1_Width_X2_Height1_X3 {
            get { return ResourceManager.GetString("X0Support_information_Height2_X1_Width_X2_Height1_X3", resourceCulture); }
        }
        
        public static string X0TheEnteredConfigurationNIsInvalidAllowed {
            get { return ResourceManager.GetString("X0TheEnteredConfigurationNIsInvalidAllowed", resourceCulture); }
        }
        
        public static string X0X1CommandExecutedX0 {
            get { return ResourceManager.GetString("X0X1CommandExecutedX0", resourceCulture); }
        }
        
        public static string X0X1CommandExecutedX01 {
            get { return ResourceManager.GetString("X0X1CommandExecutedX01", resourceCulture); }
        }
        
        public static string X0X1M_DocIsNothing {
            get { return ResourceManager.GetString("X0X1M_DocIsNothing", resourceCulture); }
        }
        
        public static string Yes {
            get { return ResourceManager.GetString("Yes", resourceCulture); }
        }
        
        public static string DRALAVIK_hangers {
            get { return ResourceManager.GetString("DRALAVIK_hangers", resourceCulture); }
        }
        
        public static string Not_connected {
            get { return ResourceManager.GetString("Not_connected", resourceCulture); }
        }
        
        public static string Connected {
            get { return ResourceManager.GetString("Connected", resourceCulture); }
        }
        
        public static string Plugin_not_initialized {
            get { return ResourceManager.GetString("Plugin_not_initialized", resourceCulture); }
        }
        
        public static string SetDlg_Usecolorsdefnedincatalog {
            get { return ResourceManager.GetString("SetDlg_Usecolorsdefnedincatalog", resourceCulture); }
        }
        
        public static string SetDlg_Portsforbuildingconnectionpoints {
            get { return ResourceManager.GetString("SetDlg_Portsforbuildingconnectionpoints", resourceCulture); }
        }
        
        public static string SetDlg_Tab_2D_drawing {
            get { return ResourceManager.GetString("SetDlg_Tab_2D_drawing", resourceCulture); }
        }
        
        public static string SetDlg_PresetsForNew2DPartBlocks {
            get { return ResourceManager.GetString("SetDlg_PresetsForNew2DPartBlocks", resourceCulture); }
        }
        
        public static string SetDlg__Use_Layer {
            get { return ResourceManager.GetString("SetDlg__Use_Layer", resourceCulture); }
        }
        
        public static string SetDlg_ChangeAutomatically2ModelSpace {
            get { return ResourceManager.GetString("SetDlg_ChangeAutomatically2ModelSpace", resourceCulture); }
        }
        
        public static string SetDlg_Zoom2PlacedSupport {
            get { return ResourceManager.GetString("SetDlg_Zoom2PlacedSupport", resourceCulture); }
        }
        
        public static string SetDlg_SkipConfDlg {
            get { return ResourceManager.GetString("SetDlg_SkipConfDlg", resourceCulture); }
        }
        
        public static string SetDlg_L3dImportInteractive {
            get { return ResourceManager.GetString("SetDlg_L3dImportInteractive", resourceCulture); }
        }
        
        public static string SetDlg_TolerancesToolTip {
            get { return ResourceManager.GetString("SetDlg_TolerancesToolTip", resourceCulture); }
        }
        
        public static string SetDlg_Tolerances {
            get { return ResourceManager.GetString("SetDlg_Tolerances", resourceCulture); }
        }
        
        public static string SetDlg_tab__Common {
            get { return ResourceManager.GetString("SetDlg_tab__Common", resourceCulture); }
        }
        
        public static string SetDlg_ReopenPartDialog {
            get { return ResourceManager.GetString("SetDlg_ReopenPartDialog", resourceCulture); }
        }
        
        public static string SetDlg_InserPartAsBlock {
            get { return ResourceManager.GetString("SetDlg_InserPartAsBlock", resourceCulture); }
        }
        
        public static string SetDlg_IgnoreDuplicateBlockName {
            get { return ResourceManager.GetString("SetDlg_IgnoreDuplicateBlockName", resourceCulture); }
        }
        
        public static string SetDlg_tab__Logging {
            get { return ResourceManager.GetString("SetDlg_tab__Logging", resourceCulture); }
        }
        
        public static string SetDlg_Logging_enabled {
            get { return ResourceManager.GetString("SetDlg_Logging_enabled", resourceCulture); }
        }
        
        public static string SetDlg_IgnoreDrawError {
            get { return ResourceManager.GetString("SetDlg_IgnoreDrawError", resourceCulture); }
        }
        
        public static string SetDlg__Project {
            get { return ResourceManager.GetString("SetDlg__Project", resourceCulture); }
        }
        
        public static string SetDlg_btn_Save {
            get { return ResourceManager.GetString("SetDlg_btn_Save", resourceCulture); }
        }
        
        public static string SetDlg_Pipe_diameter {
            get { return ResourceManager.GetString("SetDlg_Pipe_diameter", resourceCulture); }
        }
        
        public static string SetDlg_Pipe_position {
            get { return ResourceManager.GetString("SetDlg_Pipe_position", resourceCulture); }
        }
        
        public static string SetDlg_Pipe_angle {
            get { return ResourceManager.GetString("SetDlg_Pipe_angle", resourceCulture); }
        }
        
        public static string SetDlg_Pipe_angle_Tooltip {
            get { return ResourceManager.GetString("SetDlg_Pipe_angle_Tooltip", resourceCulture); }
        }
        
        public static string SetDlg_Lbl_AngleOfZero {
            get { return ResourceManager.GetString("SetDlg_Lbl_AngleOfZero", resourceCulture); }
        }
        
        public static string SetDlg_sVersion {
            get { return ResourceManager.GetString("SetDlg_sVersion", resourceCulture); }
        }
        
        public static string _Common {
            get { return ResourceManager.GetString("_Common", resourceCulture); }
        }
        
        public static string Reopen_place_part_dialog {
            get { return ResourceManager.GetString("Reopen_place_part_dialog", resourceCulture); }
        }
        
        public static string Insert_part_as_block {
            get { return ResourceManager.GetString("Insert_part_as_block", resourceCulture); }
        }
        
        public static string Ignore_duplicate_block_name {
            get { return ResourceManager.GetString("Ignore_duplicate_block_name", resourceCulture); }
        }
        
        public static string SetDlg_tab_L3D_import {
            get { return ResourceManager.GetString("SetDlg_tab_L3D_import", resourceCulture); }
        }
    }
}
