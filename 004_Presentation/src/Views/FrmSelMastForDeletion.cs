/*
 * Drives a staged selection for master deletion: a master type, a "deletion for" choice and a
 * group picked from a browse list. Each stage is a text box with its own popup list, and its text
 * is copied into the matching FrmSelMastForDeletionViewModel property. The code-behind listens to
 * the view model's PropertyChanged. A new master type rebuilds the group browse for that type, and
 * a change to either of the first two stages clears the chosen group. Popups open on focus and
 * close shortly after focus leaves, unless focus went into their own list.
 */
using System;
using System.Windows.Controls;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    /// <summary>
    /// Code-behind for FrmSelMastForDeletion. Thin layer — opens and closes the popups and
    /// forwards selection events to ViewModel.
    /// </summary>
    public partial class FrmSelMastForDeletion : Page
    {
        private FrmSelMastForDeletionViewModel vm;

        public FrmSelMastForDeletion()
        {
            InitializeComponent();
            vm = new FrmSelMastForDeletionViewModel();
            this.DataContext = vm;
            initializeControls();

            // Subscribed after initializeControls, so property changes raised during setup do not
            // trigger the reset handlers. Later text changes in the first two boxes reach these
            // handlers through the MyTextChanged handlers that set the view model.
            vm.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(FrmSelMastForDeletionViewModel.SelectedMasterType))
                    onMasterTypeChanged();
                else if (e.PropertyName == nameof(FrmSelMastForDeletionViewModel.SelectedDeletionFor))
                    onDeletionForChanged();
            };
        }

        private void initializeControls()
        {
            // Stage 1: Select Master Type
            LstSelectMasterType.Visibility = System.Windows.Visibility.Visible;
            LstSelectMasterType.Items.Clear();
            TxtSelectMasterType.BoxType = 4;
            TxtSelectMasterType.MaxChar = 50;
            TxtSelectMasterType.MaxElmt  = 5;
            LstSelectMasterType.ItemsSource = vm.MasterTypeList;
            TxtSelectMasterType.UpdateListBox(LstSelectMasterType);
            TxtSelectMasterType.ShowListAtStartup = true;
            TxtSelectMasterType.MyTextChanged += (s, e) =>
            {
                vm.SelectedMasterType = TxtSelectMasterType.Text;
            };

            // Stage 1.5: Deletion For
            LstDeletionFor.Visibility = System.Windows.Visibility.Visible;
            LstDeletionFor.Items.Clear();
            TxtDeletionFor.BoxType = 4;
            TxtDeletionFor.MaxChar = 50;
            TxtDeletionFor.MaxElmt  = 2;
            LstDeletionFor.ItemsSource = vm.DeletionForList;
            TxtDeletionFor.UpdateListBox(LstDeletionFor);
            TxtDeletionFor.ShowListAtStartup = true;
            TxtDeletionFor.MyTextChanged += (s, e) =>
            {
                vm.SelectedDeletionFor = TxtDeletionFor.Text;
            };

            // Stage 6: Group of Accounts
            initializeGroupOfAccountsDropdown();
        }

        /// <summary>
        /// Starts the group box in the same state that onMasterTypeChanged gives the "Account"
        /// type, so the browse works before any master type is chosen.
        /// </summary>
        private void initializeGroupOfAccountsDropdown()
        {
            LstGroupOfAccounts.Visibility = System.Windows.Visibility.Visible;
            TxtGroupOfAccounts.BoxType = 5;
            TxtGroupOfAccounts.MaxChar = 40;
            TxtGroupOfAccounts.MaxElmt = 100;
            TxtGroupOfAccounts.ShowListAtStartup = true;
            TxtGroupOfAccounts.RecType = 2;
            TxtGroupOfAccounts.MasterType = MasterConstants.AGRP_MAST;
            // Unlike onMasterTypeChanged, RecType is set in the initializer here, since the
            // startup state is fixed to accounts.
            var help = new CBrHelp1 { MaxElmt = 100, ShowAllMasters = false, RecType = 2 };
            TxtGroupOfAccounts.UpdateBrowse(help, false);
            TxtGroupOfAccounts.UpdateListBox(LstGroupOfAccounts);
            TxtGroupOfAccounts.MyTextChanged += (s, e) =>
            {
                vm.SelectedGroupOfAccounts = TxtGroupOfAccounts.Text;
            };
        }

        /// <summary>
        /// Picks the record type and master constant for the group browse by matching
        /// vm.SelectedMasterType, ignoring case, against five names. For example, "item" matches
        /// "Item" and gives RecType 4 with IGRP_MAST, while an empty or unknown value falls back to
        /// the account settings (RecType 2, AGRP_MAST). In every branch the box's RecType and the
        /// helper's RecType are set to the same value.
        /// </summary>
        private void onMasterTypeChanged()
        {
            LstGroupOfAccounts.Visibility = System.Windows.Visibility.Visible;
            TxtGroupOfAccounts.BoxType = 5;
            TxtGroupOfAccounts.MaxChar = 40;
            TxtGroupOfAccounts.MaxElmt = 100;
            TxtGroupOfAccounts.ShowListAtStartup = true;

            var help = new CBrHelp1 { MaxElmt = 100, ShowAllMasters = false };

            if (string.Equals(vm.SelectedMasterType, "Account", System.StringComparison.OrdinalIgnoreCase))
            { TxtGroupOfAccounts.RecType = 2;  TxtGroupOfAccounts.MasterType = MasterConstants.AGRP_MAST;  help.RecType = 2;  }
            else if (string.Equals(vm.SelectedMasterType, "Item", System.StringComparison.OrdinalIgnoreCase))
            { TxtGroupOfAccounts.RecType = 4;  TxtGroupOfAccounts.MasterType = MasterConstants.IGRP_MAST;  help.RecType = 4;  }
            else if (string.Equals(vm.SelectedMasterType, "Warehouse", System.StringComparison.OrdinalIgnoreCase))
            { TxtGroupOfAccounts.RecType = 10; TxtGroupOfAccounts.MasterType = MasterConstants.MC_MAST; help.RecType = 10; }
            else if (string.Equals(vm.SelectedMasterType, "Cost Centre", System.StringComparison.OrdinalIgnoreCase))
            { TxtGroupOfAccounts.RecType = 6;  TxtGroupOfAccounts.MasterType = MasterConstants.CCGRP_MAST;  help.RecType = 6;  }
            else if (string.Equals(vm.SelectedMasterType, "Contact", System.StringComparison.OrdinalIgnoreCase))
            { TxtGroupOfAccounts.RecType = 27; TxtGroupOfAccounts.MasterType = MasterConstants.CONT_GRP_MAST; help.RecType = 27; }
            else
            { TxtGroupOfAccounts.RecType = 2;  TxtGroupOfAccounts.MasterType = MasterConstants.AGRP_MAST;  help.RecType = 2;  }

            TxtGroupOfAccounts.UpdateBrowse(help, false);
            TxtGroupOfAccounts.UpdateListBox(LstGroupOfAccounts);
            // A group picked under the previous master type no longer fits the new browse, so both
            // the view model and the box are cleared.
            vm.SelectedGroupOfAccounts = "";
            TxtGroupOfAccounts.Text    = "";
        }

        /// <summary>
        /// Only clears the chosen group; the browse settings from the current master type stay as
        /// they are.
        /// </summary>
        private void onDeletionForChanged()
        {
            vm.SelectedGroupOfAccounts = "";
            TxtGroupOfAccounts.Text    = "";
        }

        private void TxtSelectMasterType_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PopSelectMasterType.IsOpen = true;
        }

        private void TxtSelectMasterType_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Closing is deferred to Background priority so it runs after focus has settled. If
            // the user has moved into the list, for example to click an item, the popup stays
            // open; otherwise it closes. The deletion-for and group boxes below use the same
            // pattern.
            Dispatcher.BeginInvoke(
                new Action(() => { if (!LstSelectMasterType.IsKeyboardFocusWithin) PopSelectMasterType.IsOpen = false; }),
                System.Windows.Threading.DispatcherPriority.Background);
        }


        private void TxtDeletionFor_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PopDeletionFor.IsOpen = true;
        }

        private void TxtDeletionFor_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(
                new Action(() => { if (!LstDeletionFor.IsKeyboardFocusWithin) PopDeletionFor.IsOpen = false; }),
                System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtGroupOfAccounts_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PopGroupOfAccounts.IsOpen = true;
        }

        private void TxtGroupOfAccounts_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(
                new Action(() => { if (!LstGroupOfAccounts.IsKeyboardFocusWithin) PopGroupOfAccounts.IsOpen = false; }),
                System.Windows.Threading.DispatcherPriority.Background);
        }
    }
}
