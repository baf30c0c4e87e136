// Code-behind for FrmExportMastData.xaml. Wires the scope pickers and the
// group pickers (account, item, warehouse) to their popup ListBoxes and
// CBrHelp1 browse helpers, and handles F2 (export) and Esc (go back).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class FrmExportMastData : Page
    {
        /// <summary>
        /// Created in the constructor and shared by the key handler, the picker setup and the
        /// CloseRequested handler for the page's lifetime.
        /// </summary>
        private FrmExportMastDataViewModel vm;

        /// <summary>
        /// InitializeComponent must run before any named control is touched, and vm must exist
        /// before initializePickers, which reads its scope and type lists.
        /// </summary>
        public FrmExportMastData()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            vm = new FrmExportMastDataViewModel();
            this.DataContext = vm;

            // The view model raises CloseRequested when the page should
            // close; the view navigates back.
            vm.CloseRequested += (s, e) => quitRec();

            // Picker setup depends on vm's collections, so it must come after the view model is
            // created.
            initializePickers();

            // PreviewKeyDown tunnels from the page down, so F2 and Esc reach this handler before
            // the focused picker can consume them.
            this.PreviewKeyDown += FrmExportMastData_PreviewKeyDown;
            this.Loaded += FrmExportMastData_Loaded;
        }

        /// <summary>
        /// While vm.IsProcessing is true, neither key is marked handled, so it passes on to the
        /// focused control unchanged.
        /// </summary>
        private void FrmExportMastData_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (vm == null) return;

            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // If the export cannot run, e.Handled stays false; the return still skips the Esc
                // check, which could not match an F2 key anyway.
                if (!vm.IsProcessing && vm.ExportCommand.CanExecute(null))
                {
                    vm.ExportCommand.Execute(null);
                    e.Handled = true;
                }
                return;
            }

            if (e.Key == Key.Escape)
            {
                if (!vm.IsProcessing)
                {
                    quitRec();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Shared by Esc and the view model's CloseRequested; with no back history it does nothing
        /// and the page stays open.
        /// </summary>
        private void quitRec()
        {
            if (Services.NavigationService.Instance.CanGoBack)
                Services.NavigationService.Instance.GoBack();
        }

        // ----- Picker wiring -----

        private void initializePickers()
        {
            // Account scope display list.
            LstAccountScope.Visibility = Visibility.Visible;
            LstAccountScope.ItemsSource = vm.AccountScopeList;
            // Scope pickers are ComboBox-type boxes whose popup list shows a view-model
            // collection; the account, item and warehouse scopes fix MaxElmt at 2.
            TxtAccountScope.BoxType = CustomTextBoxType.ComboBox;
            TxtAccountScope.MaxElmt = 2;
            TxtAccountScope.UpdateListBox(LstAccountScope);
            TxtAccountScope.ShowListAtStartup = true;

            // Account group CBrHelp1.
            CBrHelp1 accountGroupHelp = new CBrHelp1();
            // Each group picker gets its own CBrHelp1 with MaxElmt 10; RecType differs per picker
            // (2 here, 4 for item, 14 for warehouse) alongside the matching MasterType constant.
            accountGroupHelp.MaxElmt = 10;
            accountGroupHelp.RecType = 2;

            // Group lists are filled through Items rather than ItemsSource; clearing them first
            // means each box is linked to an empty list.
            LstAccountGroup.Items.Clear();
            TxtAccountGroup.BoxType = CustomTextBoxType.Master;
            TxtAccountGroup.MasterType = MasterConstants.AGRP_MAST;
            TxtAccountGroup.UpdateBrowse(accountGroupHelp, false);
            TxtAccountGroup.UpdateListBox(LstAccountGroup);

            // The popup cards and their lists are attached to the theme one by one, in addition to
            // the page attached in the constructor.
            Services.ThemeManager.Attach(PopupAccountScopeCard);
            Services.ThemeManager.Attach(LstAccountScope);
            Services.ThemeManager.Attach(PopupAccountGroupCard);
            Services.ThemeManager.Attach(LstAccountGroup);

            // Item scope display list — same shape as account scope.
            LstItemScope.Visibility = Visibility.Visible;
            LstItemScope.ItemsSource = vm.ItemScopeList;
            TxtItemScope.BoxType = CustomTextBoxType.ComboBox;
            TxtItemScope.MaxElmt = 2;
            TxtItemScope.UpdateListBox(LstItemScope);
            TxtItemScope.ShowListAtStartup = true;

            CBrHelp1 itemGroupHelp = new CBrHelp1();
            itemGroupHelp.MaxElmt = 10;
            itemGroupHelp.RecType = 4;

            LstItemGroup.Items.Clear();
            TxtItemGroup.BoxType = CustomTextBoxType.Master;
            TxtItemGroup.MasterType = MasterConstants.IGRP_MAST;
            TxtItemGroup.UpdateBrowse(itemGroupHelp, false);
            TxtItemGroup.UpdateListBox(LstItemGroup);

            Services.ThemeManager.Attach(PopupItemScopeCard);
            Services.ThemeManager.Attach(LstItemScope);
            Services.ThemeManager.Attach(PopupItemGroupCard);
            Services.ThemeManager.Attach(LstItemGroup);

            // Warehouse scope display list — same pattern as account and
            // item scope.
            LstWarehouseScope.Visibility = Visibility.Visible;
            LstWarehouseScope.ItemsSource = vm.WarehouseScopeList;
            TxtWarehouseScope.BoxType = CustomTextBoxType.ComboBox;
            TxtWarehouseScope.MaxElmt = 2;
            TxtWarehouseScope.UpdateListBox(LstWarehouseScope);
            TxtWarehouseScope.ShowListAtStartup = true;

            CBrHelp1 warehouseGroupHelp = new CBrHelp1();
            warehouseGroupHelp.MaxElmt = 10;
            warehouseGroupHelp.RecType = 14;

            LstWarehouseGroup.Items.Clear();
            TxtWarehouseGroup.BoxType = CustomTextBoxType.Master;
            TxtWarehouseGroup.MasterType = MasterConstants.MCGRP_MAST;
            TxtWarehouseGroup.UpdateBrowse(warehouseGroupHelp, false);
            TxtWarehouseGroup.UpdateListBox(LstWarehouseGroup);

            Services.ThemeManager.Attach(PopupWarehouseScopeCard);
            Services.ThemeManager.Attach(LstWarehouseScope);
            Services.ThemeManager.Attach(PopupWarehouseGroupCard);
            Services.ThemeManager.Attach(LstWarehouseGroup);

            // Master scope display list.
            LstMasterScope.Visibility = Visibility.Visible;
            LstMasterScope.ItemsSource = vm.MasterScopeList;
            TxtMasterScope.BoxType = CustomTextBoxType.ComboBox;
            // MaxElmt is read from Count only once, here; items added to MasterScopeList later do
            // not raise it.
            TxtMasterScope.MaxElmt = vm.MasterScopeList.Count;
            TxtMasterScope.UpdateListBox(LstMasterScope);
            TxtMasterScope.ShowListAtStartup = true;

            Services.ThemeManager.Attach(PopupMasterScopeCard);
            Services.ThemeManager.Attach(LstMasterScope);

            // Balance type display list.
            LstBalanceType.Visibility = Visibility.Visible;
            LstBalanceType.ItemsSource = vm.BalanceTypeList;
            TxtBalanceType.BoxType = CustomTextBoxType.ComboBox;
            // Same as the master scope: the limit follows BalanceTypeList's size at setup time.
            TxtBalanceType.MaxElmt = vm.BalanceTypeList.Count;
            TxtBalanceType.UpdateListBox(LstBalanceType);
            TxtBalanceType.ShowListAtStartup = true;

            Services.ThemeManager.Attach(PopupBalanceTypeCard);
            Services.ThemeManager.Attach(LstBalanceType);
        }

        /// <summary>
        /// Focus is set on Loaded rather than in the constructor because controls cannot take
        /// keyboard focus before the page is loaded.
        /// </summary>
        private void FrmExportMastData_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus lands on the account scope picker.
            TxtAccountScope.Focus();
        }
    }
}
