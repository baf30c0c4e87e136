/*
 * Backs a grid of sub ledger rows (account, amount, narration) attached to one voucher account
 * entry, keeps a running total and hands the rows back to the caller. Each row's PropertyChanged
 * is hooked, so any Amount edit reruns calculateTotals, which updates TotalAmt and the Amount
 * footer column. SetData loads the caller's context and rows and records OldTotalAmt as a
 * baseline; GetData later reports the total only when it differs from that baseline. In popup
 * mode, OK raises SaveRequested and Back raises CloseRequested; otherwise both use WPF navigation
 * from the element passed as command parameter. Further helpers validate rows and accounts and
 * build a formatted current-balance text.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public class SubLedgerDetViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Set once in the constructor; decides whether OK and Back talk to the caller through
        /// events or through the WPF navigation service.
        /// </summary>
        private readonly bool isPopupMode;

        /// <summary>Raised when user presses OK in popup; EventArgs must be SubLedgerDetailsData.</summary>
        public event EventHandler<SubLedgerDetailsData> SaveRequested;
        /// <summary>Raised when popup should close (Back/Escape).</summary>
        public event EventHandler CloseRequested;

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private readonly SubLedgerService _subLedgerService;
        private readonly MastListingService _mastListingService;

        /// <summary>
        /// Top bar menu of the form
        /// </summary>
        public TopBarMenuMasterViewModel TopMenu { get; set; }
      
        /// <summary>
        /// Opaque payload from the caller, taken in by SetData and passed back unchanged in
        /// SaveRequested.
        /// </summary>
        private object _accEntryData;
        public object AccEntryData
        {
            get => _accEntryData;
            set { _accEntryData = value; onPropertyChanged(); }
        }
        private DateTime _vchDate = DateTime.Today;
        public DateTime VchDate
        {
            get => _vchDate;
            set { _vchDate = value; onPropertyChanged(); }
        }

        private string _tranCurSymbol = "";
        public string TranCurSymbol
        {
            get => _tranCurSymbol;
            set { _tranCurSymbol = value ?? ""; onPropertyChanged(); }
        }

        private double _conFactorBasePerAlt = 1d;
        public double ConFactorBasePerAlt
        {
            get => _conFactorBasePerAlt;
            // Zero or negative factors are replaced with 1; the field also starts at 1, so the
            // value is always positive.
            set { _conFactorBasePerAlt = value > 0 ? value : 1d; onPropertyChanged(); }
        }

        /// <summary>Main account amount.</summary>
        private double _accAmount;
        public double AccAmount
        {
            get => _accAmount;
            set { _accAmount = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Baseline set at the end of SetData; GetData compares TotalAmt against it to decide
        /// whether a changed total is returned.
        /// </summary>
        private double _oldTotalAmt;
        /// <summary>
        /// Old total amount for comparison
        /// </summary>
        public double OldTotalAmt
        {
            get => _oldTotalAmt;
            set
            {
                _oldTotalAmt = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// Within this class it is written by calculateTotals, as the sum of every row's Amount
        /// converted to double.
        /// </summary>
        private double _totalAmt;
        /// <summary>
        /// Current total amount
        /// </summary>
        public double TotalAmt
        {
            get => _totalAmt;
            set
            {
                _totalAmt = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// Cleared by SetData and set to true by the OK command before totals are recomputed.
        /// </summary>
        private bool _entryDone;
        /// <summary>
        /// Whether entry has been done
        /// </summary>
        public bool EntryDone
        {
            get => _entryDone;
            set
            {
                _entryDone = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// When positive, ValidateSubLedgerAccount rejects accounts whose GL code differs from this
        /// one.
        /// </summary>
        private int _parentGLCode;
        /// <summary>
        /// Parent account code for validation
        /// </summary>
        public int ParentGLCode
        {
            get => _parentGLCode;
            set
            {
                _parentGLCode = value;
                onPropertyChanged();
            }
        }

        private long _vchCode;
        /// <summary>
        /// Voucher code
        /// </summary>
        public long VchCode
        {
            get => _vchCode;
            set
            {
                _vchCode = value;
                onPropertyChanged();
            }
        }

        private int _vchType;
        /// <summary>
        /// Voucher type
        /// </summary>
        public int VchType
        {
            get => _vchType;
            set
            {
                _vchType = value;
                onPropertyChanged();
            }
        }

        private int _amountType;
        /// <summary>
        /// Amount type
        /// </summary>
        public int AmountType
        {
            get => _amountType;
            set
            {
                _amountType = value;
                onPropertyChanged();
            }
        }

        private string _currentBalance = "";
        /// <summary>
        /// Account's current balance for information display
        /// </summary>
        public string CurrentBalance
        {
            get => _currentBalance;
            set
            {
                _currentBalance = value;
                onPropertyChanged();
            }
        }

        private string _infoLabel = "";
        /// <summary>
        /// Additional info shown below the account name (right side)
        /// </summary>
        public string InfoLabel
        {
            get => _infoLabel;
            set
            {
                _infoLabel = value;
                onPropertyChanged();
            }
        }

        private string _accountName;
        /// <summary>
        /// Name of the sub ledger account being configured
        /// </summary>
        public string AccountName
        {
            get => _accountName;
            set
            {
                _accountName = value;
                onPropertyChanged();
            }
        }

        private bool _showFooter;
        /// <summary>
        /// Whether to show the footer (totals row)
        /// </summary>
        public bool ShowFooter
        {
            get => _showFooter;
            set
            {
                _showFooter = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// Collection of column configurations for the footer
        /// </summary>
        public ObservableCollection<FooterColumnConfig> FooterColumns { get; set; }

        /// <summary>
        /// Collection of sub ledger items (rows)
        /// </summary>
        public ObservableCollection<SubLedgerItem> SubLedgerItems { get; set; }

        /// <summary>
        /// Command for OK button
        /// </summary>
        public ICommand OkCommand { get; }

        public SubLedgerDetViewModel() : this(false)
        {
        }

        public SubLedgerDetViewModel(bool isPopup)
        {
            isPopupMode = isPopup;
            _subLedgerService = new SubLedgerService();
            _mastListingService = new MastListingService();
            // Placeholder until SetData supplies the real name; these defaults are written to the
            // fields, so no change notification fires during construction.
            _accountName = "ABC"; // Default account name
            _showFooter = true; // Show footer by default
            SubLedgerItems = new ObservableCollection<SubLedgerItem>();
            FooterColumns = new ObservableCollection<FooterColumnConfig>();
            // Footer columns and rows must exist before the first calculateTotals call, so the
            // initial total of 0 reaches the Amount footer column.
            OkCommand = new RelayCommand(executeOkCommand);
            
            // Initialize top menu
            initializeTopMenu();
            
            // Initialize footer columns
            initializeFooterColumns();
            
            // Initialize rows
            initializeRows();
            
            // Initial calculation
            calculateTotals();
        }
        
        /// <summary>
        /// Set data from sub ledger calling
        /// </summary>
        public void SetData(SubLedgerDetailsData data)
        {
            // A null argument leaves everything as it was, including EntryDone.
            if (data == null) return;
            EntryDone = false;
            AccEntryData = data.AccEntryData;
            AccountName = data.AccountName ?? "";
            VchDate = data.VchDate;
            TranCurSymbol = data.TranCurSymbol ?? "";
            // Non-positive factors fall back to 1, the same rule the property setter applies.
            ConFactorBasePerAlt = data.ConFactorBasePerAlt > 0 ? data.ConFactorBasePerAlt : 1d;
            AccAmount = data.AccAmount;
            ParentGLCode = data.ParentGLCode;
            VchCode = data.VchCode;
            VchType = data.VchType;
            AmountType = data.AmountType;

            // Rows are replaced only when the caller sends a list. With null, the existing rows
            // (for example the 100 blank ones from construction) and their total remain. Each new
            // row is hooked so Amount edits keep the total current.
            if (data.SubLedgerItems != null)
            {
                SubLedgerItems.Clear();
                foreach (var item in data.SubLedgerItems)
                {
                    item.PropertyChanged += item_PropertyChanged;
                    SubLedgerItems.Add(item);
                }
                calculateTotals();
            }

            // The loaded total becomes the baseline, so GetData reports 0 until the user changes
            // an amount.
            OldTotalAmt = TotalAmt;
            SetInfoLabel();
            CurrentBalance = "";
        }

        /// <summary>
        /// InfoLabel Amount: +ve -> Dr, -ve -> Cr
        /// </summary>
        private void SetInfoLabel()
        {
            // The label is shown only under single-entry accounting on payment and receipt
            // vouchers; every other case clears it.
            if (CompSettings.DoubleEntry || (VchType != VoucherConstants.PAYMENT && VchType != VoucherConstants.RECEIPT))
            {
                InfoLabel = "";
                return;
            }
            // if single entry is accounting
            double amt = CommonFnc.alternateCurrency(TranCurSymbol) ? AccAmount : AccAmount;
            // A positive amount gives D and a negative one gives C, with the magnitude formatted
            // to CurDecimal places: AccAmount -1234.5 with CurDecimal 2 gives "Amount : 1,234.50
            // C" under a culture that groups with commas.
            if (amt != 0)
            {
                string crOrDr = amt >= 0 ? "D" : "C";
                InfoLabel = "Amount : " + Math.Abs(amt).ToString(string.Format("N{0}", CompSettings.CurDecimal)) + " " + crOrDr;
            }
            else
            {
                InfoLabel = "";
            }
        }

        /// <summary>
        /// Get data for updating parent window
        /// </summary>
        public void GetData(
            out ObservableCollection<SubLedgerItem> subLedgerItems,
            out double totalAmt)
        {
            // Returns the live collection itself, so the caller sees any later edits to its rows.
            subLedgerItems = SubLedgerItems;

            // Only return total amount if there was an actual change
            if (Math.Abs(OldTotalAmt - TotalAmt) > 0.0001) // Use small epsilon for double comparison
            {
                totalAmt = Math.Round(TotalAmt, CompSettings.CurDecimal);
            }
            else
            {
                totalAmt = 0.0;
            }
        }

        /// <summary>
        /// Initialize top menu with navigation commands
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new TopBarMenuMasterViewModel();
            TopMenu.TitleText = "Sub Ledger Details";
            TopMenu.BackCommand = new RelayCommand(executeBackCommand);
            TopMenu.BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png");
            TopMenu.StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png");
            TopMenu.SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png");
            TopMenu.Export1Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png");
            TopMenu.Export2Source = ImageLoader.LoadImage("Assets/Icons/Blue_Color_Icons/printer.png");
            TopMenu.Export3Source = ImageLoader.LoadImage("Assets/Icons/Green_Color_Icons/download.png");
        }

        /// <summary>
        /// Navigate back to previous screen
        /// </summary>
        private void executeBackCommand(object obj)
        {
            // In popup mode only CloseRequested is raised, and the navigation branch below is
            // skipped.
            if (isPopupMode)
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
                return;
            }
            // Outside popup mode the parameter must be an element in the visual tree: it navigates
            // back if its host can, else closes the containing window. Any other parameter does
            // nothing.
            if (obj is DependencyObject depObj)
            {
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                }
                else
                {
                    var parentWindow = System.Windows.Window.GetWindow(depObj);
                    parentWindow?.Close();
                }
            }
        }

        /// <summary>
        /// OK button command: supplies data to the previous window
        /// </summary>
        private void executeOkCommand(object obj)
        {
            // Totals are recomputed before GetData so the reported sum includes the latest edits.
            EntryDone = true;
             calculateTotals();
            if (isPopupMode)
            {
                GetData(out var subLedgerItems, out var totalAmt);
                // AccAmount keeps the original amount when GetData returns 0 (total unchanged) and
                // also when the new total is zero or negative; only a positive changed total
                // replaces it.
                SaveRequested?.Invoke(this, new SubLedgerDetailsData
                {
                    AccountName = AccountName,
                    SubLedgerItems = subLedgerItems,
                    VchDate = VchDate,
                    TranCurSymbol = TranCurSymbol,
                    ConFactorBasePerAlt = ConFactorBasePerAlt,
                    AccAmount = totalAmt > 0 ? totalAmt : AccAmount,
                    AccEntryData = AccEntryData
                });
            }
            else if (obj is DependencyObject depObj)
            {
                // Outside popup mode OK only navigates back; if there is no back entry, nothing
                // happens and no data is handed on.
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                }
            }
        }

        /// <summary>
        /// Initialize footer columns from grid
        /// </summary>
        private void initializeFooterColumns()
        {
            // Define footer columns matching the grid structure
            FooterColumns.Add(new FooterColumnConfig
            {
                ColumnIndex = 0,
                Width = 50,
                IsStar = false,
                ShowTotal = false,
                PropertyName = "SN"
            });
            FooterColumns.Add(new FooterColumnConfig
            {
                ColumnIndex = 1,
                Width = 1,
                IsStar = true,
                ShowTotal = false,
                PropertyName = "Account"
            });
            // Only the Amount column starts with ShowTotal on, and calculateTotals fills
            // TotalValue only for a column whose PropertyName is Amount.
            FooterColumns.Add(new FooterColumnConfig
            {
                ColumnIndex = 2,
                Width = 100,
                IsStar = false,
                ShowTotal = true, // Show total for amount column by default
                PropertyName = "Amount"
            });
            FooterColumns.Add(new FooterColumnConfig
            {
                ColumnIndex = 3,
                Width = 100,
                IsStar = false,
                ShowTotal = false,
                PropertyName = "Narration"
            });
        }

        /// <summary>
        /// Set which column should display total sum by column index
        /// </summary>
        /// <param name="columnIndex">Column index (0-based)</param>
        /// <param name="showTotal">True to show total, false to hide</param>
        public void SetColumnTotal(int columnIndex, bool showTotal)
        {
            // An unknown index is ignored. Turning a total on recalculates at once; turning it off
            // leaves the column's last TotalValue in place.
            var column = FooterColumns.FirstOrDefault(c => c.ColumnIndex == columnIndex);
            if (column != null)
            {
                column.ShowTotal = showTotal;
                if (showTotal)
                {
                    calculateTotals();
                }
            }
        }

        /// <summary>
        /// Set which column should display total sum by property name
        /// </summary>
        /// <param name="propertyName">Property name of the column</param>
        /// <param name="showTotal">True to show total, false to hide</param>
        public void SetColumnTotal(string propertyName, bool showTotal)
        {
            // Same as the index overload, but matches on PropertyName with a case-sensitive
            // comparison.
            var column = FooterColumns.FirstOrDefault(c => c.PropertyName == propertyName);
            if (column != null)
            {
                column.ShowTotal = showTotal;
                if (showTotal)
                {
                    calculateTotals();
                }
            }
        }

        /// <summary>
        /// Initialize empty rows
        /// </summary>
        private void initializeRows()
        {
            // Creates 100 blank rows numbered 1 to 100, each hooked to item_PropertyChanged, so
            // the grid starts with a fixed set of empty slots.
            for (int i = 1; i <= 100; i++)
            {
                var item = new SubLedgerItem
                {
                    SN = i,
                    Account = "",
                    Amount = 0,
                    Narration = ""
                };
                item.PropertyChanged += item_PropertyChanged; // Listen for changes
                SubLedgerItems.Add(item);
            }
        }

        /// <summary>
        /// Handle property changes in sub ledger items to recalculate totals
        /// </summary>
        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Amount changes trigger a recalculation; account and narration edits leave the
            // totals alone.
            if (e.PropertyName == nameof(SubLedgerItem.Amount))
            {
                calculateTotals();
            }
        }

        /// <summary>
        /// Calculate footer totals from the collection
        /// </summary>
        private void calculateTotals()
        {
            // Calculate total for amount column
            var totalAmount = SubLedgerItems.Sum(x => x.Amount);
            // The sum is decimal; TotalAmt gets it converted to double, while the footer receives
            // the unconverted sum.
            TotalAmt = (double)totalAmount;

            // Update FooterColumns TotalValue
            foreach (var column in FooterColumns.Where(c => c.ShowTotal))
            {
                // Of the columns with ShowTotal on, only the one named Amount receives a value;
                // other enabled columns keep whatever they held.
                if (column.PropertyName == nameof(SubLedgerItem.Amount))
                {
                    column.TotalValue = totalAmount;
                }
            }
        }

        /// <summary>
        /// Public method to manually recalculate totals (can be called from bindings)
        /// </summary>
        public void RecalculateTotals()
        {
            calculateTotals();
        }

        /// <summary>
        /// Refresh the current balance display for the selected account (with optional old amount offset)
        /// </summary>
        public void UpdateSubAccCurBal(string accountName, DateTime vchDate, long vchCode, double oldAmt = 0.0)
        {
            // Each early exit, like any exception from the service below, clears the text, so no
            // stale balance is left on screen.
            if (!CompSettings.ShowAccCurBal)
            {
                CurrentBalance = "";
                return;
            }

            if (CommonFnc.blankStr(accountName))
            {
                CurrentBalance = "";
                return;
            }

            // Resolves the name to an account code; 0 or less is treated as no such account.
            int subAccCode = CommonFnc.masterName2Code(accountName, MasterConstants.ACC_MAST);
            if (subAccCode <= 0)
            {
                CurrentBalance = "";
                return;
            }

            try
            {
                double mDCType = 0.0;
                // oldAmt is added to the returned balance before formatting: a balance of 500 with
                // oldAmt 200 is shown as 700.
                double balance = _subLedgerService.GetSubAccClosingBals(subAccCode, vchDate, ref mDCType, vchCode, false);

                // Add old amount offset
                balance += oldAmt;

                string formattedBalance = _subLedgerService.FormatAmountWithDC(balance, 0, false);
                // Produces text of the form "( Cur. Bal. = <currency symbol> <formatted amount>
                // )".
                string formattedBalanceText = "( Cur. Bal. = " + CompSettings.CurSymbol + " " + formattedBalance + " )";
                CurrentBalance = formattedBalanceText;
            }
            catch (Exception)
            {
                CurrentBalance = "";
            }
        }

        public bool BlankEntry(int row)
        {
            // Out-of-range rows count as blank. A row is blank only when its account is blank and
            // its amount is zero; a narration alone does not make it filled.
            if (row < 0 || row >= SubLedgerItems.Count)
                return true;

            var item = SubLedgerItems[row];
            return CommonFnc.blankStr(item.Account) && CommonFnc.ifZero((double)item.Amount);
        }

        public bool ValidEntry()
        {
            // Once a blank row has been seen, any later filled row makes the grid invalid, so
            // entries must be packed at the top: filled, filled, blank passes, while filled,
            // blank, filled fails. An all-blank grid passes.
            bool mBlankEntry = false;
            for (int index = 0; index < SubLedgerItems.Count; index++)
            {
                if (BlankEntry(index))
                    mBlankEntry = true;
                else if (mBlankEntry)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Get GL code for the given sub-ledger account name
        /// </summary>
        public int GetGLCodeForSubLedger(string accountName)
        {
            if (CommonFnc.blankStr(accountName))
                return 0;

            return _subLedgerService.getGLCodeForSubLedger(accountName);
        }

        /// <summary>
        /// Validate sub-ledger account: must exist and belong to same GL as parent
        /// </summary>
        public bool ValidateSubLedgerAccount(string accountName, out string errorMessage)
        {
            errorMessage = "";

            // Blank names pass, so empty rows never fail validation.
            if (CommonFnc.blankStr(accountName))
                return true; // Blank entries are allowed

            var masterCode = CommonFnc.masterName2Code(accountName, MasterConstants.ACC_MAST);
            if (masterCode <= 0)
            {
                errorMessage = $"Account '{accountName}' not found";
                return false;
            }

            // If parent account is set, sub-ledger account must belong to same GL
            int subAccountGL = GetGLCodeForSubLedger(accountName);
            // The GL check runs only when both the parent and the sub account have a positive GL
            // code; if either is 0 or less, the account is accepted.
            if (ParentGLCode > 0 && subAccountGL > 0 && subAccountGL != ParentGLCode)
            {
                errorMessage = $"Account '{accountName}' does not belong to the same GL as parent account";
                return false;
            }

            return true;
        }

        public int GetAccountCode(string accountName)
        {
            // Blank names map to 0 without a lookup.
            if (CommonFnc.blankStr(accountName))
                return 0;

            return CommonFnc.masterName2Code(accountName, MasterConstants.ACC_MAST);
        }


        // IDataErrorInfo Implementation
        public string Error => null;

        /// <summary>
        /// Only AccountName is validated; every other column returns null, meaning no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                switch (columnName)
                {
                    case nameof(AccountName):
                        if (string.IsNullOrWhiteSpace(AccountName))
                            result = "Account name is required";
                        break;
                }
                return result;
            }
        }
    }

    /// <summary>
    /// Model class representing a single sub ledger entry
    /// </summary>
    public class SubLedgerItem : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Each setter raises PropertyChanged every time it runs, even when the value is unchanged;
        /// SubLedgerDetViewModel relies on the Amount notification to keep its totals current.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private int _sn;
        /// <summary>
        /// Serial number
        /// </summary>
        public int SN
        {
            get => _sn;
            set { _sn = value; onPropertyChanged(); }
        }

        private string _account;
        /// <summary>
        /// Account name
        /// </summary>
        public string Account
        {
            get => _account;
            set { _account = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Amount is decimal, while the view model's totals and AccAmount are double; the
        /// conversion happens in calculateTotals.
        /// </summary>
        private decimal _amount;
        /// <summary>
        /// Amount
        /// </summary>
        public decimal Amount
        {
            get => _amount;
            set { _amount = value; onPropertyChanged(); }
        }

        private string _narration;
        /// <summary>
        /// Narration
        /// </summary>
        public string Narration
        {
            get => _narration;
            set { _narration = value; onPropertyChanged(); }
        }

        // IDataErrorInfo Implementation
        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                string result = null;
                switch (columnName)
                {
                    // Only Amount is checked, and only for negative values; zero is accepted,
                    // which is what blank rows hold.
                    case nameof(Amount):
                        if (Amount < 0)
                            result = "Amount cannot be negative";
                        break;
                }
                return result;
            }
        }
    }
}
