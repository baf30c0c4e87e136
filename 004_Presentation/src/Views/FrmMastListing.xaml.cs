// This is the screen's plainest working form. It hosts FrmMastListingViewModel
// for one master type: the grid's columns come from the listing's configuration (ColumnHeaders: caption,
// binding path, width), a double-click or Enter opens the master in its modify form and Create opens the
// add form (MasterFormHelper), and the list loads when the page opens. A header click sorts the whole list
// (FrmMastListingViewModel.ApplySort, kept for the next time); the top bar's export, print and e-mail reach the page
// as an IExportable.
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Controller.Reports.ReportClass;
using Presentation.Interfaces;
using Presentation.Services;
using Presentation.ViewModels;
using Presentation.ViewModels.Reports;
using Presentation.Views.Reports;

namespace Presentation.Views
{
    public partial class FrmMastListing : Page, IExportable
    {
        private readonly FrmMastListingViewModel vm;
        private readonly int masterType;

        public FrmMastListing(int masterType, int? groupCode = null, List<int> excludingGroups = null)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            this.masterType = masterType;
            vm = new FrmMastListingViewModel(masterType, groupCode, excludingGroups);
            DataContext = vm;

            buildColumns();
            vm.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(vm.ColumnHeaders)) buildColumns(); };
            vm.ItemOpened += row => MasterFormHelper.OpenModifyMasterForm(this.masterType, row.C1);
            vm.CreateMasterRequested += () => MasterFormHelper.OpenAddMasterForm(this.masterType);
            vm.FocusFirstRowRequested += () =>
            {
                if (GrdMasters.Items.Count == 0) return;
                GrdMasters.SelectedIndex = 0;
                GrdMasters.ScrollIntoView(GrdMasters.SelectedItem);
                GrdMasters.Focus();
            };
            // The bulk actions count their masters.
            var progress = new ListingProgress(Content as Panel);
            vm.StartBulkProgress += progress.StartCount;
            vm.UpdateBulkProgress += progress.Count;
            vm.CompleteProgressRequested += progress.Complete;

            GrdMasters.Sorting += (s, e) =>
            {
                e.Handled = true;
                string path = ((e.Column as DataGridBoundColumn)?.Binding as Binding)?.Path?.Path;
                if (string.IsNullOrEmpty(path)) return;
                bool ascending = e.Column.SortDirection != ListSortDirection.Ascending;
                foreach (var c in GrdMasters.Columns) c.SortDirection = null;
                e.Column.SortDirection = ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                vm.ApplySort(path, ascending);
            };
            GrdMasters.MouseDoubleClick += (s, e) => openSelected();
            GrdMasters.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter) { openSelected(); e.Handled = true; }
            };
            Loaded += (s, e) =>
            {
                vm.applyInitialSubUserFilter();
                // Also when shown again after a master form: a master saved or deleted there shows as it now is.
                vm.RefreshData();
            };
        }

        private void openSelected()
        {
            if (GrdMasters.SelectedItem is FrmMastListingViewModel.MasterRowItem item && vm.OpenItemCommand.CanExecute(item))
                vm.OpenItemCommand.Execute(item);
        }

        private void buildColumns()
        {
            // The first two columns (selection, delete) stay; the others follow the configuration.
            while (GrdMasters.Columns.Count > 2) GrdMasters.Columns.RemoveAt(2);
            if (vm.ColumnHeaders == null) return;
            foreach (var h in vm.ColumnHeaders.OrderBy(c => c.DisplayOrder))
            {
                if (string.IsNullOrEmpty(h.BindingPath)) continue;
                var col = new DataGridTextColumn
                {
                    Header = h.Caption,
                    Binding = new Binding(h.BindingPath) { Mode = BindingMode.OneWay },
                    IsReadOnly = true,
                    CanUserSort = h.CanUserSort,
                    Visibility = h.Visibility == "Collapsed" ? Visibility.Collapsed : Visibility.Visible
                };
                if (h.Width > 0) col.Width = h.Width;
                GrdMasters.Columns.Add(col);
            }
            ColumnChooser.LoadColumns(GrdMasters);
        }

        /// <summary>
        /// The whole list (every master of its filters, in its order: getAllRowsForExport) in the shown columns, as a
        /// report grid whose exports write it.
        /// </summary>
        private ReportGridView exportView()
        {
            var cols = GrdMasters.Columns.OfType<DataGridTextColumn>().Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).ToList();
            var table = new DataTable();
            var infos = new List<ReportColumnInfo>();
            var props = new List<System.Reflection.PropertyInfo>();
            foreach (var c in cols)
            {
                string path = ((Binding)c.Binding).Path.Path;
                table.Columns.Add(path);
                infos.Add(new ReportColumnInfo(c.Header?.ToString(), path, typeof(string), (int)c.Width.DisplayValue, false));
                props.Add(typeof(FrmMastListingViewModel.MasterRowItem).GetProperty(path));
            }
            foreach (var r in vm.getAllRowsForExport())
                table.Rows.Add(props.Select(p => p?.GetValue(r) ?? "").ToArray());
            var gridVm = new ReportGridViewModel(table, infos, vm.TitleText, 0, null, null) { HideDateFilter = true, ReportHeaderLine1 = null };
            return new ReportGridView(gridVm);
        }

        public void ExportToExcel() => exportView().ExportToExcel();

        public void ExportToPdf() => exportView().ExportToPdf();

        public void ExportAndEmail() => exportView().ExportAndEmail();

        public void PrintReport() => exportView().PrintReport();
    }
}
