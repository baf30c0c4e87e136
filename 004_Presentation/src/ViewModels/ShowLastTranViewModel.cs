/*
 * Backs a WPF screen that lists the latest sale or purchase transactions of one item. It runs in
 * one of two modes: a normal mode that can switch between the current party and all parties, and
 * between sales and purchases, or a validate mode that lists a party's recent vouchers so one can
 * be picked. A caller sets the public input properties and then calls Initialize, which picks
 * titles, row limits and button states, builds ColumnHeaders, raises OnColumnsChanged and loads
 * rows into Transactions. The two toggle commands flip shared flags (_changeCaption,
 * _captionForSalePurc, _voucherType) and reload. Closing goes through RequestClose when it has
 * subscribers, otherwise through WPF navigation or the owning window.
 */
using Domain.Users.Core;
using Domain.Users.Policies;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Property setters raise PropertyChanged with literal names, so a renamed property needs its
    /// string changed too or its bindings stop refreshing.
    /// </summary>
    public class ShowLastTranViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// True while rows are limited to the current party. executeShowParties reads it to choose
        /// the next mode and then flips it, and buildNormalModeColumns derives the party column
        /// width from it.
        /// </summary>
        private bool _changeCaption = true;
        /// <summary>
        /// When true, the next executeSalePurcTrans loads the opposite side, for example purchases
        /// on a sale screen. Initialize sets it only when some last-transaction permission holds,
        /// and each toggle inverts it.
        /// </summary>
        private bool _captionForSalePurc = false;
        /// <summary>
        /// Row limit passed to the service. Every place that sets it falls back to 5 when the
        /// configured count is zero or negative.
        /// </summary>
        private int _noOfTran = 0;
        /// <summary>
        /// Resolved from PartyName in Initialize and left at 0 when no party name is given. It
        /// feeds the multi-currency account check.
        /// </summary>
        private long _partyCode = 0;
        private long _itemCode = 0;
        /// <summary>
        /// Side chosen by the sale/purchase toggle. It stays 0 until executeSalePurcTrans sets it.
        /// </summary>
        private int _voucherType = 0;
        /// <summary>
        /// Voucher type passed to the most recent getRecordForItemTransactions call, or 0 before
        /// any load.
        /// </summary>
        private int _voucherType1 = 0;
        private bool _centerOkButton = false;

        private bool _showSalePurcButton = true;
        private bool _showPartiesButton = true;
        private bool _showStockInfo = true;
        /// <summary>
        /// These defaults suit a sale voucher; Initialize overwrites them when a permission or a
        /// purchase type applies.
        /// </summary>
        private string _salePurcButtonText = "Show Purchase Transactions";
        private string _partiesButtonText = "Show All Parties";
        private string _titleText = "Sales Transactions";
        private string _headingText = "";
        private string _heading1Text = "";
        private string _stockInfoText = "";
        private ObservableCollection<LastTranItem> _transactions;
        private LastTranItem _selectedTransaction;
        private string _stockQuantity;
        private string _stockWeight;
        private bool _partyColumnVisible = false;
        private bool _discountColumnVisible = false;
        private bool _mrpColumnVisible = false;
        private bool _isValidateMode = false;

        /// <summary>
        /// The services are created directly, but the dashboard repository comes from
        /// ServiceRegistry, so that interface must be registered before this view model is
        /// constructed.
        /// </summary>
        private readonly InvoiceService _invoiceService;
        private readonly AccountService _accountService;
        private readonly IDashboardRepository _dashboardRepository;

        /// <summary>
        /// Public inputs that the caller sets before Initialize. AccName and Party are also
        /// rewritten later by the party toggle.
        /// </summary>
        public string AccName { get; set; }
        /// <summary>
        /// When true, loadInitialData loads _voucherType instead of VchType. executeSalePurcTrans
        /// sets it.
        /// </summary>
        public bool ShowSalePurc { get; set; }
        /// <summary>
        /// Selects validate mode in Initialize. It decides which columns are built, which loader
        /// runs and what OK does.
        /// </summary>
        public bool IfSalePurcValidate { get; set; }
        public string VchSeriesName { get; set; }
        /// <summary>
        /// Date passed to the validate-mode query in place of VchDate.
        /// </summary>
        public DateTime RetVchDate { get; set; }
        /// <summary>
        /// Set by executeSalePurcTrans. When true, executeShowParties reloads with Party and the
        /// toggled type instead of mapping return types to their base type.
        /// </summary>
        public bool ToShow { get; set; }
        public string Party { get; set; }
        public string PartyName { get; set; }
        public string ItemName { get; set; }
        /// <summary>
        /// Narrowed to int and passed, together with SVM and SVP, to the repository price lookup in
        /// Initialize.
        /// </summary>
        public long MCCode { get; set; }
        public int VchType { get; set; }
        public DateTime VchDate { get; set; }
        public DateTime StockUpdationDate { get; set; }
        public long VoucherCode { get; set; }
        public int InputMode { get; set; }
        public string MainUnitName { get; set; }
        /// <summary>
        /// Stock valuation code shown in the price line only when CompSettings.SepSVMForItems is
        /// on; otherwise the company-wide method is shown.
        /// </summary>
        public int SVM { get; set; }
        public double SVP { get; set; }
        public bool VchSeriesDiscEnable { get; set; }
        public bool ShowMRP { get; set; }
        /// <summary>
        /// Voucher number to select once the validate list loads. It is matched after trimming and
        /// without regard to case.
        /// </summary>
        public string PreSelectVchNo { get; set; }
        /// <summary>
        /// Gives the type of the rows on screen: the last loaded type, or VchType before any load
        /// has run. No change notification is raised, so bindings see a new value only when they
        /// read it again.
        /// </summary>
        public int CurrentDisplayVchType
        {
            get
            {
                return _voucherType1 > 0 ? _voucherType1 : VchType;
            }
        }

        public bool ShowSalePurcButton
        {
            get { return _showSalePurcButton; }
            set { _showSalePurcButton = value; onPropertyChanged("ShowSalePurcButton"); }
        }

        public bool ShowPartiesButton
        {
            get { return _showPartiesButton; }
            set { _showPartiesButton = value; onPropertyChanged("ShowPartiesButton"); }
        }

        public bool ShowStockInfo
        {
            get { return _showStockInfo; }
            set { _showStockInfo = value; onPropertyChanged("ShowStockInfo"); }
        }

        public bool CenterOkButton
        {
            get { return _centerOkButton; }
            set { _centerOkButton = value; onPropertyChanged("CenterOkButton"); }
        }

        public string SalePurcButtonText
        {
            get { return _salePurcButtonText; }
            set { _salePurcButtonText = value; onPropertyChanged("SalePurcButtonText"); }
        }

        public string PartiesButtonText
        {
            get { return _partiesButtonText; }
            set { _partiesButtonText = value; onPropertyChanged("PartiesButtonText"); }
        }

        public string TitleText
        {
            get { return _titleText; }
            set { _titleText = value; onPropertyChanged("TitleText"); }
        }

        public string HeadingText
        {
            get { return _headingText; }
            set { _headingText = value; onPropertyChanged("HeadingText"); }
        }

        public string Heading1Text
        {
            get { return _heading1Text; }
            set { _heading1Text = value; onPropertyChanged("Heading1Text"); }
        }

        public string StockInfoText
        {
            get { return _stockInfoText; }
            set { _stockInfoText = value; onPropertyChanged("StockInfoText"); }
        }

        public ObservableCollection<LastTranItem> Transactions
        {
            get { return _transactions; }
            set { _transactions = value; onPropertyChanged("Transactions"); }
        }

        public LastTranItem SelectedTransaction
        {
            get { return _selectedTransaction; }
            set { _selectedTransaction = value; onPropertyChanged("SelectedTransaction"); }
        }

        public string StockQuantity
        {
            get { return _stockQuantity; }
            set { _stockQuantity = value; onPropertyChanged("StockQuantity"); }
        }

        public string StockWeight
        {
            get { return _stockWeight; }
            set { _stockWeight = value; onPropertyChanged("StockWeight"); }
        }

        /// <summary>
        /// Raised by SelectVoucher with the chosen row's voucher number, code and date.
        /// </summary>
        public event Action<string, long, DateTime> VoucherSelected;
        /// <summary>
        /// When this has subscribers, closing is left to them rather than to navigation or window
        /// handling.
        /// </summary>
        public event EventHandler RequestClose;

        public void CloseForm()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only rows with a positive VchCode are accepted; a null or zero-code row does nothing.
        /// The close request is raised after the selection, so handlers receive the voucher before
        /// the view is asked to close.
        /// </summary>
        public void SelectVoucher(LastTranItem item)
        {
            if (item != null && item.VchCode > 0)
            {
                VoucherSelected?.Invoke(item.VchNo, item.VchCode, item.VchDateValue);
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Rebuilt in place by buildColumnHeaders, keeping the same list instance. Consumers must
        /// therefore regenerate columns on OnColumnsChanged; no property change is raised for this
        /// list.
        /// </summary>
        public List<ReportHeaderDTO> ColumnHeaders { get; private set; }
        /// <summary>
        /// Raised after every rebuild of ColumnHeaders.
        /// </summary>
        public event Action OnColumnsChanged;

        /// <summary>
        /// Kept equal to !_changeCaption and assigned just after that flag changes.
        /// </summary>
        public bool PartyColumnVisible
        {
            get { return _partyColumnVisible; }
            set { _partyColumnVisible = value; onPropertyChanged("PartyColumnVisible"); }
        }

        public bool DiscountColumnVisible
        {
            get { return _discountColumnVisible; }
            set { _discountColumnVisible = value; onPropertyChanged("DiscountColumnVisible"); }
        }

        public bool MRPColumnVisible
        {
            get { return _mrpColumnVisible; }
            set { _mrpColumnVisible = value; onPropertyChanged("MRPColumnVisible"); }
        }

        /// <summary>
        /// Also raises IsNormalMode, because that property is derived from the same field and has
        /// no setter of its own.
        /// </summary>
        public bool IsValidateMode
        {
            get { return _isValidateMode; }
            set
            {
                _isValidateMode = value;
                onPropertyChanged("IsValidateMode");
                onPropertyChanged("IsNormalMode");
            }
        }

        public bool IsNormalMode
        {
            get { return !_isValidateMode; }
        }

        public TopBarMenuMasterViewModel TopMenu { get; set; }
        public ICommand CurrentCustomersCommand { get; private set; }
        public ICommand PurchaseTransactionsCommand { get; private set; }
        public ICommand OkCommand { get; private set; }

        /// <summary>
        /// Transactions and ColumnHeaders are created here so bindings never see null before
        /// Initialize. TopMenu is built here because Initialize later writes its title.
        /// </summary>
        public ShowLastTranViewModel()
        {
            Transactions = new ObservableCollection<LastTranItem>();
            ColumnHeaders = new List<ReportHeaderDTO>();

            _invoiceService = new InvoiceService();
            _accountService = new AccountService();
            _dashboardRepository = ServiceRegistry.Resolve<IDashboardRepository>();

            CurrentCustomersCommand = new RelayCommand(executeShowParties);
            PurchaseTransactionsCommand = new RelayCommand(executeSalePurcTrans);
            OkCommand = new RelayCommand(executeOk);

            initializeTopMenu();
        }

        /// <summary>
        /// Must run after the caller sets the input properties. It resolves codes, chooses the
        /// title and row limit from VchType, sets button and column flags, builds columns, fills
        /// the price line when allowed and only then loads rows, because the load uses _noOfTran
        /// and _partyCode set above.
        /// </summary>
        public void Initialize()
        {
            // Both codes stay 0 when their names are empty.
            if (!string.IsNullOrEmpty(PartyName))
            {
                _partyCode = CommonFnc.masterName2Code(PartyName, MasterConstants.ACC_MAST);
            }
            if (!string.IsNullOrEmpty(ItemName))
            {
                _itemCode = CommonFnc.masterName2Code(ItemName, MasterConstants.ITEM_MAST);
            }

            // Having no users at all counts as super user.
            bool bSuperUser = UserSession.userContext.profile.isSuperUser || UserSession.userContext.profile.noUserExists;
            // showLastTranForSales() returns something invocable, and the second pair of
            // parentheses evaluates it. Each permission is evaluated once per call.
            bool bSales = GeneralPermissionPolicy.showLastTranForSales()();
            bool bPurc = GeneralPermissionPolicy.showLastTranForPurchase()();
            // Value details are shown unless the user setting hides item values in reports.
            bool btoShowDetails = !UserSession.userContext.general.hideValOfItemsInReports;
            // Orders and quotations are grouped with their side, so they share its title and row
            // limit.
            bool isSale = VchType == VoucherConstants.SALE || VchType == VoucherConstants.SALE_RETURN || VchType == VoucherConstants.SALE_ORDER || VchType == VoucherConstants.SALE_QUOTATION;
            bool isPurc = VchType == VoucherConstants.PURCHASE || VchType == VoucherConstants.PURCHASE_RETURN || VchType == VoucherConstants.PURCHASE_ORDER || VchType == VoucherConstants.PURCHASE_QUOTATION;

            // Plain SALE and PURCHASE are checked first, although the wider groups cover them too.
            // A VchType in neither group keeps the default title and a limit of 0, which the next
            // check turns into 5.
            if (VchType == VoucherConstants.SALE)
            {
                TitleText = "Sales Transactions";
                _noOfTran = CompSettings.NoOfLastTranForSale;
            }
            else if (VchType == VoucherConstants.PURCHASE)
            {
                TitleText = "Purchase Transactions";
                _noOfTran = CompSettings.NoOfLastTranForPurc;
            }
            else if (isSale)
            {
                TitleText = "Sales Transactions";
                _noOfTran = CompSettings.NoOfLastTranForSale;
            }
            else if (isPurc)
            {
                TitleText = "Purchase Transactions";
                _noOfTran = CompSettings.NoOfLastTranForPurc;
            }

            if (_noOfTran <= 0)
            {
                _noOfTran = 5;
            }

            // With any permission, the switch button names the opposite side, and
            // _captionForSalePurc is set so the first toggle loads that side. Order and quotation
            // types keep the default button text.
            if (bSuperUser || bSales || bPurc)
            {
                if (VchType == VoucherConstants.SALE || VchType == VoucherConstants.SALE_RETURN)
                {
                    SalePurcButtonText = "Show Purchase Transactions";
                }
                else if (VchType == VoucherConstants.PURCHASE || VchType == VoucherConstants.PURCHASE_RETURN)
                {
                    SalePurcButtonText = "Show Sales Transactions";
                }

                _captionForSalePurc = true;
            }

            // Set before the branch so IsNormalMode bindings update together with the button
            // flags.
            IsValidateMode = IfSalePurcValidate;

            // Validate mode hides every action except OK, which is centered.
            if (IfSalePurcValidate)
            {
                ShowSalePurcButton = false;
                ShowPartiesButton = false;
                ShowStockInfo = false;
                CenterOkButton = true;
            }
            else
            {
                // A true value shows the switch button. A super user needs both company settings
                // on; any other user needs both permissions.
                bool bHideSalePurc = (bSuperUser && CompSettings.ShowLastTranForSale && CompSettings.ShowLastTranForPurc) ||
                                     (bSales && bPurc);
                ShowSalePurcButton = bHideSalePurc;
                ShowPartiesButton = true;
                ShowStockInfo = true;
                CenterOkButton = false;
                PartiesButtonText = "Show All Parties";
            }

            // The screen starts filtered to the current party, and _changeCaption true keeps the
            // party column hidden.
            Party = PartyName;
            AccName = PartyName;
            _changeCaption = true;

            HeadingText = "Party : " + PartyName;
            // Validate mode leaves the item heading untouched.
            if (!IfSalePurcValidate)
            {
                Heading1Text = "Item : " + ItemName;
            }

            PartyColumnVisible = !_changeCaption;
            // Discount columns need an item-wise discount type other than 3 and a voucher series
            // with discount enabled.
            DiscountColumnVisible = CompSettings.ItemWiseDiscountType != 3 && VchSeriesDiscEnable;
            MRPColumnVisible = ShowMRP && CompSettings.EnableMRPWiseStock;

            // Columns are built and announced before rows load, so the grid has its layout by the
            // time Transactions fills.
            buildColumnHeaders();
            OnColumnsChanged?.Invoke();

            TopMenu.TitleText = TitleText;

            // The price line appears only outside validate mode, for a super user or for a user
            // who may see values and has purchase permission.
            if (!IfSalePurcValidate && (bSuperUser || (btoShowDetails && bPurc)))
            {
                // The item and MC codes are narrowed to int for this call, and 0.0 is passed as
                // the final argument.
                double priceByMC = _dashboardRepository.getItemMCPrice(
                    (int)_itemCode, (int)MCCode, StockUpdationDate, SVM, SVP, 0.0);

                string stockValMethodStr;
                // With SepSVMForItems on and SVM 2, the label comes from stockValInt2Str(2). With
                // it off, the company StockValMethod is used whatever SVM holds.
                if (CompSettings.SepSVMForItems)
                {
                    stockValMethodStr = CommonFnc.stockValInt2Str(SVM);
                }
                else
                {
                    stockValMethodStr = CommonFnc.stockValInt2Str(CompSettings.StockValMethod);
                }

                // Builds text shaped like "Item Price : <symbol> <price> / <unit>  (<method>)".
                // The price goes through formatNum with CurDecimal and is then trimmed.
                StockQuantity = "Item Price : " + CompSettings.CurSymbol + " " +
                    CommonFnc.formatNum(priceByMC, 16, CompSettings.CurDecimal, true, true).Trim() + " / " +
                    MainUnitName + "  (" + stockValMethodStr + ")";
            }

            loadInitialData();
        }

        /// <summary>
        /// Chooses one of three loads: the validate list, the type picked by the sale/purchase
        /// toggle, or VchType with the two return types swapped for the literals 2 and 9. The grid
        /// is cleared first, so an empty result leaves no stale rows.
        /// </summary>
        private void loadInitialData()
        {
            clearGrid();

            if (IfSalePurcValidate)
            {
                getSalePurcListForRetValidate();
            }
            else if (ShowSalePurc)
            {
                getRecordForItemTransactions(AccName, VoucherCode, _voucherType);
            }
            else
            {
                int vType = VchType;
                if (VchType == VoucherConstants.PURCHASE_RETURN)
                {
                    vType = 2;
                }
                else if (VchType == VoucherConstants.SALE_RETURN)
                {
                    vType = 9;
                }
                getRecordForItemTransactions(AccName, VoucherCode, vType);
            }
        }

        #region Column Building

        /// <summary>
        /// Clears and refills the shared list. Every caller raises OnColumnsChanged afterwards.
        /// </summary>
        private void buildColumnHeaders()
        {
            ColumnHeaders.Clear();
            if (IfSalePurcValidate)
            {
                buildValidateModeColumns();
            }
            else
            {
                buildNormalModeColumns();
            }
        }

        /// <summary>
        /// The zero-width, collapsed VchCode and VchDateValue columns keep those fields in the
        /// column set without displaying them.
        /// </summary>
        private void buildValidateModeColumns()
        {
            addColumn("S.No.", 50, "Center", "SerialNumber");
            addColumn("Vch Date", 90, "Center", "VchDate");
            addColumn("Vch No.", 80, "Center", "VchNo");
            addColumn("Item Details", 200, "Left", "ItemDetails");
            addColumn("Qty.", 130, "Right", "Quantity");
            addColumn("Unit", 70, "Left", "Unit");
            addColumn("Price", 100, "Right", "Price");
            addColumn("Amount", 100, "Right", "Amount");
            addColumn("", 0, "Left", "VchCode", "Collapsed");
            addColumn("", 0, "Left", "VchDateValue", "Collapsed");
        }

        /// <summary>
        /// Permissions and settings are read again on every call, so a rebuild after a toggle
        /// reflects the current state. Optional columns shift the DisplayOrder of every column
        /// added after them.
        /// </summary>
        private void buildNormalModeColumns()
        {
            bool bSuperUser = UserSession.userContext.profile.isSuperUser || UserSession.userContext.profile.noUserExists;
            bool btoShowDetails = !UserSession.userContext.general.hideValOfItemsInReports;
            bool bShowFullDetails = bSuperUser || btoShowDetails;

            bool bDiscountVisible = CompSettings.ItemWiseDiscountType != 3 && VchSeriesDiscEnable;
            bool bMRPVisible = ShowMRP && CompSettings.EnableMRPWiseStock;
            // The currency column needs both the company multi-currency setting and multi-currency
            // enabled on the account resolved in Initialize.
            bool bMCEnabled = CompSettings.MultiCurrency && _accountService.ifMultiCurrencyEnableInAccMast(_partyCode);

            // For users barred from seeing values, price columns stay in the layout but collapse,
            // matching the price fields the loader leaves unset for them.
            string hideForLimited = bShowFullDetails ? "Visible" : "Collapsed";

            addColumn("S.N", 45, "Left", "SerialNumber");
            addColumn("Vch Date", 80, "Center", "VchDate");
            addColumn("Vch No.", 85, "Center", "VchNo");

            // This reads _changeCaption as it stands. executeShowParties rebuilds the columns
            // after it flips the flag, so the party column follows the mode being entered.
            double partyWidth = _changeCaption ? 0 : 150;
            addColumn("Party", partyWidth, "Left", "Party", partyWidth == 0 ? "Collapsed" : "Visible");

            addColumn("Qty.", 70, "Right", "Quantity");
            addColumn("Unit", 60, "Left", "Unit");

            if (bMCEnabled)
            {
                addColumn("Currency", 70, "Center", "Currency");
            }

            if (bMRPVisible)
            {
                addColumn("MRP", 80, "Right", "MRP", hideForLimited);
            }

            addColumn("List Price", 80, "Right", "ListPrice", hideForLimited);

            if (bDiscountVisible)
            {
                addColumn("Disc. Basis", 80, "Right", "DiscountBasis", hideForLimited);
                addColumn("Disc. Amt./Unit", 90, "Right", "DiscountAmount", hideForLimited);
            }

            addColumn("Nett. Price", 80, "Right", "NetPrice", hideForLimited);
            addColumn("Efft. Price", 80, "Right", "EffectivePrice", hideForLimited);
            addColumn("VchCode", 0, "Left", "VchCode", "Collapsed");
        }

        /// <summary>
        /// DisplayOrder is the count before adding, so orders run 0, 1, 2 and on in call order.
        /// Every column allows sorting.
        /// </summary>
        private void addColumn(string caption, double width, string align, string binding, string visibility = "Visible")
        {
            ColumnHeaders.Add(new ReportHeaderDTO
            {
                Caption = caption,
                Width = width,
                Alignment = align,
                BindingPath = binding,
                Visibility = visibility,
                DisplayOrder = ColumnHeaders.Count,
                CanUserSort = true
            });
        }

        #endregion

        #region Command Execution

        /// <summary>
        /// Switches between rows for the current party and rows for all parties. It resets the row
        /// limit, clears the grid, updates the headings and button text for the mode being entered
        /// and reloads. It then flips _changeCaption and rebuilds columns, so the party column
        /// shows only in all-parties mode.
        /// </summary>
        private void executeShowParties(object parameter)
        {
            bool bSuperUser = UserSession.userContext.profile.isSuperUser || UserSession.userContext.profile.noUserExists;
            bool bSales = GeneralPermissionPolicy.showLastTranForSales()();
            bool bPurc = GeneralPermissionPolicy.showLastTranForPurchase()();

            // _voucherType is checked first, so an earlier sale/purchase toggle decides the limit;
            // otherwise the screen's own type does. Order and quotation types keep the current
            // limit.
            if (_voucherType == VoucherConstants.SALE || VchType == VoucherConstants.SALE || VchType == VoucherConstants.SALE_RETURN)
            {
                _noOfTran = CompSettings.NoOfLastTranForSale;
            }
            else if (_voucherType == VoucherConstants.PURCHASE || VchType == VoucherConstants.PURCHASE || VchType == VoucherConstants.PURCHASE_RETURN)
            {
                _noOfTran = CompSettings.NoOfLastTranForPurc;
            }

            if (_noOfTran <= 0)
            {
                _noOfTran = 5;
            }

            clearGrid();

            // _changeCaption true means one party is shown now, so this click moves to all parties
            // with an empty party name.
            if (_changeCaption)
            {
                Party = "";
                AccName = "";
                HeadingText = "All Parties";
            }
            else
            {
                Party = PartyName;
                AccName = PartyName;
                HeadingText = "Party : " + PartyName;
            }

            // After a sale/purchase toggle, a super user or a holder of both permissions reloads
            // with the toggled type; other users reload with VchType.
            if (ToShow)
            {
                if (_changeCaption)
                {
                    PartiesButtonText = "Show Current Party";
                }
                else
                {
                    PartiesButtonText = "Show All Parties";
                }

                if (bSuperUser)
                {
                    getRecordForItemTransactions(Party, VoucherCode, _voucherType);
                }
                else if (bSales && bPurc)
                {
                    getRecordForItemTransactions(Party, VoucherCode, _voucherType);
                }
                else
                {
                    getRecordForItemTransactions(Party, VoucherCode, VchType);
                }
            }
            else
            {
                // Without a toggle, return types are mapped to the plain SALE or PURCHASE
                // constants before loading. For example, a PURCHASE_RETURN screen switching to all
                // parties loads PURCHASE rows with an empty party name.
                if (_changeCaption)
                {
                    PartiesButtonText = "Show Current Party";
                    getRecordForItemTransactions("", VoucherCode, VchType == VoucherConstants.PURCHASE_RETURN ? VoucherConstants.PURCHASE : VchType == VoucherConstants.SALE_RETURN ? VoucherConstants.SALE : VchType);
                    AccName = "";
                }
                else
                {
                    PartiesButtonText = "Show All Parties";
                    getRecordForItemTransactions(PartyName, VoucherCode, VchType == VoucherConstants.PURCHASE_RETURN ? VoucherConstants.PURCHASE : VchType == VoucherConstants.SALE_RETURN ? VoucherConstants.SALE : VchType);
                    AccName = PartyName;
                }
            }

            // Flipped only after loading, because both branches above read the old value.
            _changeCaption = !_changeCaption;
            PartyColumnVisible = !_changeCaption;

            buildColumnHeaders();
            OnColumnsChanged?.Invoke();
        }

        /// <summary>
        /// Switches the list between the screen's own side and the opposite side. It sets
        /// ShowSalePurc and ToShow so later loads and the party toggle use _voucherType, picks that
        /// type from _captionForSalePurc and updates titles when allowed. It then resets the row
        /// limit, rebuilds columns, reloads and inverts _captionForSalePurc so the next click goes
        /// back.
        /// </summary>
        private void executeSalePurcTrans(object parameter)
        {
            bool bSuperUser = UserSession.userContext.profile.isSuperUser || UserSession.userContext.profile.noUserExists;
            bool bSales = GeneralPermissionPolicy.showLastTranForSales()();
            bool bPurc = GeneralPermissionPolicy.showLastTranForPurchase()();

            ShowSalePurc = true;
            ToShow = true;

            bool isSale = VchType == VoucherConstants.SALE || VchType == VoucherConstants.SALE_RETURN || VchType == VoucherConstants.SALE_ORDER || VchType == VoucherConstants.SALE_QUOTATION;
            bool isPurc = VchType == VoucherConstants.PURCHASE || VchType == VoucherConstants.PURCHASE_RETURN || VchType == VoucherConstants.PURCHASE_ORDER || VchType == VoucherConstants.PURCHASE_QUOTATION;

            // On a SALE_ORDER screen with the flag true, _voucherType becomes PURCHASE; on the
            // next click the flag is false and it returns to SALE. A VchType in neither group
            // leaves _voucherType unchanged.
            if (_captionForSalePurc)
            {
                if (isSale)
                {
                    _voucherType = VoucherConstants.PURCHASE;
                }
                else if (isPurc)
                {
                    _voucherType = VoucherConstants.SALE;
                }
            }
            else
            {
                if (isSale)
                {
                    _voucherType = VoucherConstants.SALE;
                }
                else if (isPurc)
                {
                    _voucherType = VoucherConstants.PURCHASE;
                }
            }

            // Titles change only for super users or holders of both permissions, and only when a
            // company setting enables last transactions on either side.
            if (bSuperUser || (bSales && bPurc))
            {
                bool bToChngCap = false;
                string salePurcTitle = "";
                string salePurcButton = "";

                // Order and quotation types match none of these pairs, yet bToChngCap is still
                // set, so the title and button text become empty strings for them.
                if (CompSettings.ShowLastTranForSale || CompSettings.ShowLastTranForPurc)
                {
                    if ((VchType == VoucherConstants.SALE || VchType == VoucherConstants.SALE_RETURN) && _voucherType == VoucherConstants.PURCHASE)
                    {
                        salePurcTitle = "Purchase Transactions";
                        salePurcButton = "Show Sales Transactions";
                    }
                    else if ((VchType == VoucherConstants.PURCHASE || VchType == VoucherConstants.PURCHASE_RETURN) && _voucherType == VoucherConstants.PURCHASE)
                    {
                        salePurcTitle = "Purchase Transactions";
                        salePurcButton = "Show Sales Transactions";
                    }
                    else if ((VchType == VoucherConstants.PURCHASE || VchType == VoucherConstants.PURCHASE_RETURN) && _voucherType == VoucherConstants.SALE)
                    {
                        salePurcTitle = "Sales Transactions";
                        salePurcButton = "Show Purchase Transactions";
                    }
                    else if ((VchType == VoucherConstants.SALE || VchType == VoucherConstants.SALE_RETURN) && _voucherType == VoucherConstants.SALE)
                    {
                        salePurcTitle = "Sales Transactions";
                        salePurcButton = "Show Purchase Transactions";
                    }
                    bToChngCap = true;
                }

                if (bToChngCap)
                {
                    TitleText = salePurcTitle;
                    SalePurcButtonText = salePurcButton;
                    TopMenu.TitleText = TitleText;
                }
            }

            if (_voucherType == VoucherConstants.SALE)
            {
                _noOfTran = CompSettings.NoOfLastTranForSale;
            }
            else if (_voucherType == VoucherConstants.PURCHASE)
            {
                _noOfTran = CompSettings.NoOfLastTranForPurc;
            }

            if (_noOfTran <= 0)
            {
                _noOfTran = 5;
            }

            buildColumnHeaders();
            OnColumnsChanged?.Invoke();

            clearGrid();

            // A super user loads the toggled type directly. Other users load only through
            // _voucherType1, which still holds the previous load's type at this point. A previous
            // type of 2, 10, 13 or 27 loads 9 when sales are allowed, and one of 9, 3, 12 or 26
            // loads 2 when purchases are allowed. Any other case leaves the grid empty.
            if (bSuperUser)
            {
                getRecordForItemTransactions(Party, VoucherCode, _voucherType);
            }
            else
            {
                if (_voucherType1 == 2 || _voucherType1 == 10 || _voucherType1 == 13 || _voucherType1 == 27)
                {
                    if (bSales)
                    {
                        getRecordForItemTransactions(Party, VoucherCode, 9);
                    }
                }
                else if (_voucherType1 == 9 || _voucherType1 == 3 || _voucherType1 == 12 || _voucherType1 == 26)
                {
                    if (bPurc)
                    {
                        getRecordForItemTransactions(Party, VoucherCode, 2);
                    }
                }
            }

            _captionForSalePurc = !_captionForSalePurc;
        }

        /// <summary>
        /// In validate mode, OK picks the selected row when its code is positive and otherwise just
        /// closes. In normal mode the parameter must be a DependencyObject, which is used to find
        /// the navigation service or window; any other parameter does nothing.
        /// </summary>
        private void executeOk(object parameter)
        {
            if (IfSalePurcValidate)
            {
                if (SelectedTransaction != null && SelectedTransaction.VchCode > 0)
                {
                    SelectVoucher(SelectedTransaction);
                }
                else
                {
                    CloseForm();
                }
            }
            else
            {
                DependencyObject depObj = parameter as DependencyObject;
                if (depObj != null)
                {
                    closeForm(depObj);
                }
            }
        }

        #endregion

        #region Data Loading

        private void clearGrid()
        {
            Transactions.Clear();
        }

        /// <summary>
        /// Queries the service for the item's last transactions and maps each one to a display row.
        /// vchType is recorded in _voucherType1 first, so CurrentDisplayVchType and the next toggle
        /// see it even when no rows come back. Permission and setting checks run once per call;
        /// only the formatting varies per row.
        /// </summary>
        private void getRecordForItemTransactions(string partyName, long vchCode, int vchType)
        {
            _voucherType1 = vchType;

            List<ItemLastTransactions> listTransactions = _invoiceService.getItemLastTransactionsForSalePurc(
                partyName, ItemName, vchType, _noOfTran, VchDate, vchCode, InputMode);

            // Cleared here as well, so a direct call never appends to earlier rows.
            Transactions.Clear();

            if (listTransactions == null || listTransactions.Count == 0)
            {
                return;
            }

            bool bSuperUser = UserSession.userContext.profile.isSuperUser || UserSession.userContext.profile.noUserExists;
            bool btoShowDetails = !UserSession.userContext.general.hideValOfItemsInReports;
            bool bShowFullDetails = bSuperUser || btoShowDetails;

            bool bMCEnabled = CompSettings.MultiCurrency && _accountService.ifMultiCurrencyEnableInAccMast(_partyCode);
            bool bDiscountVisible = CompSettings.ItemWiseDiscountType != 3 && VchSeriesDiscEnable;

            int serialNumber = 0;

            foreach (ItemLastTransactions item in listTransactions)
            {
                // Serial numbers start at 1 and follow the service's order.
                serialNumber++;

                LastTranItem lastTranItem = new LastTranItem();
                lastTranItem.SerialNumber = serialNumber;
                lastTranItem.VchDate = CommonFnc.formatDate(item.VchDate, false);
                lastTranItem.VchDateValue = item.VchDate;
                lastTranItem.VchNo = item.VchNo?.Trim() ?? "";
                lastTranItem.Party = item.PartyName?.Trim() ?? "";

                string qty;
                // With free quantity enabled, the service's preformatted text is shown instead of
                // Qty.
                if (CompSettings.EnableFreeQty)
                {
                    qty = item.FreeQtyStr ?? "";
                }
                else
                {
                    qty = CommonFnc.formatNum(item.Qty, 16, CompSettings.QtyDecimal, true, true);
                }
                lastTranItem.Quantity = qty;
                lastTranItem.Unit = item.MainUnit?.Trim() ?? "";

                // Currency is filled only when multi-currency applies. Rows in the base currency
                // (AltCurCode 0) show the company symbol.
                if (bMCEnabled)
                {
                    if (item.AltCurCode != 0)
                    {
                        lastTranItem.Currency = item.CurSymbol?.Trim() ?? "";
                    }
                    else
                    {
                        lastTranItem.Currency = CompSettings.CurSymbol ?? "";
                    }
                }

                // Users barred from seeing values get rows with no price fields set, matching the
                // collapsed columns.
                if (bShowFullDetails)
                {
                    if (ShowMRP && CompSettings.EnableMRPWiseStock)
                    {
                        lastTranItem.MRP = CommonFnc.formatNum(item.MRP, 16, CompSettings.CurDecimal, false, true);
                    }

                    double listPrice = item.ListPrice;
                    // Foreign-currency values are divided by the conversion rate, with CurDecimal
                    // passed to divideNum; for example, a list price of 800 at a rate of 80 shows
                    // as 10. The same conversion is repeated for discount, net and effective
                    // price.
                    if (bMCEnabled && item.AltCurCode != 0)
                    {
                        listPrice = CommonFnc.divideNum(item.ListPrice, item.CurConRate, CompSettings.CurDecimal);
                    }
                    lastTranItem.ListPrice = CommonFnc.formatNum(listPrice, 16, CompSettings.CurDecimal, false, true);

                    if (bDiscountVisible)
                    {
                        int discBasisType = item.DiscBasisType;
                        string discountBasis = "";

                        // With DiscType 0, a percent basis (DiscBasisType 1) appends " %" to the
                        // whole compound string; any other basis shows the string unchanged.
                        if (item.DiscType == 0)
                        {
                            if (discBasisType == 1)
                            {
                                discountBasis = item.CompoundDisc + " %";
                            }
                            else
                            {
                                discountBasis = item.CompoundDisc ?? "";
                            }
                        }
                        else if (item.DiscType == 1)
                        {
                            // Each '+'-separated part gets a percent sign, and the last two
                            // characters of the joined text are removed. For example, "10+5"
                            // builds "10% + 5% + " and becomes "10% + 5% ". Blank parts are
                            // skipped, and an all-blank string leaves the basis empty.
                            if (discBasisType == 1)
                            {
                                string compDisc = item.CompoundDisc ?? "";
                                if (!string.IsNullOrWhiteSpace(compDisc))
                                {
                                    string[] discParts = compDisc.Split('+');
                                    string formattedDisc = "";
                                    foreach (string part in discParts)
                                    {
                                        if (!string.IsNullOrWhiteSpace(part))
                                        {
                                            formattedDisc += part.Trim() + "% + ";
                                        }
                                    }
                                    if (formattedDisc.Length >= 2)
                                    {
                                        discountBasis = formattedDisc.Substring(0, formattedDisc.Length - 2);
                                    }
                                }
                            }
                            else
                            {
                                discountBasis = item.CompoundDisc ?? "";
                            }
                        }
                        else if (item.DiscType == 2)
                        {
                            discountBasis = item.CompoundDisc ?? "";
                        }

                        // A DiscType outside 0 to 2 reaches this line with an empty basis.
                        lastTranItem.DiscountBasis = discountBasis;

                        // The amount column always comes from DiscBasis, whatever the basis text
                        // shows.
                        double discAmount = item.DiscBasis;
                        if (bMCEnabled && item.AltCurCode != 0)
                        {
                            discAmount = CommonFnc.divideNum(item.DiscBasis, item.CurConRate, CompSettings.CurDecimal);
                        }
                        lastTranItem.DiscountAmount = CommonFnc.formatNum(discAmount, 16, CompSettings.CurDecimal, false, true);
                    }

                    double netPrice = item.NettPrice;
                    if (bMCEnabled && item.AltCurCode != 0)
                    {
                        netPrice = CommonFnc.divideNum(item.NettPrice, item.CurConRate, CompSettings.CurDecimal);
                    }
                    lastTranItem.NetPrice = CommonFnc.formatNum(netPrice, 16, CompSettings.CurDecimal, false, true);

                    double effPrice = item.EffectivePrice;
                    if (bMCEnabled && item.AltCurCode != 0)
                    {
                        effPrice = CommonFnc.divideNum(item.EffectivePrice, item.CurConRate, CompSettings.CurDecimal);
                    }
                    lastTranItem.EffectivePrice = CommonFnc.formatNum(effPrice, 16, CompSettings.CurDecimal, false, true);
                }

                // VchCode is set on every row, including rows for limited users, because
                // SelectVoucher depends on it.
                lastTranItem.VchCode = item.VchCode;

                Transactions.Add(lastTranItem);
            }
        }

        /// <summary>
        /// Fills the validate list with up to 100 of the party's rows of type VchType. It passes
        /// RetVchDate as the date, an empty item name, and 0 for both the voucher code and the
        /// input mode.
        /// </summary>
        private void getSalePurcListForRetValidate()
        {
            Transactions.Clear();

            List<ItemLastTransactions> listTransactions = _invoiceService.getItemLastTransactionsForSalePurc(
                PartyName, "", VchType, 100, RetVchDate, 0, 0);

            if (listTransactions == null || listTransactions.Count == 0)
            {
                return;
            }

            int serialNumber = 0;

            foreach (ItemLastTransactions item in listTransactions)
            {
                serialNumber++;

                // Amount is computed here as quantity times net price; for example, 3 at 12.50
                // gives 37.5 before formatting.
                double amount = item.Qty * item.NettPrice;

                LastTranItem lastTranItem = new LastTranItem
                {
                    SerialNumber = serialNumber,
                    VchDate = CommonFnc.formatDate(item.VchDate, false),
                    VchDateValue = item.VchDate,
                    VchNo = item.VchNo?.Trim() ?? "",
                    ItemDetails = item.ItemName?.Trim() ?? "",
                    Quantity = CommonFnc.formatNum(item.Qty, 16, CompSettings.QtyDecimal, false, false),
                    Unit = item.MainUnit?.Trim() ?? "",
                    Price = CommonFnc.formatNum(item.NettPrice, 16, CompSettings.CurDecimal, false, false),
                    Amount = CommonFnc.formatNum(amount, 16, CompSettings.CurDecimal, false, false),
                    VchCode = item.VchCode
                };

                Transactions.Add(lastTranItem);
            }

            // The first row whose trimmed voucher number matches without regard to case becomes
            // SelectedTransaction, so OK can confirm it directly. With no match, the selection is
            // left as it was.
            if (!string.IsNullOrWhiteSpace(PreSelectVchNo))
            {
                string preVch = PreSelectVchNo.Trim();
                foreach (LastTranItem item in Transactions)
                {
                    if (string.Equals(item.VchNo?.Trim(), preVch, StringComparison.OrdinalIgnoreCase))
                    {
                        SelectedTransaction = item;
                        break;
                    }
                }
            }
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Prefers RequestClose subscribers. Otherwise it goes back when the element sits in a
        /// navigation host with history, and failing that closes its window; if no window is found,
        /// nothing happens.
        /// </summary>
        private void closeForm(DependencyObject depObj)
        {
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
            else
            {
                NavigationService ns = NavigationService.GetNavigationService(depObj);
                if (ns != null && ns.CanGoBack)
                {
                    ns.GoBack();
                }
                else
                {
                    Window wnd = Window.GetWindow(depObj);
                    if (wnd != null)
                    {
                        wnd.Close();
                    }
                }
            }
        }

        #endregion

        #region Top Menu

        /// <summary>
        /// Only the title, back command and icon sources are set here. Initialize and the
        /// sale/purchase toggle later replace the title.
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new TopBarMenuMasterViewModel();
            TopMenu.TitleText = "Last Transaction Details";
            TopMenu.BackCommand = new RelayCommand(executeBackCommand);
            TopMenu.BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png");
            TopMenu.StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png");
            TopMenu.SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png");
            TopMenu.Export1Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png");
            TopMenu.Export2Source = ImageLoader.LoadImage("Assets/Icons/Blue_Color_Icons/printer.png");
            TopMenu.Export3Source = ImageLoader.LoadImage("Assets/Icons/Green_Color_Icons/download.png");
        }

        /// <summary>
        /// Shares closeForm with OK in normal mode, so it too needs a DependencyObject parameter.
        /// </summary>
        private void executeBackCommand(object obj)
        {
            DependencyObject depObj = obj as DependencyObject;
            if (depObj != null)
            {
                closeForm(depObj);
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the name when it is omitted, but every setter here passes the
        /// name explicitly.
        /// </summary>
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
