/*
 * Keeps the columns of the BGT mappings grid in step with the view model's column switches. Once
 * the DataContext is a PdokMappingsViewModel, each BgtMappings change reruns
 * UpdateColumnVisibility, which maps switch i to grid column i + 2, sets its width from
 * _columnWidths or zero, shows or hides its header, and keeps the first two columns visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MELDERIA.IxleRex.UI.BaseComponents;
using MELDERIA.IxleRex.ViewModels.Pdok;
using RadioButton = System.Windows.Controls.RadioButton;

namespace MELDERIA.IxleRex.UI.Pdok
{
    public partial class MappingsEditor
    {
        /// <summary>
        /// Display widths for grid columns 2 to 13 when shown; columns 0 and 1 get fixed widths in
        /// UpdateColumnVisibility.
        /// </summary>
        private readonly IDictionary<int, double> _columnWidths = new Dictionary<int, double>
        {
            { 2,  100 },
            { 3,  140 },
            { 4,  150 },
            { 5,  240 },
            { 6, 180 },
            { 7, 150 },
            { 8, 170 },
            { 9, 170 },
            { 10, 170 },
            { 11, 160 },
            { 12, 200 },
            { 13, 300 }
        };

        public MappingsEditor()
        {
            DataContextChanged += MappingsEditor_DataContextChanged;
        }

        protected override void InitializeControl() => InitializeComponent();

        private void MappingsEditor_DataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // Other DataContext types are ignored, and only BgtMappings changes trigger an update.
            if (args.NewValue is PdokMappingsViewModel viewModel)
            {
                viewModel.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(viewModel.BgtMappings))
                    {
                        UpdateColumnVisibility(viewModel);
                    }
                };
            }
        }

        private void UpdateColumnVisibility(PdokMappingsViewModel viewModel)
        {
            for (var index = 0; index < viewModel.ShowColumns.Count; index++)
            {
                var columnIndex = index + 2; // this skips the file name column and headers
                var columnVisibility = Visibility.Collapsed;
                var width = 0.0;
                // Example: switch 0 true gives column 2 width 100 and a visible header; false
                // gives width 0 and a collapsed header.
                if (viewModel.ShowColumns.ElementAt(index).Value)
                {
                    columnVisibility = Visibility.Visible;
                    width = _columnWidths[columnIndex];
                }

                // Each column's change is queued on the dispatcher rather than applied at once;
                // the bounds check skips switches with no matching grid column.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (columnIndex < BgtMappingsGrid.Columns.Count &&
                        BgtMappingsGrid.Columns[columnIndex] is {} column)
                    {
                        column.Width = width;
                        if (column.Header is GridViewColumnHeader header)
                        {
                            header.Visibility = columnVisibility;
                        }
                    }
                    
                    // set filename column width
                    ((GridViewColumnHeader)BgtMappingsGrid.Columns[0].Header).Visibility = Visibility.Visible;
                    BgtMappingsGrid.Columns[0].Width = 140;
                    
                    ((GridViewColumnHeader)BgtMappingsGrid.Columns[1].Header).Visibility = Visibility.Visible;
                    BgtMappingsGrid.Columns[1].Width = 150;
                }));
            }
        }
    }
}
