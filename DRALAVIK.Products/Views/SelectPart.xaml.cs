/*
 * Lists the catalogue's types as a tree. Choosing a part node wraps that part and its owning type
 * in a CatalogItemInfo and fills the grid with one ParameterRow per parameter. OK commits any edit
 * still open in the grid, clamps each row into Min..Max and raises one of three events. Export is
 * chosen when IsExportDialog is set, even if Is2D is set too; Selected2D is chosen when only Is2D
 * is set; Selected is chosen otherwise. The export folder is kept in a field, and
 * ExportDirectoryChanged is raised only when the text box's text differs from that field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dravarix.Dralavik.Constructor;
using Dravarix.Dralavik.Constructor.SingleParts;
using DRALAVIK.Products.Model;

namespace DRALAVIK.Products.Views
{
    public delegate void SelectedEventHandler(CatalogItemInfo part, IEnumerable<IParameter> parameters);
    public delegate void Selected2DEventHandler(CatalogItemInfo part, IEnumerable<IParameter> parameters, Projection2D projection);
    public delegate void ExportEventHandler(CatalogItemInfo part, IEnumerable<IParameter> parameters, string folder);
    public delegate void ExportDirectoryChangedEventHandler(string directory);

    /// <summary>
    /// Lists the catalogue types and their parts; the chosen part's parameters are edited within Min..Max and
    /// handed on by OK: Selected (3-D), Selected2D (with a view, when Is2D) or Export (when IsExportDialog).
    /// </summary>
    public partial class SelectPart : Window
    {
        /// <summary>One editable parameter of the chosen part.</summary>
        public class ParameterRow
        {
            public ParameterRow(IParameter parameter)
            {
                Parameter = parameter;
                // The grid edits this copy of the value, not the parameter itself.
                Value = parameter.Value;
            }

            internal IParameter Parameter { get; }
            public string Caption => Parameter.Caption;
            public double Value { get; set; }
            public double Min => Parameter.Min;
            public double Max => Parameter.Max;
            /// <summary>
            /// Clamping happens only here, when OK is pressed. For example, with Min 10 and Max 100
            /// a value of 120 gives CloneWith(100) and a value of 5 gives CloneWith(10). Math.Min
            /// is applied last, so Max wins if Min exceeds it.
            /// </summary>
            internal IParameter Edited => Parameter.CloneWith(System.Math.Min(System.Math.Max(Value, Min), Max));
        }

        private bool is2D;
        private bool isExportDialog;
        private string exportDirectory = string.Empty;

        public SelectPart()
        {
            InitializeComponent();
            PartTree.ItemsSource = Constructor.Types.ToList();
            // Undefined has the same value as Unknown, so filtering out Unknown removes both.
            ProjectionBox.ItemsSource = Enum.GetValues(typeof(Projection2D)).Cast<Projection2D>().Where(p => p != Projection2D.Unknown).ToList();
            ProjectionBox.SelectedItem = Projection2D.Front;
        }

        public event SelectedEventHandler Selected;
        public event Selected2DEventHandler Selected2D;
        public event ExportEventHandler Export;
        public event ExportDirectoryChangedEventHandler ExportDirectoryChanged;

        /// <summary>Shows the choice of view and raises Selected2D.</summary>
        public bool Is2D
        {
            get => is2D;
            set
            {
                is2D = value;
                ProjectionPanel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>Shows the export folder and raises Export.</summary>
        public bool IsExportDialog
        {
            get => isExportDialog;
            set
            {
                isExportDialog = value;
                ExportPanel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public string ExportDirectory
        {
            get => exportDirectory;
            // Setting the field and the box together keeps them equal. LostFocus therefore raises
            // no ExportDirectoryChanged for a value that code has set. A null value becomes the
            // empty string.
            set => ExportDirectoryBox.Text = exportDirectory = value ?? string.Empty;
        }

        private CatalogItemInfo SelectedPart { get; set; }

        private void PartTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var part = e.NewValue as IDralavikPart;
            // Selecting a type node instead of a part clears both the selected part and the grid.
            // The owning type is null if no type's Parts contains the part.
            SelectedPart = part == null ? null : new CatalogItemInfo(part, Constructor.Types.FirstOrDefault(t => t.Parts.Contains(part)));
            ParameterGrid.ItemsSource = part?.Parameters.Select(p => new ParameterRow(p)).ToList();
        }

        private void ExportDirectoryBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ExportDirectoryBox.Text == exportDirectory)
                return;
            exportDirectory = ExportDirectoryBox.Text;
            ExportDirectoryChanged?.Invoke(exportDirectory);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedPart == null)
                return;
            // Committing here moves a cell that is still being edited into ParameterRow.Value
            // before Edited reads it.
            ParameterGrid.CommitEdit(DataGridEditingUnit.Row, true);
            // A selected part means the grid holds the List<ParameterRow> built when the selection
            // changed.
            var parameters = ((IEnumerable<ParameterRow>)ParameterGrid.ItemsSource).Select(r => r.Edited).ToList();
            if (IsExportDialog)
            {
                // Any unsaved text in the box is taken over first, raising ExportDirectoryChanged
                // if it changed, before Export reads ExportDirectory.
                ExportDirectoryBox_LostFocus(sender, e);
                Export?.Invoke(SelectedPart, parameters, ExportDirectory);
            }
            else if (Is2D)
                Selected2D?.Invoke(SelectedPart, parameters, (Projection2D)ProjectionBox.SelectedItem);
            else
                Selected?.Invoke(SelectedPart, parameters);
        }

        /// <summary>
        /// Cancel closes without raising an event, while OK leaves the window open.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e) => Close();
    }
}
