/*
 * Sets up five identical account pickers, each a text box tied to its own list box and popup.
 * Every box gets the ACC_MAST master, the same length and list settings and one shared browse
 * setup. A popup opens when its box gains focus and closes when an item is picked or focus moves
 * somewhere other than its list. The page itself only wires controls; its data context is
 * frmCashBankColsViewModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class frmCashBankCols : Page
    {
        private frmCashBankColsViewModel vm;

        public frmCashBankCols()
        {
            InitializeComponent();
            vm = new frmCashBankColsViewModel();
            DataContext = vm;
            initializeControls();
        }

        private void initializeControls()
        {
            // One browse setup is passed to all five boxes through UpdateBrowse.
            var brow = new CBrHelp1
            {
                MaxElmt = 10,
                ShowAllMasters = false,
                RecType = 107
            };

            // Account 1
            TxtAccount1.MasterType = MasterConstants.ACC_MAST;
            // The list stays visible because it is shown inside its popup, whose IsOpen controls
            // display.
            LstAccount1.Visibility = Visibility.Visible;
            TxtAccount1.BoxType = 5;
            TxtAccount1.MaxChar = 40;
            TxtAccount1.MaxElmt = 10;
            TxtAccount1.UpdateBrowse(brow);
            // Binds the box to the list it fills, so each box has its own list.
            TxtAccount1.UpdateListBox(LstAccount1);
            // Set after the list is attached, like the other four boxes.
            TxtAccount1.ShowListAtStartup = true;

            // Account 2
            TxtAccount2.MasterType = MasterConstants.ACC_MAST;
            LstAccount2.Visibility = Visibility.Visible;
            TxtAccount2.BoxType = 5;
            TxtAccount2.MaxChar = 40;
            TxtAccount2.MaxElmt = 10;
            TxtAccount2.UpdateBrowse(brow);
            TxtAccount2.UpdateListBox(LstAccount2);
            TxtAccount2.ShowListAtStartup = true;

            // Account 3
            TxtAccount3.MasterType = MasterConstants.ACC_MAST;
            LstAccount3.Visibility = Visibility.Visible;
            TxtAccount3.BoxType = 5;
            TxtAccount3.MaxChar = 40;
            TxtAccount3.MaxElmt = 10;
            TxtAccount3.UpdateBrowse(brow);
            TxtAccount3.UpdateListBox(LstAccount3);
            TxtAccount3.ShowListAtStartup = true;

            // Account 4
            TxtAccount4.MasterType = MasterConstants.ACC_MAST;
            LstAccount4.Visibility = Visibility.Visible;
            TxtAccount4.BoxType = 5;
            TxtAccount4.MaxChar = 40;
            TxtAccount4.MaxElmt = 10;
            TxtAccount4.UpdateBrowse(brow);
            TxtAccount4.UpdateListBox(LstAccount4);
            TxtAccount4.ShowListAtStartup = true;

            // Account 5
            TxtAccount5.MasterType = MasterConstants.ACC_MAST;
            LstAccount5.Visibility = Visibility.Visible;
            TxtAccount5.BoxType = 5;
            TxtAccount5.MaxChar = 40;
            TxtAccount5.MaxElmt = 10;
            TxtAccount5.UpdateBrowse(brow);
            TxtAccount5.UpdateListBox(LstAccount5);
            TxtAccount5.ShowListAtStartup = true;

            // Only clears the local variable.
            brow = null;
        }

        /// <summary>
        /// Focus opens the list popup right away.
        /// </summary>
        private void TxtAccount1_GotFocus(object sender, RoutedEventArgs e) { PopupAccount1.IsOpen = true; }
        private void TxtAccount1_LostFocus(object sender, RoutedEventArgs e)
        {
            // Background priority lets focus settle first, so when focus has moved into the list
            // the popup stays open for a pick.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (!LstAccount1.IsKeyboardFocusWithin) PopupAccount1.IsOpen = false;
            }), DispatcherPriority.Background);
        }
        private void LstAccount1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, as when the list is cleared, leaves the text and the popup alone.
            if (LstAccount1.SelectedItem != null)
            {
                // The item's ToString text becomes the box text.
                TxtAccount1.Text = LstAccount1.SelectedItem.ToString();
                PopupAccount1.IsOpen = false;
            }
        }

        /// <summary>
        /// Account 2 follows the same open, close-on-leave and pick rules as account 1.
        /// </summary>
        private void TxtAccount2_GotFocus(object sender, RoutedEventArgs e) { PopupAccount2.IsOpen = true; }
        private void TxtAccount2_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check as account 1, against LstAccount2.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (!LstAccount2.IsKeyboardFocusWithin) PopupAccount2.IsOpen = false;
            }), DispatcherPriority.Background);
        }
        private void LstAccount2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstAccount2.SelectedItem != null)
            {
                // The pick fills TxtAccount2 and closes its popup.
                TxtAccount2.Text = LstAccount2.SelectedItem.ToString();
                PopupAccount2.IsOpen = false;
            }
        }

        /// <summary>
        /// Account 3 follows the same rules, with its own popup and list.
        /// </summary>
        private void TxtAccount3_GotFocus(object sender, RoutedEventArgs e) { PopupAccount3.IsOpen = true; }
        private void TxtAccount3_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check, against LstAccount3.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (!LstAccount3.IsKeyboardFocusWithin) PopupAccount3.IsOpen = false;
            }), DispatcherPriority.Background);
        }
        private void LstAccount3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstAccount3.SelectedItem != null)
            {
                // The pick fills TxtAccount3 and closes its popup.
                TxtAccount3.Text = LstAccount3.SelectedItem.ToString();
                PopupAccount3.IsOpen = false;
            }
        }

        /// <summary>
        /// Account 4 follows the same rules, with its own popup and list.
        /// </summary>
        private void TxtAccount4_GotFocus(object sender, RoutedEventArgs e) { PopupAccount4.IsOpen = true; }
        private void TxtAccount4_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check, against LstAccount4.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (!LstAccount4.IsKeyboardFocusWithin) PopupAccount4.IsOpen = false;
            }), DispatcherPriority.Background);
        }
        private void LstAccount4_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstAccount4.SelectedItem != null)
            {
                // The pick fills TxtAccount4 and closes its popup.
                TxtAccount4.Text = LstAccount4.SelectedItem.ToString();
                PopupAccount4.IsOpen = false;
            }
        }

        /// <summary>
        /// Account 5 follows the same rules, with its own popup and list.
        /// </summary>
        private void TxtAccount5_GotFocus(object sender, RoutedEventArgs e) { PopupAccount5.IsOpen = true; }
        private void TxtAccount5_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check, against LstAccount5.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (!LstAccount5.IsKeyboardFocusWithin) PopupAccount5.IsOpen = false;
            }), DispatcherPriority.Background);
        }
        private void LstAccount5_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstAccount5.SelectedItem != null)
            {
                // The pick fills TxtAccount5 and closes its popup.
                TxtAccount5.Text = LstAccount5.SelectedItem.ToString();
                PopupAccount5.IsOpen = false;
            }
        }
    }
}
