// Stand-in for Telerik's RadGridView.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Data
{
    public enum SortingState
    {
        None,
        Ascending,
        Descending
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public class SortingRequestedEventArgs : EventArgs
    {
        public string SortPropertyName { get; set; }
        public SortingState SortOrder { get; set; }
        public bool Handled { get; set; }
    }

    public class GridViewItemsControl
    {
        public EventHandler<SortingRequestedEventArgs> SortingRequested;
    }
}

namespace Telerik.Windows.Controls
{
    public class GridViewColumn
    {
        internal DataGridViewColumn Column;

        public SortingState SortingState
        {
            get { return (SortingState)Column.HeaderCell.SortGlyphDirection; }
            set { Column.HeaderCell.SortGlyphDirection = (SortOrder)value; Column.DataGridView.Invalidate(); }
        }
    }

    public class RadGridView : UIElement
    {
        DataGridView grid = new DataGridView { AllowUserToAddRows = false };

        public RadGridView()
        {
            Control = grid;
            grid.ColumnHeaderMouseClick += (sender, e) =>
            {
                string name = grid.Columns[e.ColumnIndex].DataPropertyName;
                ItemsControl.SortingRequested?.Invoke(ItemsControl, new SortingRequestedEventArgs { SortPropertyName = name, SortOrder = Columns[name].SortingState });
            };
        }

        public GridViewItemsControl ItemsControl { get; } = new GridViewItemsControl();
        public Dictionary<string, GridViewColumn> Columns { get; private set; }

        /// <summary>
        /// ItemsSource can only be set in this stub, unlike RadGridView, where it can also be read;
        /// each set rebuilds Columns from the new data.
        /// </summary>
        public object ItemsSource
        {
            set
            {
                Dispatcher.Invoke(() =>
                {
                    grid.DataSource = value;
                    Columns = new Dictionary<string, GridViewColumn>();
                    foreach (DataGridViewColumn column in grid.Columns)
                    {
                        column.SortMode = DataGridViewColumnSortMode.Programmatic;
                        Columns[column.DataPropertyName] = new GridViewColumn { Column = column };
                    }
                });
            }
        }
    }
}
