/*
 * Lists a DataGrid's text-headed columns as clickable pills and keeps each pill in step with its
 * column's Visibility. A view calls LoadColumns once its grid exists, which rebuilds ColumnItems
 * for the XAML to bind through the control's own DataContext. A pill click flips the item, which
 * shows or collapses the column, then raises ColumnVisibilityChanged. The two preset handlers only
 * raise ViewTypeChanged with VoucherWise or ItemWise and leave the columns alone.
 */
using Presentation.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Controls
{
    public partial class ListColumnChooser : UserControl
    {
        // ── Owner DataGrid — columns will be read from here ──
        public DataGrid TargetGrid { get; set; }

        /// <summary>
        /// Registered as a dependency property so XAML can bind to it; defaults to false.
        /// </summary>
        public static readonly DependencyProperty PresetsIsNotVisibleProperty =
            DependencyProperty.Register(nameof(PresetsIsNotVisible),
                typeof(bool), typeof(ListColumnChooser),
                new PropertyMetadata(false));

        public bool PresetsIsNotVisible
        {
            get => (bool)GetValue(PresetsIsNotVisibleProperty);
            set => SetValue(PresetsIsNotVisibleProperty, value);
        }

        public event System.EventHandler<ViewType> ViewTypeChanged;

        public event System.EventHandler ColumnVisibilityChanged;

        // ── Toggle items list ──
        public ObservableCollection<ColumnItem> ColumnItems { get; set; }
            = new ObservableCollection<ColumnItem>();

        public ListColumnChooser()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            // Pointing DataContext at the control itself lets bindings reach ColumnItems and
            // PresetsIsNotVisible directly.
            DataContext = this;
        }

        // ── Called by ListView views after grid is ready ──
        public void LoadColumns(DataGrid grid)
        {
            TargetGrid = grid;
            // Clearing first makes repeated calls replace the pills rather than append; a null
            // grid leaves the list empty and TargetGrid null.
            ColumnItems.Clear();
            if (grid == null) return;

            foreach (var col in grid.Columns)
            {
                // Skip checkbox column
                if (col.Header is CheckBox) continue;
                // Only string or TextBlock headers with non-blank text get a pill, so a header
                // "Amount" yields one item while a CheckBox, Grid or blank TextBlock header yields
                // none.
                if (col.Header is System.Windows.Controls.Grid) continue;

                string header = null;

                if (col.Header is string s) header = s;
                else if (col.Header is TextBlock tb) header = tb.Text;
                else continue;

                if (string.IsNullOrWhiteSpace(header)) continue;

                // The initializer assigns Header, IsVisible and ColumnRef in that order, so
                // IsVisible is set while ColumnRef is still null and loading never changes the
                // grid.
                ColumnItems.Add(new ColumnItem
                {
                    Header = header,
                    IsVisible = col.Visibility == Visibility.Visible,
                    ColumnRef = col
                });
            }
        }

        private void PresetVoucher_Click(object sender, RoutedEventArgs e)
        {
            ViewTypeChanged?.Invoke(this, ViewType.VoucherWise);
        }

        private void PresetItem_Click(object sender, RoutedEventArgs e)
        {
            ViewTypeChanged?.Invoke(this, ViewType.ItemWise);
        }

        private void EnableColumn(string header)
        {
            // Matches by header text, so with duplicate headers only the first item changes, and
            // an unknown header does nothing.
            var col = ColumnItems.FirstOrDefault(x => x.Header == header);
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
            // Reacts only when the sender is a Border whose DataContext is a ColumnItem, so the
            // pill template must raise the click from that Border.
            if (sender is System.Windows.Controls.Border border && border.DataContext is ColumnItem item)
            {
                item.IsVisible = !item.IsVisible;

                if (item.ColumnRef != null)
                    item.ColumnRef.Visibility = item.IsVisible
                        ? Visibility.Visible
                        : Visibility.Collapsed;

                // Raised after the column has been shown or collapsed, so listeners see the new
                // layout.
                ColumnVisibilityChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }
    }

    public class ColumnItem : INotifyPropertyChanged
    {
        private bool _isVisible;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public string Header { get; set; }
        public DataGridColumn ColumnRef { get; set; }
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                // The early return skips both the column update and the notification when the
                // value is unchanged.
                if (_isVisible == value) return;
                _isVisible = value;
                if (ColumnRef != null)
                    ColumnRef.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(IsVisible)));
            }
        }
    }
}
