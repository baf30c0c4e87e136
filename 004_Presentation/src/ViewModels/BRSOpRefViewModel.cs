/*
 * Exchanges a list of OpDetailDTO rows with a grid through two callbacks and validates them before
 * reporting them back to the caller. SetData stores rows and pushes them into the grid. On OK, the
 * rows are pulled back from the grid and checked, each of which must resolve to an account code,
 * carry a nonzero amount and differ from MasterName1. The outcome is raised as either
 * ShowMessageRequested or SaveRequested. Changing ChequesType rewrites both PageTitle and the
 * first top-menu title. The public Validate methods check single values, and nothing in this class
 * calls them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class BRSOpRefViewModel : INotifyPropertyChanged
    {
        private string _totalAmount;
        private int _chequesType;
        private string _masterName1;
        /// <summary>
        /// Mirrored into TopMenu[0].TitleText only when updateTitleText runs, not when PageTitle is
        /// set directly.
        /// </summary>
        private string _pageTitle;
        
        // Data passed back from grid
        private List<OpDetailDTO> _brsData;
        
        // Callbacks to populate grid
        public Action<List<OpDetailDTO>> PopulateGridCallback { get; set; }

        // Callbacks to collect grid data
        public Func<List<OpDetailDTO>> CollectGridDataCallback { get; set; }

        // Events
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised only after every row passes validateBrsRows; the list argument is never null, an
        /// empty list is sent instead.
        /// </summary>
        public event EventHandler<List<OpDetailDTO>> SaveRequested;
        public event EventHandler CloseRequested;
        public event EventHandler<string> ShowMessageRequested;

        // Top bar
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string TotalAmount
        {
            get => _totalAmount;
            set
            {
                if (_totalAmount != value)
                {
                    _totalAmount = value;
                    onPropertyChanged(nameof(TotalAmount));
                }
            }
        }

        /// <summary>
        /// The backing field starts at 0, so assigning 0 changes nothing and the title stays as
        /// initializeDefaults left it.
        /// </summary>
        public int ChequesType
        {
            get => _chequesType;
            set
            {
                if (_chequesType != value)
                {
                    _chequesType = value;
                    onPropertyChanged(nameof(ChequesType));
                    // Runs only on an actual change, after the ChequesType notification has been
                    // raised.
                    updateTitleText();
                }
            }
        }

        public string MasterName1
        {
            get => _masterName1;
            set
            {
                if (_masterName1 != value)
                {
                    _masterName1 = value;
                    onPropertyChanged(nameof(MasterName1));
                }
            }
        }

        public string PageTitle
        {
            get => _pageTitle;
            set
            {
                if (_pageTitle != value)
                {
                    _pageTitle = value;
                    onPropertyChanged(nameof(PageTitle));
                }
            }
        }

        // Commands
        public ICommand OkCommand { get; }

        public BRSOpRefViewModel()
        {
            // canExecuteOk always returns true, so OK is never disabled.
            OkCommand = new RelayCommand(executeOk, canExecuteOk);
            
            // TopMenu must exist before anything can reach updateTitleText; that method also
            // tolerates a null or empty TopMenu.
            initializeTopMenu();
            initializeDefaults();
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel()
                { 
                    TitleText = "Uncleared Entries - Cheque Deposited", 
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };
        }

        private void backCmdExecute(object obj)
        {
            // Only raises the event and saves nothing; the listener decides whether the window
            // closes.
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void initializeDefaults()
        {
            TotalAmount = "0.00";
            PageTitle = "Uncleared Entries - Cheques Deposited";
        }

        private bool canExecuteOk(object parameter)
        {
            return true;
        }

        private void executeOk(object parameter)
        {
            try
            {
                // Collect data from grid
                if (CollectGridDataCallback != null)
                {
                    // Replaces whatever SetData stored; if no callback is set, the rows from the
                    // last SetData are validated unchanged.
                    _brsData = CollectGridDataCallback();
                }

                string errorMessage;
                // The first failing row stops validation, and its message is shown without raising
                // SaveRequested.
                if (!validateBrsRows(out errorMessage))
                {
                    ShowMessageRequested?.Invoke(this, errorMessage);
                    return;
                }

                // Notify parent window that data is saved
                SaveRequested?.Invoke(this, _brsData ?? new List<OpDetailDTO>());
            }
            catch (Exception ex)
            {
                // Exceptions from the callback, the master lookup or a handler become a message,
                // and SaveRequested is not raised.
                ShowMessageRequested?.Invoke(this, $"Error: {ex.Message}");
            }
        }

        private bool validateBrsRows(out string errorMessage)
        {
            errorMessage = null;
            // A null or empty list counts as valid, so OK then raises SaveRequested with an empty
            // list.
            if (_brsData == null || _brsData.Count == 0) return true;

            // Iterate backwards and validate each row.
            for (int i = _brsData.Count - 1; i >= 0; i--)
            {
                // Rows are scanned from the end, so when rows 0 and 2 are both invalid the message
                // reports row 2.
                OpDetailDTO row = _brsData[i];
                // Null entries are skipped rather than rejected.
                if (row == null) continue;

                // Get account code from name.
                long accCode = 0;
                if (!string.IsNullOrWhiteSpace(row.MasterName2))
                {
                    // A blank name never reaches the lookup, leaves accCode at 0 and is rejected
                    // below.
                    accCode = MasterHelper.masterName2CodeIfExist(row.MasterName2, MasterConstants.ACC_MAST);
                }

                if (accCode == 0)
                {
                    errorMessage = $"Invalid Account Name - {row.MasterName2}";
                    return false;
                }
                
                // Amount absolute value must be > 0
                if (Math.Abs(row.OpAmount) < 0.005)
                {
                    // Amounts with an absolute value under 0.005 fail, so 0.004 and -0.004 are
                    // rejected while -5.00 passes.
                    errorMessage = "Invalid Amount.";
                    return false;
                }

                // Check Bank Account matching
                if (!string.IsNullOrWhiteSpace(_masterName1) && _masterName1.Equals(row.MasterName2, StringComparison.OrdinalIgnoreCase))
                {
                    // Compared case-insensitively, and only when the bank account name is not
                    // blank.
                    errorMessage = "Party and Bank Account are same.";
                    return false;
                }
            }

            return true;
        }

        private void updateTitleText()
        {
            // A value of 2 selects the deposited title; any other value, including 0, selects the
            // issued title.
            string title = ChequesType == 2 ? "Uncleared Entries - Cheques Deposited" : "Uncleared Entries - Cheques Issued";
            PageTitle = title;
            if (TopMenu != null && TopMenu.Count > 0)
            {
                // Only the first menu entry is updated; whether the bar refreshes depends on that
                // view model's own notification.
                TopMenu[0].TitleText = title;
            }
        }

        // Validation methods
        public bool ValidateAccount(string accountName, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (string.IsNullOrEmpty(accountName)) return true;

            // Unlike validateBrsRows, this rejects negative codes as well as 0.
            long accCode = MasterHelper.masterName2CodeIfExist(accountName, MasterConstants.ACC_MAST);
            
            if (accCode <= 0)
            {
                errorMessage = "Invalid Account Name.";
                return false;
            }
            
            // Check cross-validation against bank account (MasterName1)
            if (accountName.Equals(MasterName1, StringComparison.OrdinalIgnoreCase))
            {
                // A null MasterName1 makes Equals false, so the check passes.
                errorMessage = "Account and Bank Account are same.";
                return false;
            }
            
            return true;
        }

        public bool ValidateAmount(string amountText, out string errorMessage)
        {
            errorMessage = string.Empty;
            
            // Parsing uses the current culture; unparseable text passes, so "abc" returns true
            // while "0" and "-1" fail.
            if (double.TryParse(amountText, out double amount))
            {
                if (amount <= 0)
                {
                    errorMessage = "Amount should be greater than zero.";
                    return false;
                }
            }
            return true;
        }

        public bool ValidateInstrument(string instTypeStr, string instNo, bool isBlankRow, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (isBlankRow) return true; // Skip validation

            // Computed before the blank check, so a blank type is rejected below without using the
            // converted value.
            int instType = CommonFnc.instrumentStr2Type(instTypeStr);
            
            if (string.IsNullOrEmpty(instTypeStr))
            {
                errorMessage = "Instrument Type cannot be blank.";
                return false;
            }

            if (instType == 0 && !string.IsNullOrEmpty(instNo))
            {
                // A type converting to 0 is allowed only with an empty instrument number.
                errorMessage = "Instrument No. cannot be specified for '--N.A.--' type.";
                return false;
            }

            return true;
        }

        // Public method to pass data to window
        public void SetData(List<OpDetailDTO> data)
        {
            // A null argument becomes an empty list, and the grid is filled only if
            // PopulateGridCallback was assigned beforehand.
            _brsData = data ?? new List<OpDetailDTO>();
            PopulateGridCallback?.Invoke(_brsData);
        }

        // Public method to get collected data
        public List<OpDetailDTO> GetData()
        {
            if (CollectGridDataCallback != null)
            {
                // Refreshes the stored rows from the grid without validating them, unlike
                // executeOk.
                _brsData = CollectGridDataCallback();
            }
            return _brsData ?? new List<OpDetailDTO>();
        }

        // Property changed notification
        protected void onPropertyChanged(string propertyName)
        {
            // Raised after the field is updated, so handlers reading the property see the new
            // value.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
