// The first commit has no view for this screen: its plainest working form. It hosts FrmMastListingViewModel
// for one master type: the grid's columns come from the listing's configuration (ColumnHeaders: caption,
// binding path, width), a double-click or Enter opens the master in its modify form and Create opens the
// add form (MasterFormHelper), and the list loads when the page opens.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmMastListing : Page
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
                    CanUserSort = h.CanUserSort
                };
                if (h.Width > 0) col.Width = h.Width;
                GrdMasters.Columns.Add(col);
            }
        }
    }
}
