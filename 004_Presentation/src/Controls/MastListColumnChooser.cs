/*
 * Builds clickable pills from a DataGrid's text-headed columns and shows or collapses each column
 * when its pill is clicked. LoadColumns must run once the grid exists; it fills ColumnItems with
 * the nested ColumnItem type, whose IsVisible setter writes straight through to the referenced
 * column. The control sets its own DataContext for the XAML bindings and raises no events of its
 * own, so outside code sees changes only through each item's PropertyChanged.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace Presentation.Controls
{
    public partial class MastListColumnChooser : UserControl
    {
        // ── Owner DataGrid — columns will be read from here ──
        public DataGrid TargetGrid { get; set; }

        // ── Toggle items list ──
        public ObservableCollection<ColumnItem> ColumnItems { get; set; }
            = new ObservableCollection<ColumnItem>();

        public MastListColumnChooser()
        {
            InitializeComponent();
            DataContext = this;
        }

        // ── Called by ListView views after grid is ready ──
        public void LoadColumns(DataGrid grid)
        {
            TargetGrid = grid;
            ColumnItems.Clear();
            // A null grid clears the pills and leaves TargetGrid null.
            if (grid == null) return;

            foreach (var col in grid.Columns)
            {
                // Skip checkbox column
                if (col.Header is CheckBox) continue;
                // Headers that are CheckBox or Grid elements, anything other than string or
                // TextBlock, and blank texts are all skipped.
                if (col.Header is System.Windows.Controls.Grid) continue;

                string header = null;

                if (col.Header is string s) header = s;
                else if (col.Header is TextBlock tb) header = tb.Text;
                else continue;

                if (string.IsNullOrWhiteSpace(header)) continue;

                // Because IsVisible is assigned before ColumnRef, the setter finds no column yet
                // and only records the state.
                ColumnItems.Add(new ColumnItem
                {
                    Header = header,
                    IsVisible = col.Visibility == System.Windows.Visibility.Visible,
                    ColumnRef = col
                });
            }
        }

        private void EnableColumn(string header)
        {
            var col = ColumnItems.FirstOrDefault(x => x.Header == header);
            // Matches by header text, so with duplicate headers only the first item changes; an
            // unknown header does nothing.
            if (col != null) col.IsVisible = true;
        }

        private void DisableColumn(string header)
        {
            var col = ColumnItems.FirstOrDefault(x => x.Header == header);
            if (col != null) col.IsVisible = false;
        }

        // ── pill click ──
        private void ColumnItem_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is System.Windows.Controls.Border border && border.DataContext is ColumnItem item)
            {
                // The toggle already updates the column through the setter, and the following
                // assignment sets the same Visibility again.
                item.IsVisible = !item.IsVisible;

                if (item.ColumnRef != null)
                    item.ColumnRef.Visibility = item.IsVisible
                        ? System.Windows.Visibility.Visible
                        : System.Windows.Visibility.Collapsed;
            }
        }

        // ── ViewModel ──
        public class ColumnItem : INotifyPropertyChanged
        {
            private bool _isVisible;

            public string Header { get; set; }
            public DataGridColumn ColumnRef { get; set; }
            public bool IsVisible
            {
                get => _isVisible;
                set
                {
                    // There is no equality check here, so every assignment rewrites the column's
                    // Visibility and raises PropertyChanged, even for the same value.
                    _isVisible = value;
                    if (ColumnRef != null)
                        ColumnRef.Visibility = value
                            ? System.Windows.Visibility.Visible
                            : System.Windows.Visibility.Collapsed;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible)));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
}
