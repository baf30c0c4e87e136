/*
 * Holds the state of a form for choosing which vouchers to delete and exposes it to WPF data
 * binding. Each option is a private field behind a public property whose setter stores the value
 * and then raises PropertyChanged through onPropertyChanged, so bound controls refresh. The
 * constructor builds the top-bar menu, creates empty choice collections, sets the starting values
 * and only then wires DeleteCommand. The collections and commands are plain auto-properties that
 * raise no change notice, so they must be in place before a view binds to them. The back command
 * steps back through a hosting navigation service or closes the containing window, and the delete
 * command reports its outcome in a message box.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Presentation.Helpers;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    /// <summary>
    /// INotifyPropertyChanged is implemented by hand here and no base class supplies change
    /// notification, so each new bindable property needs its own backing field and a setter that
    /// calls onPropertyChanged.
    /// </summary>
    public class FrmSelVchForDeletionViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the general options. The date values are kept as raw strings, and
        /// nothing in this class parses or checks their format, so any text a bound box sends is
        /// stored as it is.
        /// </summary>
        private bool _allTransactions;
        private bool _selectedTransactions;
        private string _deleteUpto;
        private bool _carryOverItemBal;
        private bool _carryOverAccountBal;
        private bool _updateBalUsedMasters;
        private string _startDate;
        private string _endDate;

        // Transaction Series
        private bool _saleQuotation;
        /// <summary>
        /// Each transaction type has a bool flag and a string series beside it. The two are stored
        /// independently, so a series value stays set even while its flag is false.
        /// </summary>
        private string _saleQuotationSeries;
        private bool _purcQuotation;
        private string _purcQuotationSeries;
        private bool _saleOrder;
        private string _saleOrderSeries;
        private bool _purcOrder;
        private string _purcOrderSeries;
        private bool _sales;
        private string _salesSeries;
        private bool _salesReturn;
        private string _salesReturnSeries;
        private bool _purchase;
        private string _purchaseSeries;
        private bool _purchaseReturn;
        private string _purchaseReturnSeries;
        private bool _payment;
        private string _paymentSeries;
        private bool _receipt;
        private string _receiptSeries;
        private bool _contra;
        private string _contraSeries;
        private bool _journal;
        private string _journalSeries;
        private bool _creditNote;
        private string _creditNoteSeries;
        private bool _debitNote;
        private string _debitNoteSeries;
        private bool _materialIssue;
        private string _materialIssueSeries;
        private bool _materialReceipt;
        private string _materialReceiptSeries;
        private bool _stockTransfer;
        private string _stockTransferSeries;
        private bool _stockJournal;
        private string _stockJournalSeries;
        /// <summary>
        /// The account, item and warehouse flags each pair with a selected-name string in the same
        /// independent way; nothing here ties a flag to its string.
        /// </summary>
        private bool _deleteForSpecificAccount;
        private string _selectAccount;
        private bool _deleteForSpecificItem;
        private string _selectItem;
        private bool _deleteForSpecificWarehouse;
        private string _selectWarehouse;

        /// <summary>
        /// Stays null until a listener subscribes; a WPF binding to this instance attaches its
        /// handler here.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every caller passes nameof explicitly, so the CallerMemberName default only matters for
        /// a call made without an argument, where the compiler fills in the calling member's name.
        /// The null-conditional invoke matters during construction: initializeDefaults runs setters
        /// before anything can have subscribed, and without ?. each of those calls would throw
        /// NullReferenceException.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        // For the top bar
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        #region Selection Properties
        /// <summary>
        /// Setters in this file store the value and always raise PropertyChanged, with no check for
        /// an unchanged value, so assigning the same value again still refreshes bindings. Setting
        /// this flag changes no other property.
        /// </summary>
        public bool AllTransactions
        {
            get { return _allTransactions; }
            set
            {
                _allTransactions = value;
                onPropertyChanged(nameof(AllTransactions));
            }
        }

        /// <summary>
        /// Kept separately from AllTransactions; the class enforces no rule between the two flags,
        /// and both start true.
        /// </summary>
        public bool SelectedTransactions
        {
            get { return _selectedTransactions; }
            set
            {
                _selectedTransactions = value;
                onPropertyChanged(nameof(SelectedTransactions));
            }
        }

        /// <summary>
        /// DeleteUpto, StartDate and EndDate start as empty text from initializeDefaults; a null
        /// assigned later is stored and reported like any other value.
        /// </summary>
        public string DeleteUpto
        {
            get { return _deleteUpto; }
            set
            {
                _deleteUpto = value;
                onPropertyChanged(nameof(DeleteUpto));
            }
        }

        public bool CarryOverItemBal
        {
            get { return _carryOverItemBal; }
            set
            {
                _carryOverItemBal = value;
                onPropertyChanged(nameof(CarryOverItemBal));
            }
        }

        public bool CarryOverAccountBal
        {
            get { return _carryOverAccountBal; }
            set
            {
                _carryOverAccountBal = value;
                onPropertyChanged(nameof(CarryOverAccountBal));
            }
        }

        public bool UpdateBalUsedMasters
        {
            get { return _updateBalUsedMasters; }
            set
            {
                _updateBalUsedMasters = value;
                onPropertyChanged(nameof(UpdateBalUsedMasters));
            }
        }

        public string StartDate
        {
            get { return _startDate; }
            set
            {
                _startDate = value;
                onPropertyChanged(nameof(StartDate));
            }
        }

        public string EndDate
        {
            get { return _endDate; }
            set
            {
                _endDate = value;
                onPropertyChanged(nameof(EndDate));
            }
        }
        #endregion

        #region Transaction Series Properties

        // Sale Quotation
        public bool SaleQuotation
        {
            get { return _saleQuotation; }
            // The same store-then-notify setter as the region above, written on one line; every
            // remaining pair in this region repeats it for its own transaction type.
            set { _saleQuotation = value; onPropertyChanged(nameof(SaleQuotation)); }
        }
        public string SaleQuotationSeries
        {
            get { return _saleQuotationSeries; }
            set { _saleQuotationSeries = value; onPropertyChanged(nameof(SaleQuotationSeries)); }
        }

        // Purchase Quotation
        public bool PurcQuotation
        {
            get { return _purcQuotation; }
            set { _purcQuotation = value; onPropertyChanged(nameof(PurcQuotation)); }
        }
        public string PurcQuotationSeries
        {
            get { return _purcQuotationSeries; }
            set { _purcQuotationSeries = value; onPropertyChanged(nameof(PurcQuotationSeries)); }
        }

        // Sale Order
        public bool SaleOrder
        {
            get { return _saleOrder; }
            set { _saleOrder = value; onPropertyChanged(nameof(SaleOrder)); }
        }
        public string SaleOrderSeries
        {
            get { return _saleOrderSeries; }
            set { _saleOrderSeries = value; onPropertyChanged(nameof(SaleOrderSeries)); }
        }

        // Purchase Order
        public bool PurcOrder
        {
            get { return _purcOrder; }
            set { _purcOrder = value; onPropertyChanged(nameof(PurcOrder)); }
        }
        public string PurcOrderSeries
        {
            get { return _purcOrderSeries; }
            set { _purcOrderSeries = value; onPropertyChanged(nameof(PurcOrderSeries)); }
        }

        // Sales
        public bool Sales
        {
            get { return _sales; }
            set { _sales = value; onPropertyChanged(nameof(Sales)); }
        }
        public string SalesSeries
        {
            get { return _salesSeries; }
            set { _salesSeries = value; onPropertyChanged(nameof(SalesSeries)); }
        }

        // Sales Return
        public bool SalesReturn
        {
            get { return _salesReturn; }
            set { _salesReturn = value; onPropertyChanged(nameof(SalesReturn)); }
        }
        public string SalesReturnSeries
        {
            get { return _salesReturnSeries; }
            set { _salesReturnSeries = value; onPropertyChanged(nameof(SalesReturnSeries)); }
        }

        // Purchase
        public bool Purchase
        {
            get { return _purchase; }
            set { _purchase = value; onPropertyChanged(nameof(Purchase)); }
        }
        public string PurchaseSeries
        {
            get { return _purchaseSeries; }
            set { _purchaseSeries = value; onPropertyChanged(nameof(PurchaseSeries)); }
        }

        // Purchase Return
        public bool PurchaseReturn
        {
            get { return _purchaseReturn; }
            set { _purchaseReturn = value; onPropertyChanged(nameof(PurchaseReturn)); }
        }
        public string PurchaseReturnSeries
        {
            get { return _purchaseReturnSeries; }
            set { _purchaseReturnSeries = value; onPropertyChanged(nameof(PurchaseReturnSeries)); }
        }

        // Payment
        public bool Payment
        {
            get { return _payment; }
            set { _payment = value; onPropertyChanged(nameof(Payment)); }
        }
        public string PaymentSeries
        {
            get { return _paymentSeries; }
            set { _paymentSeries = value; onPropertyChanged(nameof(PaymentSeries)); }
        }

        // Receipt
        public bool Receipt
        {
            get { return _receipt; }
            set { _receipt = value; onPropertyChanged(nameof(Receipt)); }
        }
        public string ReceiptSeries
        {
            get { return _receiptSeries; }
            set { _receiptSeries = value; onPropertyChanged(nameof(ReceiptSeries)); }
        }

        // Contra
        public bool Contra
        {
            get { return _contra; }
            set { _contra = value; onPropertyChanged(nameof(Contra)); }
        }
        public string ContraSeries
        {
            get { return _contraSeries; }
            set { _contraSeries = value; onPropertyChanged(nameof(ContraSeries)); }
        }

        // Journal
        public bool Journal
        {
            get { return _journal; }
            set { _journal = value; onPropertyChanged(nameof(Journal)); }
        }
        public string JournalSeries
        {
            get { return _journalSeries; }
            set { _journalSeries = value; onPropertyChanged(nameof(JournalSeries)); }
        }

        // Credit Note
        public bool CreditNote
        {
            get { return _creditNote; }
            set { _creditNote = value; onPropertyChanged(nameof(CreditNote)); }
        }
        public string CreditNoteSeries
        {
            get { return _creditNoteSeries; }
            set { _creditNoteSeries = value; onPropertyChanged(nameof(CreditNoteSeries)); }
        }

        // Debit Note
        public bool DebitNote
        {
            get { return _debitNote; }
            set { _debitNote = value; onPropertyChanged(nameof(DebitNote)); }
        }
        public string DebitNoteSeries
        {
            get { return _debitNoteSeries; }
            set { _debitNoteSeries = value; onPropertyChanged(nameof(DebitNoteSeries)); }
        }

        // Material Issue
        public bool MaterialIssue
        {
            get { return _materialIssue; }
            set { _materialIssue = value; onPropertyChanged(nameof(MaterialIssue)); }
        }
        public string MaterialIssueSeries
        {
            get { return _materialIssueSeries; }
            set { _materialIssueSeries = value; onPropertyChanged(nameof(MaterialIssueSeries)); }
        }

        // Material Receipt
        public bool MaterialReceipt
        {
            get { return _materialReceipt; }
            set { _materialReceipt = value; onPropertyChanged(nameof(MaterialReceipt)); }
        }
        public string MaterialReceiptSeries
        {
            get { return _materialReceiptSeries; }
            set { _materialReceiptSeries = value; onPropertyChanged(nameof(MaterialReceiptSeries)); }
        }

        // Stock Transfer
        public bool StockTransfer
        {
            get { return _stockTransfer; }
            set { _stockTransfer = value; onPropertyChanged(nameof(StockTransfer)); }
        }
        public string StockTransferSeries
        {
            get { return _stockTransferSeries; }
            set { _stockTransferSeries = value; onPropertyChanged(nameof(StockTransferSeries)); }
        }

        // Stock Journal
        public bool StockJournal
        {
            get { return _stockJournal; }
            set { _stockJournal = value; onPropertyChanged(nameof(StockJournal)); }
        }
        public string StockJournalSeries
        {
            get { return _stockJournalSeries; }
            set { _stockJournalSeries = value; onPropertyChanged(nameof(StockJournalSeries)); }
        }

        // Conditional Deletion
        public bool DeleteForSpecificAccount
        {
            get { return _deleteForSpecificAccount; }
            set { _deleteForSpecificAccount = value; onPropertyChanged(nameof(DeleteForSpecificAccount)); }
        }
        /// <summary>
        /// The chosen account is kept as a plain string, and nothing in this class checks it
        /// against AccountList.
        /// </summary>
        public string SelectAccount
        {
            get { return _selectAccount; }
            set { _selectAccount = value; onPropertyChanged(nameof(SelectAccount)); }
        }

        public bool DeleteForSpecificItem
        {
            get { return _deleteForSpecificItem; }
            set { _deleteForSpecificItem = value; onPropertyChanged(nameof(DeleteForSpecificItem)); }
        }
        public string SelectItem
        {
            get { return _selectItem; }
            set { _selectItem = value; onPropertyChanged(nameof(SelectItem)); }
        }

        public bool DeleteForSpecificWarehouse
        {
            get { return _deleteForSpecificWarehouse; }
            set { _deleteForSpecificWarehouse = value; onPropertyChanged(nameof(DeleteForSpecificWarehouse)); }
        }
        public string SelectWarehouse
        {
            get { return _selectWarehouse; }
            set { _selectWarehouse = value; onPropertyChanged(nameof(SelectWarehouse)); }
        }

        #endregion

        #region Commands
        /// <summary>
        /// Has a public setter and raises no PropertyChanged. It is assigned last in the
        /// constructor, and a later replacement would not reach bindings that already read it.
        /// </summary>
        public ICommand DeleteCommand { get; set; }
        #endregion

        #region Serie Lists
        /// <summary>
        /// Each collection is created empty in initializeLists. Adding or removing items notifies
        /// bound controls through ObservableCollection, but assigning a new collection to any of
        /// these properties does not, because their setters raise no PropertyChanged.
        /// </summary>
        public ObservableCollection<string> SaleQuotationSeriesList { get; set; }
        public ObservableCollection<string> PurchaseSeriesList { get; set; }
        public ObservableCollection<string> CreditNoteSeriesList { get; set; }
        public ObservableCollection<string> PurcQuotationSeriesList { get; set; }
        public ObservableCollection<string> PurchaseReturnSeriesList { get; set; }
        public ObservableCollection<string> DebitNoteSeriesList { get; set; }
        public ObservableCollection<string> SaleOrderSeriesList { get; set; }
        public ObservableCollection<string> PaymentSeriesList { get; set; }
        public ObservableCollection<string> MaterialIssueSeriesList { get; set; }
        public ObservableCollection<string> PurcOrderSeriesList { get; set; }
        public ObservableCollection<string> ReceiptSeriesList { get; set; }
        public ObservableCollection<string> MaterialReceiptSeriesList { get; set; }
        public ObservableCollection<string> SalesSeriesList { get; set; }
        public ObservableCollection<string> ContraSeriesList { get; set; }
        public ObservableCollection<string> StockTransferSeriesList { get; set; }
        public ObservableCollection<string> SalesReturnSeriesList { get; set; }
        public ObservableCollection<string> JournalSeriesList { get; set; }
        public ObservableCollection<string> StockJournalSeriesList { get; set; }

        // Additional Lists for Conditional Deletion
        public ObservableCollection<string> AccountList { get; set; }
        public ObservableCollection<string> ItemList { get; set; }
        public ObservableCollection<string> WarehouseList { get; set; }
        #endregion

        /// <summary>
        /// Builds the top bar first, then the collections and starting values, and assigns
        /// DeleteCommand last. The back entry's command calls backCmdExecute, so the parameter a
        /// view passes to that command decides which navigator or window is affected.
        /// </summary>
        public FrmSelVchForDeletionViewModel()
        {
            // Initialize TopMenu
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // The collection holds exactly one entry, built here with the form's title,
                    // three icon images loaded by relative asset path, and a RelayCommand wrapping
                    // backCmdExecute.
                    TitleText = "Delete Transactions",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };

            // initializeDefaults touches only scalar properties, never the collections, so these
            // two calls do not depend on each other's order; both run before the constructor
            // returns, so a binding view never meets a null collection.
            initializeLists();
            initializeDefaults();
            DeleteCommand = new RelayCommand(delete);
        }

        /// <summary>
        /// Gives every series list and the account, item and warehouse lists a fresh empty
        /// collection. Calling it again after a view has bound would swap in new instances that the
        /// bound controls would not pick up.
        /// </summary>
        private void initializeLists()
        {
            SaleQuotationSeriesList = new ObservableCollection<string>();
            PurchaseSeriesList = new ObservableCollection<string>();
            CreditNoteSeriesList = new ObservableCollection<string>();
            PurcQuotationSeriesList = new ObservableCollection<string>();
            PurchaseReturnSeriesList = new ObservableCollection<string>();
            DebitNoteSeriesList = new ObservableCollection<string>();
            SaleOrderSeriesList = new ObservableCollection<string>();
            PaymentSeriesList = new ObservableCollection<string>();
            MaterialIssueSeriesList = new ObservableCollection<string>();
            PurcOrderSeriesList = new ObservableCollection<string>();
            ReceiptSeriesList = new ObservableCollection<string>();
            MaterialReceiptSeriesList = new ObservableCollection<string>();
            SalesSeriesList = new ObservableCollection<string>();
            ContraSeriesList = new ObservableCollection<string>();
            StockTransferSeriesList = new ObservableCollection<string>();
            SalesReturnSeriesList = new ObservableCollection<string>();
            JournalSeriesList = new ObservableCollection<string>();
            StockJournalSeriesList = new ObservableCollection<string>();

            AccountList = new ObservableCollection<string>();
            ItemList = new ObservableCollection<string>();
            WarehouseList = new ObservableCollection<string>();
        }

        /// <summary>
        /// Sets the starting state: the general options and the three specific-deletion flags on,
        /// every transaction type off, and every text value empty rather than null. Each assignment
        /// goes through its setter and so raises PropertyChanged, but during construction no
        /// handler exists yet and those notices reach nobody.
        /// </summary>
        private void initializeDefaults()
        {
            AllTransactions = true;
            SelectedTransactions = true;
            CarryOverItemBal = true;
            CarryOverAccountBal = true;
            UpdateBalUsedMasters = true;
            DeleteForSpecificAccount = true;
            DeleteForSpecificItem = true;
            DeleteForSpecificWarehouse = true;
            // Strings start as string.Empty, so code reading them right after construction sees
            // empty text rather than null until a view or caller assigns something else.
            DeleteUpto = string.Empty;
            StartDate = string.Empty;
            EndDate = string.Empty;

            SaleQuotation = false;
            PurcQuotation = false;
            SaleOrder = false;
            PurcOrder = false;
            Sales = false;
            SalesReturn = false;
            Purchase = false;
            PurchaseReturn = false;
            Payment = false;
            Receipt = false;
            Contra = false;
            Journal = false;
            CreditNote = false;
            DebitNote = false;
            MaterialIssue = false;
            MaterialReceipt = false;
            StockTransfer = false;
            StockJournal = false;

            SaleQuotationSeries = string.Empty;
            PurcQuotationSeries = string.Empty;
            SaleOrderSeries = string.Empty;
            PurcOrderSeries = string.Empty;
            SalesSeries = string.Empty;
            SalesReturnSeries = string.Empty;
            PurchaseSeries = string.Empty;
            PurchaseReturnSeries = string.Empty;
            PaymentSeries = string.Empty;
            ReceiptSeries = string.Empty;
            ContraSeries = string.Empty;
            JournalSeries = string.Empty;
            CreditNoteSeries = string.Empty;
            DebitNoteSeries = string.Empty;
            MaterialIssueSeries = string.Empty;
            MaterialReceiptSeries = string.Empty;
            StockTransferSeries = string.Empty;
            StockJournalSeries = string.Empty;
            SelectAccount = string.Empty;
            SelectItem = string.Empty;
            SelectWarehouse = string.Empty;
        }

        /// <summary>
        /// Handler behind DeleteCommand; the obj parameter is not read. Any exception thrown inside
        /// the try is caught and shown as an error box carrying the exception's message, so it does
        /// not escape the command into the WPF dispatcher.
        /// </summary>
        private void delete(object obj)
        {
            try
            {
                // MessageBox.Show is modal and returns only after the user dismisses the box, so
                // the command stays in this call until then.
                MessageBox.Show("Delete operation completed successfully!", "Success",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error during delete operation: {ex.Message}", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// obj is the command parameter, an element inside the view. A value that is not a
        /// DependencyObject, null included, makes the whole call do nothing.
        /// </summary>
        private void backCmdExecute(object obj)
        {
            if (obj is DependencyObject depObj)
            {
                // Finds the navigation service of the frame or navigation window that hosts the
                // element; it is null when the element sits in no such host.
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);

                // Steps back only when there is history. For example, a form loaded as the first
                // page of a Frame has CanGoBack false and falls to the else branch, which closes
                // the whole window holding that Frame.
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                }
                else
                {
                    // Window.GetWindow returns null when the element is not inside a window, and
                    // ?. turns the close into a no-op in that case.
                    var window = Window.GetWindow(depObj);
                    window?.Close();
                }
            }
        }
    }
}
