/*
 * The property grid edits the shared PluginSettings instance directly, so changes take effect
 * before OK is pressed. OK calls Save and Cancel calls Reset. Both buttons also set a
 * DialogResult, which closes the dialog when it is shown modally.
 */
using System;
using System.Windows.Forms;

namespace DRALAVIK.S3D.Plugin.Views
{
    /// <summary>
    /// Edits the plug-in settings (mode, LICAD version, file and log paths). OK saves them to the settings file,
    /// Cancel reloads the saved ones.
    /// </summary>
    public class SettingsDialog : Form
    {
        internal PropertyGrid SettingsGrid;
        internal Button btnOK;
        internal Button btnCancel;

        public SettingsDialog()
        {
            InitializeComponent();
            SettingsGrid.SelectedObject = PluginSettings.Instance;
        }

        private void InitializeComponent()
        {
            this.SettingsGrid = new PropertyGrid();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            //
            // SettingsGrid
            //
            this.SettingsGrid.Location = new System.Drawing.Point(3, 3);
            this.SettingsGrid.Name = "SettingsGrid";
            this.SettingsGrid.Size = new System.Drawing.Size(420, 300);
            this.SettingsGrid.TabIndex = 0;
            //
            // btnOK
            //
            this.btnOK.Location = new System.Drawing.Point(12, 312);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Click += btnOK_Click;
            //
            // btnCancel
            //
            this.btnCancel.Location = new System.Drawing.Point(348, 312);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Click += btnCancel_Click;
            //
            // SettingsDialog
            //
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(426, 346);
            this.Controls.Add(this.SettingsGrid);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Name = "SettingsDialog";
            this.Text = "DRALAVIK Smart 3D plug-in settings";
            this.ResumeLayout(false);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            PluginSettings.Instance.Save();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            PluginSettings.Instance.Reset();
        }
    }
}
