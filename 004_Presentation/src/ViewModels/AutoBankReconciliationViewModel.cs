/*
 * Backs an auto bank reconciliation screen. It holds the account, date range and ledger balance
 * that the view binds to, plus three grid collections and the commands. The constructor seeds the
 * fields, then builds the collections (each prefilled with ten blank rows), the commands and the
 * top bar. Each add command appends one blank row to its grid, and Save only shows a confirmation.
 * Cancel and the top-bar back button share one routine that either navigates back or closes the
 * hosting window, depending on the element passed as the command parameter.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Helpers;
using Presentation.Views;
using Domain.DTOs;
using Controller.Printing.Services;

namespace Presentation.ViewModels
{
    public class AutoBankReconciliationViewModel : INotifyPropertyChanged
    {
        private string _selectedAccount;
        private DateTime _fromDate;
        private DateTime _toDate;
        private decimal _bankBalanceAsPerLedger;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The compiler fills in the caller's member name, so each setter can call this with no
        /// argument and still notify the right property.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        // Observable Collection Property
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Data Properties
        public string SelectedAccount
        {
            get { return _selectedAccount; }
            // Every assignment raises PropertyChanged, even when the new value equals the old one.
            set { _selectedAccount = value; onPropertyChanged(); }
        }

        public DateTime FromDate
        {
            get { return _fromDate; }
            set { _fromDate = value; onPropertyChanged(); }
        }

        public DateTime ToDate
        {
            get { return _toDate; }
            set { _toDate = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Starts at 0.00m, and nothing in this class recalculates it, so it changes only when
        /// something assigns it.
        /// </summary>
        public decimal BankBalanceAsPerLedger
        {
            get { return _bankBalanceAsPerLedger; }
            set { _bankBalanceAsPerLedger = value; onPropertyChanged(); }
        }

        // Collections for Bank Entries
        public ObservableCollection<BankEntryItem> MatchedBankEntries { get; set; }
        /// <summary>
        /// This class creates the grid collections once in initializeCollections. Their
        /// auto-property setters raise no change notification, so assigning a new collection from
        /// outside would not refresh bound grids.
        /// </summary>
        public ObservableCollection<BankEntryItem> UnmatchedBankEntries { get; set; }
        public ObservableCollection<ExcelEntryItem> ExcelEntries { get; set; }

        // Commands
        public ICommand SaveCommand { get; private set; }
        /// <summary>
        /// All command properties are assigned once by initializeCommands during construction, and
        /// the private setters keep outside code from replacing them.
        /// </summary>
        public ICommand CancelCommand { get; private set; }
        public ICommand AddMatchedEntryCommand { get; private set; }
        public ICommand AddUnmatchedEntryCommand { get; private set; }
        public ICommand AddExcelEntryCommand { get; private set; }

        // Constructor
        public AutoBankReconciliationViewModel()
        {
            // The fields are set directly instead of through the properties, so no PropertyChanged
            // fires; nothing can be subscribed yet while the constructor runs.
            _selectedAccount = string.Empty;
            // The default range runs from one month ago to now, with the time of day included.
            // AddMonths clamps the day, so on 31 March the From date becomes 28 or 29 February.
            _fromDate = DateTime.Now.AddMonths(-1);
            _toDate = DateTime.Now;
            _bankBalanceAsPerLedger = 0.00m;
            
            // The three initializers each touch only their own members, so their order here does
            // not matter.
            initializeCollections();
            initializeCommands();
            initializeTopMenu();
        }

        private void initializeCollections()
        {
            MatchedBankEntries = new ObservableCollection<BankEntryItem>();
            UnmatchedBankEntries = new ObservableCollection<BankEntryItem>();
            ExcelEntries = new ObservableCollection<ExcelEntryItem>();

            // Add empty rows matching the grid rows
            for (int i = 0; i < 10; i++)
            {
                // Each pass adds one row to all three grids, so the grids always start at the same
                // length: ten rows each.
                MatchedBankEntries.Add(new BankEntryItem());
                UnmatchedBankEntries.Add(new BankEntryItem());
                ExcelEntries.Add(new ExcelEntryItem());
            }
        }

        /// <summary>
        /// Each command wraps one private handler below. Every handler takes the command parameter
        /// as object, but only the Cancel and back path inspects it.
        /// </summary>
        private void initializeCommands()
        {
            SaveCommand = new RelayCommand(executeSave);
            CancelCommand = new RelayCommand(executeCancel);
            AddMatchedEntryCommand = new RelayCommand(executeAddMatchedEntry);
            AddUnmatchedEntryCommand = new RelayCommand(executeAddUnmatchedEntry);
            AddExcelEntryCommand = new RelayCommand(executeAddExcelEntry);
        }

        private void initializeTopMenu()
        {
            // There is a single top-bar entry, and its back button uses backCmdExectute, the same
            // routine that Cancel reaches.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Auto Bank Reconciliation",

                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExectute)
                }
            };
        }

        /// <summary>
        /// Shows a success message box only; the account, dates, balance and grid rows are left as
        /// they are.
        /// </summary>
        private void executeSave(object obj)
        {
            MessageBox.Show("Bank Reconciliation saved successfully.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void executeCancel(object obj)
        {
            // Cancel passes its parameter straight through, so the view must bind the command
            // parameter to an element inside the page or window for Cancel to do anything.
            backCmdExectute(obj);
        }

        /// <summary>
        /// Appending to the ObservableCollection makes the bound grid show one more empty row at
        /// once; Unmatched and Excel work the same way.
        /// </summary>
        private void executeAddMatchedEntry(object obj)
        {
            MatchedBankEntries.Add(new BankEntryItem());
        }

        private void executeAddUnmatchedEntry(object obj)
        {
            UnmatchedBankEntries.Add(new BankEntryItem());
        }

        private void executeAddExcelEntry(object obj)
        {
            ExcelEntries.Add(new ExcelEntryItem());
        }

        /// <summary>
        /// Needs a DependencyObject from the visual tree. Any other parameter, including null,
        /// makes the call do nothing.
        /// </summary>
        private void backCmdExectute(object obj)
        {
            if (obj is DependencyObject depObj)
            {
                var navService = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);
                // Going back is preferred when the element sits in a navigation host with history.
                // Otherwise the window containing the element is closed, and if there is no such
                // window nothing happens.
                if (navService != null && navService.CanGoBack)
                {
                    navService.GoBack();
                }
                else
                {
                    Window parentWindow = Window.GetWindow(depObj);
                    parentWindow?.Close();
                }
            }
        }
    }

    // Helper class for the grids
    public class BankEntryItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Both dates are nullable so that a new blank row has no date. The amounts are plain
        /// decimals and start at zero.
        /// </summary>
        private DateTime? _date;
        private string _vchType;
        private string _vchNo;
        private string _account;
        private decimal _deposits;
        private decimal _withdrawal;
        private DateTime? _clearingDate;
        private string _shortNarration;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Same pattern as the view model: the compiler passes the calling property's name.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public DateTime? Date
        {
            get { return _date; }
            set { _date = value; onPropertyChanged(); }
        }

        public string VchType
        {
            get { return _vchType; }
            set { _vchType = value; onPropertyChanged(); }
        }

        public string VchNo
        {
            get { return _vchNo; }
            set { _vchNo = value; onPropertyChanged(); }
        }

        public string Account
        {
            get { return _account; }
            set { _account = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Deposits and Withdrawal are separate fields, and nothing in this class stops both being
        /// non-zero on the same row.
        /// </summary>
        public decimal Deposits
        {
            get { return _deposits; }
            set { _deposits = value; onPropertyChanged(); }
        }

        public decimal Withdrawal
        {
            get { return _withdrawal; }
            set { _withdrawal = value; onPropertyChanged(); }
        }

        public DateTime? ClearingDate
        {
            get { return _clearingDate; }
            set { _clearingDate = value; onPropertyChanged(); }
        }

        public string ShortNarration
        {
            get { return _shortNarration; }
            set { _shortNarration = value; onPropertyChanged(); }
        }
    }
}
