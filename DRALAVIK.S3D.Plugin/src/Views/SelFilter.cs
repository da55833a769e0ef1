/*
 * A WinForms dialog that lets the user pick an SP3D filter from a tree built from the active
 * plant's catalog and model filter folders. Folders load lazily: each folder node gets one
 * placeholder child tagged with a private marker object. That placeholder is replaced by the real
 * child folders and filters just before the node expands or is selected. Choosing a leaf with OK
 * or a double-click stores the node text, its FilterBase tag and a backslash-joined path, then
 * closes with DialogResult.OK. Setting Path walks the tree by those texts and copies the found
 * text into the TextBox given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SP3D = Ingr.SP3D.Common.Middle;

namespace DRALAVIK.S3D.Plugin.Views
{
    public class SelFilter : System.Windows.Forms.Form
    {
        /// <summary>
        /// Text of the chosen node; BtnCancel_Click resets it to empty.
        /// </summary>
        public String ResultText = "";
        /// <summary>
        /// Backslash-joined node texts from root to the chosen node, the same format the Path
        /// setter splits.
        /// </summary>
        public String resultPath = "";
        /// <summary>
        /// Filter taken from the chosen node's Tag; null after an empty Path or when the matched
        /// node's tag is not a FilterBase.
        /// </summary>
        public SP3D.FilterBase resultFB;

        /// <summary>
        /// May be null; the Path setter checks before writing to it.
        /// </summary>
        private readonly TextBox mTextBox;
        /// <summary>
        /// Placeholder nodes are recognised by reference equality with this single instance, so no
        /// real folder or filter tag can match it.
        /// </summary>
        private readonly MyMarker mMyMarker = new MyMarker();

        public SelFilter(TextBox oTextBox)
        {
            InitializeComponent();
            mTextBox = oTextBox;

        }
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.TreeView1 = new System.Windows.Forms.TreeView();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // TreeView1
            //
            this.TreeView1.Location = new System.Drawing.Point(1, 3);
            this.TreeView1.Name = "TreeView1";
            this.TreeView1.Size = new System.Drawing.Size(353, 264);
            this.TreeView1.TabIndex = 0;
            //
            // btnOK
            //
            this.btnOK.Location = new System.Drawing.Point(12, 273);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(53, 21);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            //
            // btnCancel
            //
            this.btnCancel.Location = new System.Drawing.Point(283, 275);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(56, 19);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            //
            // SelFilter
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(351, 306);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.TreeView1);
            this.Name = "SelFilter";
            this.Text = "SelFilter";
            this.Load += SelFilter_Load;
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TreeView _TreeView1;
        internal System.Windows.Forms.TreeView TreeView1
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            get { return _TreeView1; }
            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                // Handlers are detached from the old control before attaching to the new one, so
                // reassigning the control never leaves handlers wired twice.
                if (_TreeView1 != null)
                {
                    _TreeView1.BeforeExpand -= TreeView1_BeforeExpand;
                    _TreeView1.BeforeSelect -= TreeView1_BeforeSelect;
                    _TreeView1.DoubleClick -= TreeView1_DoubleClick;
                }
                _TreeView1 = value;
                if (_TreeView1 != null)
                {
                    _TreeView1.BeforeExpand += TreeView1_BeforeExpand;
                    _TreeView1.BeforeSelect += TreeView1_BeforeSelect;
                    _TreeView1.DoubleClick += TreeView1_DoubleClick;
                }
            }
        }

        private System.Windows.Forms.Button _btnOK;

        internal System.Windows.Forms.Button btnOK
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            get { return _btnOK; }
            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                if (_btnOK != null)
                {
                    _btnOK.Click -= BtnOK_Click;
                }
                _btnOK = value;
                if (_btnOK != null)
                {
                    _btnOK.Click += BtnOK_Click;
                }
            }
        }

        private System.Windows.Forms.Button _btnCancel;

        internal System.Windows.Forms.Button btnCancel
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            get { return _btnCancel; }
            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                if (_btnCancel != null)
                {
                    _btnCancel.Click -= BtnCancel_Click;
                }
                _btnCancel = value;
                if (_btnCancel != null)
                {
                    _btnCancel.Click += BtnCancel_Click;
                }
            }
        }
        public String Path
        {
            get { return resultPath; }
            set
            {
                // Results are cleared before the empty-value return, so assigning "" leaves all
                // three results empty.
                ResultText = "";
                resultFB = null;
                resultPath = "";
                if (value.Length == 0)
                {
                    return;
                }

                // The setter can run before Load, so the top level is built here; Initialize does
                // nothing if nodes already exist.
                Initialize();

                // For "A\B\F", "A" is looked up among the root nodes, "B" among A's children, then
                // "F" among B's children.
                String[] path = value.Split('\\');
                TreeNode lNode = null;
                for (Int32 i = 0; i <= path.Length - 1; i++)
                {
                    TreeNodeCollection lNodeCollection;
                    if (lNode == null)
                    {
                        lNodeCollection = TreeView1.Nodes;
                    }
                    else
                    {
                        lNodeCollection = lNode.Nodes;
                    }

                    TreeNode lFoundNode = null;
                    foreach (TreeNode lNode1 in lNodeCollection)
                    {
                        // Exact, case-sensitive match; among duplicate sibling names the first one
                        // wins.
                        if ((lNode1.Text ?? "") == (path[i] ?? ""))
                        {
                            lFoundNode = lNode1;
                            break;
                        }
                    }
                    if (lFoundNode == null)
                    {
                        // Stops at the first segment with no match; lNode keeps the deepest node
                        // matched so far.
                        break;
                    }
                    lNode = lFoundNode;
                    // Loading the real children before expanding is what lets the next segment be
                    // found under this node.
                    this.ReplaceTemporary(lNode);
                    lNode.Expand();
                }

                // With no match at all lNode is null, giving empty text and a null filter, yet
                // resultPath still receives the requested value.
                this.ResultText = lNode?.Text ?? String.Empty;
                resultFB = lNode?.Tag as SP3D.FilterBase;
                resultPath = value;
                if (mTextBox != null)
                {
                    mTextBox.Text = this.ResultText;
                }
            }
        }

        public void ClearTreeView()
        {
            // After clearing, the next Initialize call rebuilds the tree, because its guard only
            // checks the node count.
            TreeView1.Nodes.Clear();
        }

        private void SelFilter_Load(object sender, EventArgs e)
        {
            Initialize();
        }

        private void Initialize()
        {
            try
            {
                SP3D.Services.Plant lPlant;
                // Zero makes AddSubObjects add just a placeholder under each top folder instead of
                // recursing.
                const Int32 lRecursion = 0;
                if (TreeView1.Nodes.Count > 0)
                {
                    return;
                }

                lPlant = SP3D.Services.MiddleServiceProvider.SiteMgr.ActiveSite.ActivePlant;
                // Catalog folders are added at the root first, then model folders after them.
                foreach (SP3D.FilterFolder lFolder in lPlant.PlantCatalog.Folders)
                {
                    AddSubObjects(lFolder, null, lRecursion);
                }

                foreach (SP3D.FilterFolder lFolder in lPlant.PlantModel.Folders)
                {
                    AddSubObjects(lFolder, null, lRecursion);
                }
            }
            catch (System.Exception lEx)
            {
                // Any failure is only shown to the user; folders added before the error stay in
                // the tree.
                MessageBox.Show(lEx.Message);
            }
        }

        /// <summary>
        /// Adds a node for oFF under oTopNode, or at the root when it is null. With lRecursion 1,
        /// the child folders are added with placeholders and the child filters are added as leaves.
        /// </summary>
        private void AddSubObjects(SP3D.FilterFolder oFF, TreeNode oTopNode, Int32 lRecursion)
        {
            TreeNode lNode;
            if (oTopNode == null)
            {
                lNode = TreeView1.Nodes.Add(oFF.Name);
            }
            else
            {
                lNode = oTopNode.Nodes.Add(oFF.Name);
            }
            lNode.Tag = oFF;
            if (lRecursion <= 0)
            {
                // Gives the folder an expand button without reading its contents yet.
                lNode.Nodes.Add("temporary").Tag = mMyMarker;
            }
            else
            {
                foreach (SP3D.FilterFolder lFolder in oFF.ChildFolders)
                {
                    AddSubObjects(lFolder, lNode, lRecursion - 1);
                }
                foreach (SP3D.FilterBase lFilter in oFF.ChildFilters)
                {
                    lNode.Nodes.Add(lFilter.Name).Tag = lFilter;
                }
            }
        }

        private void BtnOK_Click(System.Object sender, System.EventArgs e)
        {
            TreeNode lNode = TreeView1.SelectedNode;
            // A folder that has not been loaded still holds its placeholder, so its count is 1 and
            // it is rejected.
            if (lNode != null && lNode.Nodes.Count == 0)
            {
                this.ReturnWithOK(lNode);
                return;
            }
            MessageBox.Show("Please select a bottom node in the tree!");
        }

        private void ReturnWithOK(TreeNode oNode)
        {
            ResultText = oNode.Text;
            // For a non-filter node ResultText is already overwritten, but the dialog stays open.
            if (!(oNode.Tag is SP3D.FilterBase))
            {
                return;
            }
            resultFB = (SP3D.FilterBase)oNode.Tag;

            resultPath = oNode.Text;
            oNode = oNode.Parent;

            // Prepends each ancestor: leaf "F" under "B" under "A" yields "A\B\F".
            while ((oNode != null))
            {
                resultPath = oNode.Text + "\\" + resultPath;
                oNode = oNode.Parent;
            }

            DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void BtnCancel_Click(System.Object sender, System.EventArgs e)
        {
            // resultFB and resultPath keep whatever values they had before.
            ResultText = "";
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Only the identity of the instance matters; Value is not read in this form.
        /// </summary>
        private class MyMarker
        {
            public int Value = 2147483647;
        }

        private void ReplaceTemporary(TreeNode oNode)
        {
            const Int32 lRecursion = 0;
            // Acts only when the sole child is the placeholder, so loaded folders and filter
            // leaves are skipped and repeated calls are harmless.
            if ((oNode.Nodes.Count == 1) && oNode.Nodes[0].Tag != null && (oNode.Nodes[0].Tag == mMyMarker))
            {
                oNode.Nodes.Remove(oNode.Nodes[0]);

                // The marker is only ever placed under folder nodes, so the tag here is the
                // FilterFolder set in AddSubObjects.
                SP3D.FilterFolder lFF = (SP3D.FilterFolder)oNode.Tag;

                foreach (SP3D.FilterFolder lFolder in lFF.ChildFolders)
                {
                    AddSubObjects(lFolder, oNode, lRecursion);
                }

                foreach (SP3D.FilterBase lFilter in lFF.ChildFilters)
                {
                    oNode.Nodes.Add(lFilter.Name).Tag = lFilter;
                }
            }
        }

        private void TreeView1_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            this.ReplaceTemporary(e.Node);
        }

        /// <summary>
        /// Loading on select as well as on expand makes the child-count check in BtnOK_Click and
        /// TreeView1_DoubleClick see a folder's real contents.
        /// </summary>
        private void TreeView1_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            this.ReplaceTemporary(e.Node);
        }

        private void TreeView1_DoubleClick(object sender, System.EventArgs e)
        {
            TreeNode lNode = TreeView1.SelectedNode;
            // Same leaf rule as BtnOK_Click, but without a message when the check fails.
            if (lNode != null && lNode.Nodes.Count == 0)
            {
                this.ReturnWithOK(lNode);
            }
        }
    }
}
