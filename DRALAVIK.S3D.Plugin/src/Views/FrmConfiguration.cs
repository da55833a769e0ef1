/*
 * Copies LICAD hanger data onto Smart 3D designed supports through a configuration form. A click
 * on the main button validates the project directory, gathers the supports that carry both the
 * design-support and support-data interfaces (all in the model, the current selection, or a saved
 * filter), and then walks them with a progress bar. For each support, the code looks for its
 * hanger mark in a list of LICAD entries. It skips marks that aren't found and commits a
 * transaction for each support it reports as changed. CheckAndSetAllProVals writes the static or
 * dynamic attribute set through the two single-value setters, and each setter writes only when the
 * stored value differs.
 */
using Ingr.SP3D.Common.Client;
using Ingr.SP3D.Common.Client.Services;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.Common.Middle.Services;
using Ingr.SP3D.Support.Middle;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DRALAVIK.S3D.Plugin.Views
{
    public partial class FrmConfiguration : Form
    {
        /// <summary>
        /// Built once in the constructor around tbFilterName and reused by the Browse button and
        /// the filter branch of BtnAddAttr_Click, so a filter picked once stays in effect for later
        /// runs until another is chosen.
        /// </summary>
        private readonly SelFilter frmSelFilter;
        /// <summary>
        /// Interface name used both in the SupportsInterface checks and as the interface for every
        /// attribute read and write in the CheckAndSet methods.
        /// </summary>
        private const string SupportDataInterfaceName = "IJOAHgrLSV3_Plugin_SupportData";
        /// <summary>
        /// Passed to GetByInterfaceName as the table name of the SQL query, and also checked with
        /// SupportsInterface on selected or filtered objects.
        /// </summary>
        private const string DesignSupportInterfaceName = "IJHgrDesignSupport"; //"IJHgrDesignSupport" is the custom interface derived from IJDesignSupport
        private static readonly string NL = Environment.NewLine;

        // custom window definition
        public FrmConfiguration()
        {
            // Must run first, because tbFilterName only exists after InitializeComponent; passing
            // it earlier would hand SelFilter a null text box.
            InitializeComponent();
            frmSelFilter = new SelFilter(tbFilterName);
        }

        /// <summary>
        /// Applies filter to query to retrieve data
        /// </summary>
        public ReadOnlyCollection<BusinessObject> GetByInterfaceName(string sName, bool bModel = false)
        {
            // Any failure in building or applying the query is shown in a message box and turned
            // into a null result rather than thrown.
            try
            {
                var oSQLFilter = new SQLFilter();
                // sName is concatenated as is, so GetByInterfaceName(DesignSupportInterfaceName)
                // runs "Select oid from IJHgrDesignSupport".
                oSQLFilter.SetSQLFilterString("Select oid from " + sName);

                // Only when bModel is true is the query run against an explicit connection; the
                // default path calls Apply with no connection argument.
                if (bModel)
                {
                    var sMgr = MiddleServiceProvider.SiteMgr;
                    var BatchSite = sMgr.Sites[0];

                    // The connection comes from the active plant of the active site, not from the
                    // first site read just above.
                    SP3DConnection BatchPlantModel = sMgr.ActiveSite.ActivePlant.PlantModel;

                    return oSQLFilter.Apply(BatchPlantModel);
                }

                // BtnAddAttr_Click calls this overload with bModel left false.
                return oSQLFilter.Apply();
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.ToString());
                // Callers get null here, not an empty collection, after the error box is
                // dismissed.
                return null;
            }
        }
        /// <summary>
        /// Check if PropertyValueDouble is needs enhancement aka new Value was set. If Value was updated true is returned else fals
        /// </summary>
        /// <param name="DesignedSupport">Desitened Support which PropertyValue shoiuld be checked and eventual enhanced</param>
        /// <param name="InterfaceName">Name of Interface which contains the Propertieds of interest (example IJOAHgrLS_Plugin_SupportData)</param>
        /// <param name="PropertyName">Name of Propertie (is the "Propertie name" as shown in Schema Editor</param>
        /// <param name="NewPropVal">New PropertyValue</param>
        /// <returns></returns>
        public bool CheckAndSetPropVal(BusinessObject DesignedSupport, string InterfaceName, string PropertyName, double NewPropVal)
        {
            // Every failure, including a property that is not a double (the cast throws), is
            // logged and reported as "no change".
            try
            {
                Logger.Mylog("CheckAndSetPropVal: Setting Attribute: " + InterfaceName + "/" + PropertyName + " = " + NewPropVal.ToString(), 100);

                // Reads the current value first so an unchanged attribute is not written and does
                // not count as a modification.
                var tmp = (PropertyValueDouble)DesignedSupport.GetPropertyValue(InterfaceName, PropertyName);

                // Writes when the stored value is unset or differs by exact double comparison; for
                // example, stored 12.5 and new 12.5 returns false, while stored 12.5 and new
                // 12.50001 writes and returns true.
                if (!tmp.PropValue.HasValue || tmp.PropValue != NewPropVal)
                {
                    DesignedSupport.SetPropertyValue(NewPropVal, InterfaceName, PropertyName);
                    return true;
                }

                return false;
            }
            catch (Exception Ex)
            {
                Logger.Mylog($"Error in CheckAndSetPropVal: Interface/attribute: {InterfaceName}/{PropertyName} " + NL + Ex.ToString(), 100);
                return false;
            }
        }
        /// <summary>
        /// Check if PropertyValueString is needs enhancement aka new Value was set. If Value was updated true is returned else fals
        /// </summary>
        public bool CheckAndSetPropValStr(BusinessObject DesignedSupport, string InterfaceName, string PropertyName, string NewPropVal)
        {
            // As in the double version, any exception, including a failed cast to
            // PropertyValueString, is logged and yields false.
            try
            {
                Logger.Mylog("CheckAndSetPropValStr: Setting Attribute: " + InterfaceName + "/" + PropertyName + " = " + NewPropVal, 100);

                var tmp = (PropertyValueString)DesignedSupport.GetPropertyValue(InterfaceName, PropertyName);

                // The non-short-circuit | evaluates both sides; a stored null always triggers a
                // write, even when NewPropVal is also null, while stored "A" with new "A" leaves
                // the object untouched and returns false.
                if (tmp.PropValue == null | tmp.PropValue != NewPropVal)
                {
                    DesignedSupport.SetPropertyValue(NewPropVal, InterfaceName, PropertyName);
                    return true;
                }

                return false;
            }
            catch (Exception Ex)
            {
                Logger.Mylog($"Error in CheckAndSetPropValStr: Interface/attribute: {InterfaceName}/{PropertyName} " + NL + Ex.ToString(), 100);
                return false;
            }
        }
        /// <summary>
        /// checks all Attributes and enhance them if needed
        /// </summary>
        /// <param name="DesignedSupport">designed support whose attributes are checked</param>
        /// <returns>statement if something should be saved</returns>
        public bool CheckAndSetAllProVals(BusinessObject DesignedSupport,
            string LicadDrwNo,
            string IsDynSupport,
            double HotLoad,
            double ColdLoad,
            double PresetLoad,
            double PresetPos,
            double ForceDiff,
            double SpringRate,
            double HorizontalMovement,
            double LateralMovement,
            double VerticalMovement,
            double TotalTravel,
            double DynF_Hnormal,
            double DynF_Hemergency,
            double DynF_Hfaulted,
            double DynMovePositive,
            double DynMoveNegative,
            double DynTravel,
            double DynPistonPos)
        {
            // Uses | rather than || on every line so that each setter still runs after an earlier
            // one reports a change; with ||, later attributes would be skipped once ModItem became
            // true.
            bool ModItem = false;

            // The drawing number and the dynamic flag are written before the branch, regardless of
            // support type.
            ModItem = ModItem | CheckAndSetPropValStr(DesignedSupport, SupportDataInterfaceName, "LI_LicadDrwNo", LicadDrwNo);
            ModItem = ModItem | CheckAndSetPropValStr(DesignedSupport, SupportDataInterfaceName, "LI_IsDynSupport", IsDynSupport);

            // Only the exact string "NO" selects the static-support branch; null (mapped to ""),
            // "no" or any other text falls to the dynamic branch.
            switch (IsDynSupport ?? "")
            {
                // Static support: the load, travel and spring values are written and every dynamic
                // attribute is forced to 0, so data left from an earlier dynamic classification is
                // cleared.
                case "NO":
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_HotLoad", HotLoad);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_ColdLoad", ColdLoad);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_PresetLoad", PresetLoad);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_PresetPos", PresetPos);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_ForceDiff", ForceDiff);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_SpringRate", SpringRate);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_HorizontalMovement", HorizontalMovement);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_LateralMovement", LateralMovement);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_VerticalMovement", VerticalMovement);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_TotalTravel", TotalTravel);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_DynF_Hnormal", 0);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_DynF_Hemergency", 0);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_DynF_Hfaulted", 0);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_DynMovePositive", 0);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_DynMoveNegative", 0);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_DynTravel", 0);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_DynPistonPos", 0);
                    break;
                // Dynamic support: the mirror of the "NO" case, zeroing the static values and
                // writing the dynamic forces, movements, travel and piston position.
                default:
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_HotLoad", 0);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_ColdLoad", 0);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_PresetLoad", 0);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_PresetPos", 0);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_ForceDiff", 0);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_SpringRate", 0);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_HorizontalMovement", 0);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_LateralMovement", 0);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_VerticalMovement", 0);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_TotalTravel", 0);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_DynF_Hnormal", DynF_Hnormal);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_DynF_Hemergency", DynF_Hemergency);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_DynF_Hfaulted", DynF_Hfaulted);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_DynMovePositive", DynMovePositive);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_DynMoveNegative", DynMoveNegative);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_DynTravel", DynTravel);
                    ModItem = ModItem | CheckAndSetPropVal(DesignedSupport, SupportDataInterfaceName, "LI_DynPistonPos", DynPistonPos);
                    break;
            }

            // True if at least one of the attribute writes changed the object, which tells the
            // caller a commit is worth doing.
            return ModItem;
        }
        /// <summary>
        /// This is the main body of the routine
        /// -> Collects the Designed Supports carrying the DRALAVIK interface
        /// -> Looks up each support in the LICAD data and commits updated supports
        /// </summary>
        private void BtnAddAttr_Click(object sender, EventArgs e)
        {
            // Counts committed supports; it also numbers each transaction name.
            int NumberOfSupports = 0;

            ToolStripStatusLabel1.Text = "";

            // Both directory checks happen before any control is disabled, so these early returns
            // leave the form usable.
            if (string.IsNullOrEmpty(tbLicadProjectDierctory.Text))
            {
                MessageBox.Show("Select LICAD project directory first!");
                return;
            }

            if (!Directory.Exists(tbLicadProjectDierctory.Text))
            {
                MessageBox.Show("Select existing directory first!");
                return;
            }

            // Inputs are locked for the whole run so the option, filter and directory can't change
            // mid-loop; the finally block re-enables them on every exit from the try.
            rBtnAllSupports.Enabled = false;
            rBtnSelectionSet.Enabled = false;
            rBtnUseFilter.Enabled = false;
            tbFilterName.Enabled = false;
            tbLicadProjectDierctory.Enabled = false;
            BtnAddAttr.Enabled = false;
            BtnBrowse.Enabled = false;
            btnBrowseDirectory.Enabled = false;

            try
            {
                var oUPipes = new Collection<BusinessObject>();

                // The case guards are tested in order, so the first checked radio button wins; if
                // none is checked, the default branch ends the run.
                switch (true)
                {
                    // Queries every design support in the model, then keeps only those that also
                    // carry the support-data interface.
                    case true when rBtnAllSupports.Checked:
                        //This gets all Design Supports
                        foreach (BusinessObject oDesignSupport in GetByInterfaceName(DesignSupportInterfaceName))
                        {
                            if (oDesignSupport.SupportsInterface(SupportDataInterfaceName))
                            {
                                oUPipes.Add(oDesignSupport);
                            }
                        }
                        break;
                    case true when rBtnSelectionSet.Checked:
                        {
                            var SelBOs = ClientServiceProvider.SelectSet.SelectedObjects;

                            // An early return inside the try still runs the finally block, but it
                            // skips the "Finished" status and message at the end.
                            if (SelBOs.Count < 1)
                            {
                                MessageBox.Show("Please select one or more supports first");
                                return;
                            }

                            foreach (BusinessObject BO in SelBOs)
                            {
                                // Selected objects must carry both interfaces; others in the
                                // selection are silently ignored.
                                if (BO.SupportsInterface(DesignSupportInterfaceName) & BO.SupportsInterface(SupportDataInterfaceName))
                                {
                                    oUPipes.Add(BO);
                                }
                            }

                            break;
                        }

                    case true when rBtnUseFilter.Checked:
                        {
                            // resultFB is only checked here; BtnBrowse_Click copies just the text,
                            // so a filter must already have been chosen in the SelFilter dialog.
                            if (frmSelFilter.resultFB == null)
                            {
                                MessageBox.Show("Please select filter first!");
                                return;
                            }

                            {
                                // The filter is re-applied at click time, so it reflects the model
                                // as it is now, not when the filter was chosen.
                                foreach (BusinessObject BO in frmSelFilter.resultFB.Apply())
                                {
                                    if (BO.SupportsInterface(DesignSupportInterfaceName) & BO.SupportsInterface(SupportDataInterfaceName))
                                    {
                                        oUPipes.Add(BO);
                                    }
                                }
                            }

                            break;
                        }

                    default:
                        MessageBox.Show("No option selected, please select option first!");
                        return;
                }

                // Reached with an empty list when none of the gathered objects carries both
                // interfaces.
                if (oUPipes.Count < 1)
                {
                    MessageBox.Show("Sorry, no Designed Support with additinal DRALAVIK interface found!");
                    return;
                }

                Collection<string> oLisSuppPosAndFilenames = new Collection<string>();

                int ProgressBarCounter = 0;
                ToolStripProgressBar1.Minimum = 0;
                ToolStripProgressBar1.Value = 0;
                // One progress step per collected support; for example, 40 supports give a bar
                // from 0 to 40.
                ToolStripProgressBar1.Maximum = oUPipes.Count;

                foreach (var BOSuppSpec in oUPipes)
                {
                    ProgressBarCounter += 1;
                    ToolStripStatusLabel1.Text = $"Support {ProgressBarCounter} of {ToolStripProgressBar1.Maximum} in progress";
                    // The object's string form serves as the hanger mark matched against the LICAD
                    // entries.
                    string UPosNr = BOSuppSpec.ToString();

                    // check if the PartPos exists in interface tree
                    switch (true)
                    {
                        // Matching is an exact, case-sensitive string comparison; an unmatched
                        // support gets both a message box and a log entry, and the loop moves on.
                        case true when !oLisSuppPosAndFilenames.Contains(UPosNr):
                            {
                                string MsgTxt = $"No LICAD support with Hanger mark n° {UPosNr} found - support skipped";
                                MessageBox.Show(MsgTxt);
                                Logger.Mylog(MsgTxt, 100);
                                break;
                            }

                        default:
                            {
                                // Because the lookup tests equality, the entry returned is the
                                // string equal to UPosNr.
                                string LicadFileName = oLisSuppPosAndFilenames.FirstOrDefault(nr => nr == UPosNr);

                                int ModItem = 0;
                                string LicadDrwNo = "n.a.";

                                // Nothing changed for this support, so it is logged and no
                                // transaction is committed for it.
                                if (ModItem == 0)
                                {
                                    string MsgTxt = $"No LICAD support with Hanger mark n° {UPosNr} found - support skipped";
                                    Logger.Mylog(MsgTxt, 100);
                                }

                                //here we save changes
                                ToolStripProgressBar1.Value = ProgressBarCounter;

                                if (ModItem != 0)
                                {
                                    NumberOfSupports += 1;
                                    // Each changed support is committed on its own under a
                                    // numbered name; for example, the third committed support uses
                                    // "Update_Dralavik_Aadd_Attr_3".
                                    ClientServiceProvider.TransactionMgr.Commit($"Update_Dralavik_Aadd_Attr_{NumberOfSupports.ToString()}");
                                }

                                break;
                            }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Abort discards only work not yet committed; supports committed earlier in the
                // loop stay saved.
                ClientServiceProvider.TransactionMgr.Abort();
                MessageBox.Show(Ex.ToString());
            }
            finally
            {
                // Mirrors the disabling before the try so the form is usable again after success,
                // an early return or an exception.
                rBtnAllSupports.Enabled = true;
                rBtnSelectionSet.Enabled = true;
                rBtnUseFilter.Enabled = true;
                tbFilterName.Enabled = true;
                tbLicadProjectDierctory.Enabled = true;
                BtnAddAttr.Enabled = true;
                BtnBrowse.Enabled = true;
                btnBrowseDirectory.Enabled = true;
            }

            // Reached after a normal finish or a caught exception, but not after an early return
            // from inside the try.
            ToolStripStatusLabel1.Text = "Finished";
            MessageBox.Show("Data transfer finished");
        }

        private void BtnBrowse_Click(object sender, EventArgs e)
        {
            // The filter dialog keeps its own result between openings; only its display text is
            // copied back to the form.
            if (frmSelFilter.ShowDialog() == DialogResult.OK)
            {
                tbFilterName.Text = frmSelFilter.ResultText;
            }
        }

        private void FrmAddSupAttr_Load(object sender, EventArgs e)
        {
            // Picks the default option from the current selection when the form loads.
            var SelBOs = ClientServiceProvider.SelectSet.SelectedObjects;

            // "All supports" is the fallback when nothing suitable is selected.
            rBtnAllSupports.Checked = true;
            rBtnSelectionSet.Checked = false;
            rBtnUseFilter.Checked = false;

            foreach (BusinessObject BO in SelBOs)
            {
                // The first selected object that carries both interfaces switches the default to
                // the selection option, and the loop stops there.
                if (BO.SupportsInterface(DesignSupportInterfaceName) & BO.SupportsInterface(SupportDataInterfaceName))
                {
                    rBtnSelectionSet.Checked = true;
                    break;
                }
            }
        }
        /// <summary>
        /// opens a folderbrowser for LICAD project
        /// </summary>
        private void BtnBrowseDirectory_Click(object sender, EventArgs e)
        {
            // The text box is changed only when the dialog is confirmed, so cancelling keeps the
            // previous directory.
            if (FolderBrowserDialog1.ShowDialog() == DialogResult.OK)
                tbLicadProjectDierctory.Text = FolderBrowserDialog1.SelectedPath;
        }
    }
}
