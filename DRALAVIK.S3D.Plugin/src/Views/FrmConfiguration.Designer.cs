using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRALAVIK.S3D.Plugin.Views
{
    public partial class FrmConfiguration
    {
        internal Button BtnAddAttr;
        internal RadioButton rBtnAllSupports;
        internal RadioButton rBtnSelectionSet;
        internal RadioButton rBtnUseFilter;
        internal TextBox tbFilterName;
        internal Button BtnBrowse;
        internal StatusStrip StatusStrip1;
        internal ToolStripProgressBar ToolStripProgressBar1;
        internal Label lblDirectory;
        internal TextBox tbLicadProjectDierctory;
        internal Button btnBrowseDirectory;
        internal FolderBrowserDialog FolderBrowserDialog1;
        internal ToolStripStatusLabel ToolStripStatusLabel1;

        [System.Diagnostics.DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.BtnAddAttr = new Button();
            this.rBtnAllSupports = new RadioButton();
            this.rBtnSelectionSet = new RadioButton();
            this.rBtnUseFilter = new RadioButton();
            this.tbFilterName = new TextBox();
            this.BtnBrowse = new Button();
            this.StatusStrip1 = new StatusStrip();
            this.ToolStripProgressBar1 = new ToolStripProgressBar();
            this.ToolStripStatusLabel1 = new ToolStripStatusLabel();
            this.lblDirectory = new Label();
            this.tbLicadProjectDierctory = new TextBox();
            this.btnBrowseDirectory = new Button();
            this.FolderBrowserDialog1 = new FolderBrowserDialog();
            this.StatusStrip1.SuspendLayout();
            this.SuspendLayout();
            //
            // BtnAddAttr
            //
            this.BtnAddAttr.Location = new Point(12, 138);
            this.BtnAddAttr.Name = "_BtnAddAttr";
            this.BtnAddAttr.Size = new Size(647, 38);
            this.BtnAddAttr.TabIndex = 0;
            this.BtnAddAttr.Text = "Add LICAD data to Designed Support(s)";
            this.BtnAddAttr.UseVisualStyleBackColor = true;
            this.BtnAddAttr.Click += new EventHandler(this.BtnAddAttr_Click);
            //
            // rBtnAllSupports
            //
            this.rBtnAllSupports.AutoSize = true;
            this.rBtnAllSupports.Location = new Point(12, 25);
            this.rBtnAllSupports.Name = "_rBtnAllSupports";
            this.rBtnAllSupports.Size = new Size(120, 17);
            this.rBtnAllSupports.TabIndex = 1;
            this.rBtnAllSupports.TabStop = true;
            this.rBtnAllSupports.Text = "All DRALAVIK supports";
            this.rBtnAllSupports.UseVisualStyleBackColor = true;
            //
            // rBtnSelectionSet
            //
            this.rBtnSelectionSet.AutoSize = true;
            this.rBtnSelectionSet.Location = new Point(12, 48);
            this.rBtnSelectionSet.Name = "_rBtnSelectionSet";
            this.rBtnSelectionSet.Size = new Size(157, 17);
            this.rBtnSelectionSet.TabIndex = 2;
            this.rBtnSelectionSet.TabStop = true;
            this.rBtnSelectionSet.Text = "Selected DRALAVIK support(s)";
            this.rBtnSelectionSet.UseVisualStyleBackColor = true;
            //
            // rBtnUseFilter
            //
            this.rBtnUseFilter.AutoSize = true;
            this.rBtnUseFilter.Location = new Point(12, 75);
            this.rBtnUseFilter.Name = "_rBtnUseFilter";
            this.rBtnUseFilter.Size = new Size(66, 17);
            this.rBtnUseFilter.TabIndex = 3;
            this.rBtnUseFilter.TabStop = true;
            this.rBtnUseFilter.Text = "Use filter";
            this.rBtnUseFilter.UseVisualStyleBackColor = true;
            //
            // tbFilterName
            //
            this.tbFilterName.Location = new Point(142, 74);
            this.tbFilterName.Name = "_tbFilterName";
            this.tbFilterName.Size = new Size(436, 20);
            this.tbFilterName.TabIndex = 4;
            //
            // BtnBrowse
            //
            this.BtnBrowse.Location = new Point(584, 71);
            this.BtnBrowse.Name = "_BtnBrowse";
            this.BtnBrowse.Size = new Size(75, 25);
            this.BtnBrowse.TabIndex = 5;
            this.BtnBrowse.Text = "Browse";
            this.BtnBrowse.UseVisualStyleBackColor = true;
            this.BtnBrowse.Click += new EventHandler(this.BtnBrowse_Click);
            //
            // StatusStrip1
            //
            this.StatusStrip1.Items.AddRange(new ToolStripItem[] { this.ToolStripProgressBar1, this.ToolStripStatusLabel1 });
            this.StatusStrip1.Location = new Point(0, 214);
            this.StatusStrip1.Name = "_StatusStrip1";
            this.StatusStrip1.Size = new Size(687, 22);
            this.StatusStrip1.SizingGrip = false;
            this.StatusStrip1.TabIndex = 6;
            this.StatusStrip1.Text = "StatusStrip1";
            //
            // ToolStripProgressBar1
            //
            this.ToolStripProgressBar1.Name = "_ToolStripProgressBar1";
            this.ToolStripProgressBar1.Size = new Size(280, 16);
            this.ToolStripProgressBar1.ToolTipText = "ff";
            //
            // ToolStripStatusLabel1
            //
            this.ToolStripStatusLabel1.Name = "_ToolStripStatusLabel1";
            this.ToolStripStatusLabel1.Size = new Size(0, 17);
            //
            // lblDirectory
            //
            this.lblDirectory.AutoSize = true;
            this.lblDirectory.Location = new Point(9, 112);
            this.lblDirectory.Name = "_lblDirectory";
            this.lblDirectory.Size = new Size(117, 13);
            this.lblDirectory.TabIndex = 7;
            this.lblDirectory.Text = "LICAD Project directory";
            //
            // tbLicadProjectDierctory
            //
            this.tbLicadProjectDierctory.Location = new Point(142, 109);
            this.tbLicadProjectDierctory.Name = "_tbLicadProjectDierctory";
            this.tbLicadProjectDierctory.Size = new Size(436, 20);
            this.tbLicadProjectDierctory.TabIndex = 8;
            this.tbLicadProjectDierctory.Text = "C:\\Dokumente und Einstellungen\\All Users\\Dokumente\\DRALAVIK\\LICAD 9.0 - Projects";
            //
            // btnBrowseDirectory
            //
            this.btnBrowseDirectory.Location = new Point(584, 107);
            this.btnBrowseDirectory.Name = "_btnBrowseDirectory";
            this.btnBrowseDirectory.Size = new Size(75, 23);
            this.btnBrowseDirectory.TabIndex = 9;
            this.btnBrowseDirectory.Text = "Browse";
            this.btnBrowseDirectory.UseVisualStyleBackColor = true;
            this.btnBrowseDirectory.Click += new EventHandler(this.BtnBrowseDirectory_Click);
            //
            // FrmConfiguration
            //
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(687, 236);
            this.Controls.Add(this.btnBrowseDirectory);
            this.Controls.Add(this.tbLicadProjectDierctory);
            this.Controls.Add(this.lblDirectory);
            this.Controls.Add(this.StatusStrip1);
            this.Controls.Add(this.BtnBrowse);
            this.Controls.Add(this.tbFilterName);
            this.Controls.Add(this.rBtnUseFilter);
            this.Controls.Add(this.rBtnSelectionSet);
            this.Controls.Add(this.rBtnAllSupports);
            this.Controls.Add(this.BtnAddAttr);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "FrmConfiguration";
            this.Text = "Addind LICAD data to existing DRALAVIK supports";
            this.StatusStrip1.ResumeLayout(false);
            this.StatusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
