/*
 * Hosts an account-selection page. The constructor builds a SelectMastViewModel from the ledger
 * type and options, makes it the DataContext, sets up the browse boxes for whichever panels the
 * view model makes visible, and wires view-model events to grid reloads and focus changes queued
 * on the UI dispatcher. When the page loads, it either reloads the account list or only focuses
 * the search box. Callers read the selection state through ViewModel.
 */
using Presentation.Controls;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class SelectMast : Page
    {
        // Store the ViewModel to pass back to parent
        private SelectMastViewModel _vm;
        /// <summary>
        /// Read-only; the instance is created once in the constructor and never replaced, so it is
        /// the same object bound as DataContext.
        /// </summary>
        public SelectMastViewModel ViewModel => _vm;

        /// <summary>
        /// Parameterless path with ledger type 0, no pre-selected codes, accType and naType 0, and
        /// view mode off.
        /// </summary>
        public SelectMast() : this(0, null, 0, 0) { }
        public SelectMast(int ledgerType, List<long> preSelectedCodes = null, int accType = 0, int naType = 0, bool viewModeOnly = false, string viewModeMsg = "")
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            Presentation.Services.ThemeManager.Attach(this.PopupGroupNameCard);
            Presentation.Services.ThemeManager.Attach(this.PopupSelectAccountsCard);

            // Create ViewModel
            _vm = new SelectMastViewModel(ledgerType, preSelectedCodes, accType, naType, viewModeOnly, viewModeMsg);
            DataContext = _vm;

            // Must run after the view model exists, because it branches on the view model's
            // visibility properties.
            initializeControls();

            // Subscribe to ViewModel events
            _vm.DataGridRefreshRequested += (s, args) =>
            {
                // Queued at Loaded priority so the rebind runs on the UI thread after pending
                // layout. Setting ItemsSource to null first makes the grid rebuild its rows even
                // when listOfAccountsData is the same collection instance.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // 🔥 UI NOTIFICATION: Reset and reload DataGrid
                    DgListOfAccounts.ItemsSource = null;
                    DgListOfAccounts.ItemsSource = _vm.listOfAccountsData;
                }), System.Windows.Threading.DispatcherPriority.Loaded);
            };
            _vm.RequestGroupNameFocus += (s, args) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // 🔥 UI NOTIFICATION: Focus on GroupName textbox
                    this.TxtGroupName.Focus();
                }), System.Windows.Threading.DispatcherPriority.Background);
            };
            DgListOfAccounts.PreviewKeyDown += (s, ev) =>
            {
                if (ev.Key == System.Windows.Input.Key.Space)
                {
                    // Space toggles the current row only when it is an AccountListItem. Marking
                    // the event handled stops the grid from processing that key any further; other
                    // keys and other rows pass through unchanged.
                    if (DgListOfAccounts.CurrentItem is AccountListItem row)
                    {
                        row.isSelected = !row.isSelected;
                        ev.Handled = true;
                    }
                }
            };

            // Wait for page to load
            this.Loaded += (s, ev) =>
            {
                // The captured constructor arguments decide the branch. A PL ledger with hidden
                // radio buttons reloads, and so does any ledger given, say, two pre-selected
                // codes. A PL ledger with visible radio buttons and no codes only moves focus.
                if ((ledgerType == (int)LedgerTypes.PL &&
                    (ViewModel.RadioButtonsVisibility != System.Windows.Visibility.Visible)) ||
                     (preSelectedCodes != null && preSelectedCodes.Count > 0))
                {
                    // 🔥 Force reload for PL or when pre-selected codes are provided
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _vm.LoadList();
                        DgListOfAccounts.ItemsSource = null;
                        DgListOfAccounts.ItemsSource = _vm.listOfAccountsData;
                        // Focus on TxtSearch
                        this.TxtSearch.Focus();
                    }), System.Windows.Threading.DispatcherPriority.Loaded);
                }
                else
                {
                    // Focus on TxtSearch
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Input priority defers focus until the page has finished loading and can
                        // accept keyboard input.
                        this.TxtSearch.Focus();
                    }), System.Windows.Threading.DispatcherPriority.Input);
                }
            };
        }

        private void initializeControls()
        {
            // Select accounts list box
            if (ViewModel.SelectAccountsVisibility == System.Windows.Visibility.Visible)
            {
                // The account list box is cleared before UpdateListBox links it, and the list
                // shows at startup with room for up to 6 entries.
                this.TxtSelectAccounts.BoxType = BoxTypes.BrowseBox;
                this.LstSelectAccounts.Items.Clear();
                this.TxtSelectAccounts.UpdateListBox(this.LstSelectAccounts);
                this.TxtSelectAccounts.AutoResizeList = true;
                this.TxtSelectAccounts.MaxElmt = 6;
                this.TxtSelectAccounts.ShowListAtStartup = true;
            }

            // Group browse
            if (ViewModel.RadioButtonsVisibility == System.Windows.Visibility.Visible)
            {
                // The group browse box is configured only when the radio buttons are shown.
                initializeGroupBrowse();
            }
        }

        private void initializeGroupBrowse()
        {
            this.TxtGroupName.BoxType = BoxTypes.Browse;
            this.TxtGroupName.MaxChar = 40;
            this.TxtGroupName.ShowListAtStartup = true;
            CBrHelp1 Browse1 = new CBrHelp1();
            Browse1.MaxElmt = 6;

            // Each ledger type maps to a group browse type and a master type. A ledger type that
            // matches no branch leaves RecType at CBrHelp1's default and MasterType unchanged.
            int ledgerType = _vm.GetLedgerType();
            if (ledgerType == (int)LedgerTypes.PL || ledgerType == (int)LedgerTypes.DL)
            {
                Browse1.RecType = ((int)BrowseTypes.PartyGroup);
                TxtGroupName.MasterType = (int)MastTypes.Party;
            }
            else if (ledgerType == (int)LedgerTypes.CS || ledgerType == (int)LedgerTypes.BK)
            {
                Browse1.RecType = ((int)BrowseTypes.CashBankGroup);
                TxtGroupName.MasterType = (int)MastTypes.CashBank;
            }
            else if (ledgerType == (int)LedgerTypes.FAK)
            {
                Browse1.RecType = ((int)BrowseTypes.FixedAssetsGroup);
                TxtGroupName.MasterType = (int)MastTypes.FixedAssets;
            }
            else if (ledgerType == (int)LedgerTypes.LQ)
            {
                Browse1.RecType = ((int)BrowseTypes.LiquidGroup);
                TxtGroupName.MasterType = (int)MastTypes.Liquid;
            }
            else if (ledgerType == (int)LedgerTypes.IV)
            {
                Browse1.RecType = ((int)BrowseTypes.InvestmentGroup);
                TxtGroupName.MasterType = (int)MastTypes.Investment;
            }
            else if (ledgerType == (int)LedgerTypes.ST || ledgerType == (int)LedgerTypes.LD)
            {
                Browse1.RecType = ((int)BrowseTypes.LoanGroup);
                TxtGroupName.MasterType = (int)MastTypes.Loan;
            }

            // Loads the browse settings into the box first, then attaches LstGroupName as the list
            // it fills.
            TxtGroupName.UpdateBrowse(Browse1, false);
            TxtGroupName.UpdateListBox(LstGroupName);
        }
    }
}
