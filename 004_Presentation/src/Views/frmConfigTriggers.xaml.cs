using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.Views {
    public partial class frmConfigTriggers : Page {

        //  Dropdown options for "Applied On" columns
        private static readonly string[] AppliedOnOptions =
            ["Item Generated", "Item Consumed"];

        //  Accessor helpers
        private frmConfigTriggersViewModel? vm => DataContext as frmConfigTriggersViewModel;
        public frmConfigTriggersViewModel? ViewModel => vm;

        //  Construction

        public frmConfigTriggers() : this(false) { }

        public frmConfigTriggers(bool asPopup) {
            InitializeComponent();
            ThemeManager.Attach(this);

            // This must come first: vm reads DataContext, so the hookup below and
            // initializeControls would both see null and do nothing until it is set.
            DataContext = new frmConfigTriggersViewModel();

            if (vm != null) {
                vm.IsPopupMode = asPopup;
                vm.CloseRequested += onCloseRequested;
            }

            if (asPopup) {
                // As a popup the page lets its host's background show through.
                Background = Brushes.Transparent;
            }

            // This runs after DataContext is set; otherwise the null check at its start skips all
            // wiring.
            initializeControls();
        }

        //  One-time initialisation: attach all QuaraNex controls to their respective ListBoxes

        private void initializeControls() {
            if (vm == null) return;

            //  Name / Condition type pickers
            setupListBox(TxtCond_M1, LstCond_M1, vm.ConditionOptions);
            setupListBox(TxtCond_S1, LstCond_S1, vm.ConditionOptions);
            setupListBox(TxtCond_M2, LstCond_M2, vm.ConditionOptions);
            setupListBox(TxtCond_S2, LstCond_S2, vm.ConditionOptions);

            //  Operator pickers – static shared array, never changes per row
            setupListBox(TxtOp_M1, LstOp_M1, frmConfigTriggersViewModel.Operators, 6);
            setupListBox(TxtOp_S1, LstOp_S1, frmConfigTriggersViewModel.Operators, 6);
            setupListBox(TxtOp_M2, LstOp_M2, frmConfigTriggersViewModel.Operators, 6);
            setupListBox(TxtOp_S2, LstOp_S2, frmConfigTriggersViewModel.Operators, 6);

            //  Value boxes – typed numeric, up to 18 chars
            foreach (var box in new[] { TxtVal_M1, TxtVal_S1, TxtVal_M2, TxtVal_S2 }) {
                box.BoxType = QuaraNex.BoxTypes.Num;
                box.MaxChar = 18;
            }

            //  Side boxes – Dr / Cr dropdown
            foreach (var box in new[] { TxtDrCr_M1, TxtDrCr_S1, TxtDrCr_M2, TxtDrCr_S2 }) {
                box.BoxType = (int)CConstants.quaraNexBoxType.BoxCreditDebit;
            }

            //  Having pickers
            setupListBox(TxtHav_M1, LstHav_M1, vm.Cond1Main.HavingOptions);
            setupListBox(TxtHav_S1, LstHav_S1, vm.Cond1Sub.HavingOptions);
            setupListBox(TxtHav_M2, LstHav_M2, vm.Cond2Main.HavingOptions);
            setupListBox(TxtHav_S2, LstHav_S2, vm.Cond2Sub.HavingOptions);

            //  Wire HavingOptionsChanged on each row so that the QuaraNex autocomplete
            //  cache is flushed when its options change.
            hookHavingRefresh(vm.Cond1Main, TxtHav_M1);
            hookHavingRefresh(vm.Cond1Sub, TxtHav_S1);
            hookHavingRefresh(vm.Cond2Main, TxtHav_M2);
            hookHavingRefresh(vm.Cond2Sub, TxtHav_S2);

            //  Applied On pickers – static options
            setupListBox(TxtApplied_1, LstApplied_1, AppliedOnOptions);
            setupListBox(TxtApplied_2, LstApplied_2, AppliedOnOptions);

            //  Master group picker
            setupListBox(TxtMasterGroup, LstMasterGroup, vm.MasterGroupOptions);
            // The master group list can change after setup, so the box's filter cache is cleared
            // on each change.
            vm.MasterGroupOptionsChanged += (s, e) => TxtMasterGroup.ResetFilterCache();
        }

        //  Helper: wire a QuaraNex control to its ListBox

        private static void setupListBox(QuaraNex box, ListBox list,
                                         IEnumerable items, int maxElmt = 5) {
            list.ItemsSource = items;
            box.BoxType = QuaraNex.BoxTypes.LISTBOX;
            box.MaxChar = 50;
            box.MaxElmt = maxElmt;
            box.UpdateListBox(list);
            box.ShowListAtStartup = true;
        }

        //  Helper: refresh the autocomplete cache whenever HavingOptions changes
        private static void hookHavingRefresh(SaConditionRowViewModel row, QuaraNex box) {
            row.HavingOptionsChanged += (s, e) => {
                box.ResetFilterCache();
            };
        }

        //  Close / quit
        private void onCloseRequested(object? sender, EventArgs e) {
            // In popup mode the host handles closing, so the page does not navigate back.
            if (vm?.IsPopupMode == true) return;
            Presentation.Services.NavigationService.Instance.GoBack();
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e) {
            // PreviewKeyDown tunnels, so F2 and Escape arrive here before the focused QuaraNex
            // sees them. Handled stops them going further, and a key whose command cannot execute
            // passes through untouched.
            if (e.Key == Key.F2 && (vm?.SaveCommand?.CanExecute(null) ?? false)) {
                vm.SaveCommand.Execute(null);
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Escape && (vm?.QuitCommand?.CanExecute(null) ?? false)) {
                vm.QuitCommand.Execute(null);
                e.Handled = true;
            }
        }
    }
}
