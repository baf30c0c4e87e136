/*
 * Sets up a page for filtering pending references. A view model built from three integer arguments
 * becomes the data context. The warehouse, account and item type boxes get fixed lists, and three
 * name boxes get browse lists. For the account and item browses, a type of "Group" in any letter
 * case selects group record and master types, and any other value selects individual ones. When
 * SelectedAccount or SelectedItem changes, the matching browse is rebuilt and its name cleared.
 * Each box opens its popup on focus and closes it after focus leaves, unless its list holds
 * keyboard focus.
 */
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class PendingRef : Page
    {
        /// <summary>
        /// Assigned once in the constructor. The property-change handler and the name-browse
        /// methods all read it, so it must exist before any of them run.
        /// </summary>
        private readonly PendingRefViewModel _vm;

        public PendingRef(int vchtype = 0, int rectype = 0, int trantype = 0)
        {
            InitializeComponent();

            // All three arguments default to 0. The view model must exist before the name-browse
            // set-up below, which reads SelectedAccount and SelectedItem.
            _vm = new PendingRefViewModel(vchtype, rectype, trantype);
            DataContext = _vm;

            // Configure SELECTION-type QuaraNex controls
            LstWarehouse.Visibility = Visibility.Visible;
            LstWarehouse.Items.Clear();
            TxtWarehouse.BoxType = 4;
            TxtWarehouse.MaxChar = 40;
            TxtWarehouse.MaxElmt = 2;
            TxtWarehouse.UpdateListBox(LstWarehouse);
            TxtWarehouse.ShowListAtStartup = true;

            LstAccount.Visibility = Visibility.Visible;
            LstAccount.Items.Clear();
            TxtAccount.BoxType = 4;
            TxtAccount.MaxChar = 40;
            TxtAccount.MaxElmt = 3;
            TxtAccount.UpdateListBox(LstAccount);
            TxtAccount.ShowListAtStartup = true;

            LstItem.Visibility = Visibility.Visible;
            LstItem.Items.Clear();
            TxtItem.BoxType = 4;
            TxtItem.MaxChar = 40;
            TxtItem.MaxElmt = 3;
            TxtItem.UpdateListBox(LstItem);
            TxtItem.ShowListAtStartup = true;

            // React to Account / Item doc-type changes to rebuild name-browse
            _vm.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(PendingRefViewModel.SelectedAccount))
                    OnAccountChanged();
                else if (e.PropertyName == nameof(PendingRefViewModel.SelectedItem))
                    OnItemChanged();
            };

            // Wire name-browse controls once
            InitializeWarehouseNameDropdown();
            InitializeAccountNameDropdown();
            InitializeItemNameDropdown();
        }

        // Warehouse name: recType 10 / masterType 11
        private void InitializeWarehouseNameDropdown()
        {
            LstWarehouseName.Visibility = Visibility.Visible;
            TxtWarehouseName.BoxType    = 5;
            TxtWarehouseName.MaxChar    = 40;
            TxtWarehouseName.MaxElmt    = 100;
            TxtWarehouseName.ShowListAtStartup = true;
            TxtWarehouseName.RecType    = 10;
            TxtWarehouseName.MasterType = MasterConstants.MC_MAST;

            // lfTag.RecType carries the same value as TxtWarehouseName.RecType, so the two must be
            // changed together.
            var lfTag = new CBrHelp1 { MaxElmt = 100, ShowAllMasters = false, RecType = 10 };
            TxtWarehouseName.UpdateBrowse(lfTag, false);
            TxtWarehouseName.UpdateListBox(LstWarehouseName);
        }

        // Account name.
        // Group path: recType=2, masterType=1
        private void InitializeAccountNameDropdown()
        {
            LstAccountName.Visibility = Visibility.Visible;
            TxtAccountName.BoxType    = 5;
            TxtAccountName.MaxChar    = 40;
            TxtAccountName.MaxElmt    = 100;
            TxtAccountName.ShowListAtStartup = true;

            // RecType is left unset here and filled in below, so the browse tag and the text box
            // get the same value from one branch.
            var lfTag = new CBrHelp1 { MaxElmt = 100, ShowAllMasters = false };

            // string.Equals returns false for a null SelectedAccount, so null falls to the
            // individual-account branch. For example, "GROUP" gives RecType 2, while "Ledger"
            // gives RecType 1 with ACC_MAST.
            if (string.Equals(_vm.SelectedAccount, "Group",
                    StringComparison.OrdinalIgnoreCase))
            {
                TxtAccountName.RecType    = 2;
                TxtAccountName.MasterType = MasterConstants.AGRP_MAST;
                lfTag.RecType = 2;
            }
            else
            {
                TxtAccountName.RecType    = 1;
                TxtAccountName.MasterType = MasterConstants.ACC_MAST;
                lfTag.RecType = 1;
            }

            TxtAccountName.UpdateBrowse(lfTag, false);
            TxtAccountName.UpdateListBox(LstAccountName);
        }

        // Item name.
        // Group path: recType=4, masterType=5
        private void InitializeItemNameDropdown()
        {
            LstItemName.Visibility = Visibility.Visible;
            TxtItemName.BoxType    = 5;
            TxtItemName.MaxChar    = 40;
            TxtItemName.MaxElmt    = 100;
            TxtItemName.ShowListAtStartup = true;

            var lfTag = new CBrHelp1 { MaxElmt = 100, ShowAllMasters = false };

            // A null value, or any value other than "Group", takes the else branch. For example,
            // "group" gives RecType 4 with IGRP_MAST, and "Item" gives RecType 3 with ITEM_MAST.
            if (string.Equals(_vm.SelectedItem, "Group",
                    StringComparison.OrdinalIgnoreCase))
            {
                TxtItemName.RecType    = 4;
                TxtItemName.MasterType = MasterConstants.IGRP_MAST;
                lfTag.RecType = 4;
            }
            else
            {
                TxtItemName.RecType    = 3;
                TxtItemName.MasterType = MasterConstants.ITEM_MAST;
                lfTag.RecType = 3;
            }

            TxtItemName.UpdateBrowse(lfTag, false);
            TxtItemName.UpdateListBox(LstItemName);
        }

        /// <summary>
        /// The browse is rebuilt for the new type first. Then both the view-model name and the box
        /// text are emptied, so a name picked under the old type cannot remain.
        /// </summary>
        private void OnAccountChanged()
        {
            InitializeAccountNameDropdown();
            _vm.SelectedAccountName = "";
            TxtAccountName.Text = "";
        }

        private void OnItemChanged()
        {
            InitializeItemNameDropdown();
            _vm.SelectedItemName = "";
            TxtItemName.Text = "";
        }

        /// <summary>
        /// Each type and name box opens its own popup as soon as it gains focus.
        /// </summary>
        private void TxtWarehouse_GotFocus(object sender, RoutedEventArgs e)
            => PopupWarehouse.IsOpen = true;

        private void TxtWarehouse_LostFocus(object sender, RoutedEventArgs e)
        {
            // Queued at Background priority so the check runs after focus has settled. If focus
            // moved into the list, for instance by a click on an entry, the popup stays open;
            // otherwise it closes.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstWarehouse.IsKeyboardFocusWithin)
                    PopupWarehouse.IsOpen = false;
            }), DispatcherPriority.Background);
        }

        private void TxtWarehouseName_GotFocus(object sender, RoutedEventArgs e)
            => PopupWarehouseName.IsOpen = true;

        private void TxtWarehouseName_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstWarehouseName.IsKeyboardFocusWithin)
                    PopupWarehouseName.IsOpen = false;
            }), DispatcherPriority.Background);
        }

        private void TxtAccount_GotFocus(object sender, RoutedEventArgs e)
            => PopupAccount.IsOpen = true;

        private void TxtAccount_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstAccount.IsKeyboardFocusWithin)
                    PopupAccount.IsOpen = false;
            }), DispatcherPriority.Background);
        }

        private void TxtAccountName_GotFocus(object sender, RoutedEventArgs e)
            => PopupAccountName.IsOpen = true;

        private void TxtAccountName_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstAccountName.IsKeyboardFocusWithin)
                    PopupAccountName.IsOpen = false;
            }), DispatcherPriority.Background);
        }

        private void TxtItem_GotFocus(object sender, RoutedEventArgs e)
            => PopupItem.IsOpen = true;

        private void TxtItem_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstItem.IsKeyboardFocusWithin)
                    PopupItem.IsOpen = false;
            }), DispatcherPriority.Background);
        }

        private void TxtItemName_GotFocus(object sender, RoutedEventArgs e)
            => PopupItemName.IsOpen = true;

        private void TxtItemName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check as for the other boxes, made against LstItemName.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstItemName.IsKeyboardFocusWithin)
                    PopupItemName.IsOpen = false;
            }), DispatcherPriority.Background);
        }
    }
}
