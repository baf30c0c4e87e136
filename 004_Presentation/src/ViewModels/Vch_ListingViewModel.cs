using Controller;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Registry;
using Controller.Services;
using Controller.Interfaces;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Interfaces;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class Vch_ListingViewModel : ViewModelBase
    {
        /// <summary>
        /// Read and reset by the next reloadData that gets past the gate, so the flag hides the
        /// full-screen loader and progress bar for exactly one load. ActiveFilter, the search
        /// debounce tick and RunSearch set it, so tab switches and typing refresh the grid without
        /// the overlay.
        /// </summary>
        public bool SuppressNextReloadProgress { get; set; } = false;
        #region Navigation Logic
        /// <summary>
        /// Looked up by voucher type in the constructor and fetched again in
        /// completeInitialization. The labels, column sets, tab list, report id and section of the
        /// screen are read from it.
        /// </summary>
        private Vch_ListingConfig? _config;

        /// <summary>
        /// Voucher-wise rows loaded so far, in query order. The load and paging methods attach
        /// Row_PropertyChanged to each row as they add it, and the first-page loaders clear this
        /// collection before refilling it.
        /// </summary>
        private readonly ObservableCollection<VoucherRowItem> _allInvoices;
        /// <summary>
        /// Item-wise rows loaded so far, with invoice-level columns blanked on every row after the
        /// first of a voucher. The collection stays filled when the view switches back, so
        /// switchView queries it only while it is empty.
        /// </summary>
        private readonly ObservableCollection<VoucherRowItem> _allItemWiseInvoices;
        /// <summary>
        /// The collection the grid binds to. applyFilters replaces it through the FilteredInvoices
        /// setter, while appendPageRows and applyGroupedSorting change it in place.
        /// </summary>
        private ObservableCollection<VoucherRowItem> _filteredInvoices;
        /// <summary>
        /// The status value that the last reloadData sent to the query, or null. isDbStatusApplied
        /// compares it with the current tab to tell whether _allInvoices is already narrowed by
        /// status.
        /// </summary>
        private string? _loadedStatusFilter;
        private DateTime? _filterFrom;
        private DateTime? _filterTo;
        private decimal _totalAmount;
        private decimal _totalBalance;
        private int _totalRows;
        private int _selectedCount;
        private int _allCount;
        private int _overdueCount;
        private int _pendingCount;
        private int _clearedCount;
        private int _holdCount;
        private int _partialCount;
        private bool _isHeaderUpdating;
        private readonly Controller.Services.VchListingService _vchService;
        private long? _vlMastSeriesGrpCode;
        private string? _vlMastSeriesGrpName;
        private long? _vlVchSeriesGrpCode;
        private string? _vlVchSeriesGrpName;
        private long? _vlVchSeriesCode;
        private string? _vlVchSeriesName;
        private long? _vlBranchCode;
        private string? _vlBranchName;
        private bool _isChallanMode;
        /// <summary>
        /// The transaction-type list passed to the voucher-wise, item-wise and totals queries. It
        /// is built only for voucher types 11 and 4 and stays null, meaning no narrowing, for every
        /// other type.
        /// </summary>
        private List<int>? _tranTypeFilter;
        /// <summary>
        /// When set, the next completed reloadData raises FocusFirstRowRequested and clears the
        /// flag. A pending highlight request takes its place and clears it too.
        /// </summary>
        private bool _focusFirstRowAfterLoad;
        private string _activeFilter = "All";
        private string _searchTerm = string.Empty;
        private string _dateFilterLabel = "Last 30 Days";
        /// <summary>
        /// While true, FilterFrom and FilterTo only store their value and trigger neither a reload
        /// nor a local filter, so both dates can be set without a load in between.
        /// </summary>
        private bool _isInitializing = true;
        private string _totalAmountFormatted = string.Empty;
        private string _totalBalanceFormatted = string.Empty;
        /// <summary>
        /// Column visibility reported through UpdateTotalLabel1Visibility and
        /// UpdateTotalLabel2Visibility. The ShowTotalLabel getters hide a total when its flag is
        /// false, except in the cases ShowTotalLabel2 returns early.
        /// </summary>
        private bool _totalAmountColumnVisible = true;
        private bool _totalBalanceColumnVisible = true;
        /// <summary>
        /// Lets one reloadData body run at a time. Later calls wait asynchronously at WaitAsync
        /// instead of running their queries in parallel and interleaving writes to the shared
        /// collections and counters.
        /// </summary>
        private readonly SemaphoreSlim _reloadGate = new SemaphoreSlim(1, 1);
        /// <summary>
        /// -1 means not yet resolved. subUserForcedMsg stores the resolved value, and any value of
        /// zero or more is kept for the life of the view model.
        /// </summary>
        private long _cachedForcedMsg = -1;

        private bool _isPopupOpen;
        /// <summary>
        /// Bound by the view to show the in-view popup host. OpenPopup and ClosePopup keep it in
        /// step with CurrentPopupPage.
        /// </summary>
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set { _isPopupOpen = value; OnPropertyChanged(nameof(IsPopupOpen)); }
        }

        private object? _currentPopupPage;
        public object? CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; OnPropertyChanged(nameof(CurrentPopupPage)); }
        }

        /// <summary>
        /// The callback for the popup that is currently open. OpenPopup overwrites it without
        /// running the earlier one, and ClosePopup runs it once.
        /// </summary>
        private Action? _onPopupClosed;

        /// <summary>
        /// The callback is stored before the page is shown, so a close raised while the popup is
        /// opening still finds it.
        /// </summary>
        public void OpenPopup(object page, Action? onClose = null)
        {
            _onPopupClosed = onClose;
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        /// <summary>
        /// Clears the stored callback before invoking it. A callback that opens a new popup can
        /// then register its own callback without it being wiped, and a second ClosePopup call does
        /// not run the first callback again.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
            var onClose = _onPopupClosed;
            _onPopupClosed = null;
            onClose?.Invoke();
        }

        /// <summary>
        /// Shows a page in the in-view popup and holds the caller until the popup closes, then
        /// returns what getResult read at close time. The wait is a nested dispatcher frame, so
        /// bindings, input and the popup's own commands keep running on the UI thread while the
        /// caller is parked inside PushFrame.
        /// </summary>
        public TResult OpenPopupModal<TResult>(object page, Func<TResult> getResult)
        {
            TResult result = default!;

            var frame = new System.Windows.Threading.DispatcherFrame();
            // Limits getResult to a single call for this popup.
            bool resultCaptured = false;

            // The close callback reads the result while the popup's view model still holds the
            // user's input, and then asks the nested frame to end.
            OpenPopup(page, onClose: () =>
            {
                if (!resultCaptured)
                {
                    result = getResult();
                    resultCaptured = true;
                }

                // The frame is ended at Background priority, so work of higher priority that the
                // close has already queued, such as re-rendering without the popup, runs before
                // PushFrame returns to the caller.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
                {
                    frame.Continue = false;
                }), System.Windows.Threading.DispatcherPriority.Background);
            });

            // An empty synchronous Invoke at Render priority lets work already queued at Render
            // priority or higher run, so the popup page is laid out and drawn before the nested
            // frame starts.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Render, (Action)(() => { }));

            // Runs a nested message loop until the close callback sets frame.Continue to false.
            // The code after this line runs only once the popup has closed.
            System.Windows.Threading.Dispatcher.PushFrame(frame);

            return result;
        }

        /// <summary>
        /// Raised by CreateVoucherCommand. The view decides what opening a new voucher means.
        /// </summary>
        public event Action? CreateVoucherRequested;

        /// <summary>
        /// Maps a voucher type to its menu node key. The challan flag picks a different key for the
        /// two material types, and any type not listed gets null.
        /// </summary>
        private static string? listingNodeCode(int vchType, bool isChallanMode)
        {
            switch (vchType)
            {
                case VoucherConstants.SALE:
                    return "M02-01";
                case VoucherConstants.SALE_RETURN:
                    return "M02-02";
                case VoucherConstants.SALE_QUOTATION:
                    return "M02-03";
                case VoucherConstants.SALE_ORDER:
                    return "M02-04";
                case VoucherConstants.MATERIAL_ISSUE:
                    return isChallanMode ? "M02-05" : "M08-01";
                case VoucherConstants.PURCHASE:
                    return "M03-01";
                case VoucherConstants.PURCHASE_RETURN:
                    return "M03-02";
                case VoucherConstants.PURCHASE_QUOTATION:
                    return "M03-03";
                case VoucherConstants.PURCHASE_ORDER:
                    return "M03-04";
                case VoucherConstants.MATERIAL_RECEIPT:
                    return isChallanMode ? "M03-05" : "M08-02";
                case VoucherConstants.PURCHASE_INDENT:
                    return "M10-05";
                case VoucherConstants.STOCK_TRANSFER:
                    return "M08-03";
                case VoucherConstants.STOCK_JOURNAL:
                    return "M08-04";
                case VoucherConstants.RECEIPT:
                    return "M06-02";
                case VoucherConstants.PAYMENT:
                    return "M06-03";
                case VoucherConstants.JOURNAL:
                    return "M10-01";
                case VoucherConstants.CONTRA:
                    return "M10-02";
                case VoucherConstants.DR_NOTE:
                    return "M10-03";
                case VoucherConstants.CR_NOTE:
                    return "M10-04";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds the listing for one voucher type without loading data; loading starts in
        /// completeInitialization. The order of statements matters: the config must exist before
        /// initializeTopMenu reads VoucherType, and the commands must exist before the menu copies
        /// them.
        /// </summary>
        public Vch_ListingViewModel(int voucherType = 9, bool isChallanMode = false)
        {
            _isChallanMode = isChallanMode;
            // An unknown type leaves FavoritesService.CurrentNodeKey as it was. A known type sets
            // it to the node key with an -L suffix.
            string? nodeCode = listingNodeCode(voucherType, isChallanMode);
            if (nodeCode != null)
            {
                FavoritesService.CurrentNodeKey = nodeCode + "-L";
            }

            // Only voucher types 11 and 4 narrow by transaction type, with a different list in
            // challan mode. The lists are passed to the queries exactly as written here.
            if (voucherType == 11 || voucherType == 4)
            {
                _tranTypeFilter = _isChallanMode
                    ? new List<int> { 3, 4, 5 }
                    : new List<int> { 0, 2 };
            }

            _vchService = new Controller.Services.VchListingService();
            _config = Vch_ListingConfig.getConfig(voucherType);
            _dateFilterLabel = _config?.DateFilterLabel ?? "Last 30 Days";

            // Voucher types 5 and 8 open in the item-wise view. This writes the field directly,
            // because the CurrentViewType setter would rebuild the filtered list from collections
            // that are not created until further down.
            if (voucherType == 5 || voucherType == 8)
            {
                _currentViewType = ViewType.ItemWise;
            }

            // Every command is created before initializeTopMenu at the end, because the menu
            // copies CreateVoucherCommand and Export3Command at that point. A command assigned
            // later would not reach the menu.
            CreateVoucherCommand = new RelayCommand(_ => CreateVoucherRequested?.Invoke());
            MenuActionCommand = new RelayCommand(ExecuteMenuAction);
            BulkDeleteCommand = new RelayCommand(_ => BulkDeleteVouchers());
            BulkPrintCommand = new RelayCommand(_ => BulkPrintVouchers());
            BulkEmailCommand = new RelayCommand(_ => BulkEmailVouchers());
            Export3Command = new RelayCommand(_ => ExportListRequested?.Invoke());

            // Sets the default date range while the row collections are still null. The
            // _isInitializing guard inside keeps the FilterFrom and FilterTo setters from calling
            // applyFilters, which would read those null collections.
            setDefaultFinancialYearDates();

            _allInvoices = new ObservableCollection<VoucherRowItem>();
            _allItemWiseInvoices = new ObservableCollection<VoucherRowItem>();
            _filteredInvoices = new ObservableCollection<VoucherRowItem>();

            initializeTopMenu();
        }

        /// <summary>
        /// Handles the row context menu. The parameter must be a Tuple of an action name and a
        /// VoucherRowItem, otherwise nothing happens, and an action name that is not listed is
        /// ignored.
        /// </summary>
        private void ExecuteMenuAction(object parameter)
        {
            if (parameter is Tuple<string, object> tuple)
            {
                string actionName = tuple.Item1;
                var voucher = tuple.Item2 as VoucherRowItem;
                if (string.IsNullOrEmpty(actionName) || voucher == null)
                    return;

                switch (actionName)
                {
                    case "Delete":
                        DeleteVoucher(voucher);
                        break;
                    case "CancelInvoice":
                        // CancelVoucher is async and awaits popups and portal calls, so it is
                        // started without awaiting. The wrapper turns any exception into an error
                        // popup, because nothing else observes the task.
                        _ = cancelVoucherReportingErrors(voucher);//fire-and-forget
                        break;
                    case "PrintPreview":
                        PrintVoucher(voucher);
                        break;
                    case "ExportPDF":
                        ExportPDFVoucher(voucher);
                        break;
                    case "OpenPDF":
                        // Open PDF is ignored for rows whose L1 is not positive.
                        if (voucher.L1 > 0) PrintRequested?.Invoke(VchRepSection, VchRepId, voucher.L1, OpenPdfMode);
                        break;
                    case "Duplicate":
                        DuplicateVoucher(voucher);
                        break;
                    case "SendEmail":
                        SendEmailVoucher(voucher);
                        break;
                    case "CreateEWayBill":
                        CreateEWayBillVoucher(voucher);
                        break;
                    case "CancelEWayBill":
                        CancelEWayBillVoucher(voucher);
                        break;
                    case "GenerateEInvoice":
                        CreateEInvoiceVoucher(voucher);
                        break;
                }
            }
        }

        /// <summary>
        /// Keeps an exception from a fire-and-forget cancel from going unobserved by showing its
        /// message to the user.
        /// </summary>
        private async Task cancelVoucherReportingErrors(VoucherRowItem item)
        {
            try
            {
                await CancelVoucher(item);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error cancelling voucher: {ex.Message}");
            }
        }
        #endregion

        #region Action Handlers (Delete/Cancel/Duplicate)

        /// <summary>
        /// Deletes one voucher after four gates: a positive L1, delete rights, the service's
        /// canBeDeleted check and a confirmation. A canBeDeleted failure that carries the
        /// auto-numbering sentinel is a warning the user can accept, and any other message blocks
        /// the delete. On success the voucher's stored image is removed and the list reloads.
        /// </summary>
        private void DeleteVoucher(VoucherRowItem item)
        {
            if (item == null) return;
            // The row's L1 is the code handed to every service call, so rows without a positive L1
            // cannot be deleted.
            long vchCode = item.L1;
            int vchType = this.VoucherType;

            if (vchCode <= 0)
            {
                PopupService.Instance.ShowError("Error", "Invalid voucher selected.");
                return;
            }

            string vchNum = "";
            DateTime vchDate = DateTime.MinValue;
            int vchType0 = 0;
            // Reads the voucher number and date by ref for the messages. An empty number falls
            // back to the row's C2 text; otherwise the display reads like (Vch. No : 42 ; Vch.
            // Date : dd-MM-yyyy), with the number trimmed.
            VchHelper.getVchTypeNoDateFromVchCode(vchCode, ref vchType0, ref vchNum, ref vchDate);
            string invoiceDisplay = string.IsNullOrEmpty(vchNum)
                ? (item.C2 ?? "")
                : $"(Vch. No : {vchNum.Trim()} ; Vch. Date : {vchDate:dd-MM-yyyy})";


            // One InvoiceService serves both the check and the delete, and strErrorMsg is filled
            // by ref by both calls and shown as returned.
            var svc = new InvoiceService();
            string strErrorMsg = "";

            // 1. Permission check
            if (!Domain.Users.Policies.UserPolicy.isSuperUser()() &&
                !Domain.Users.Policies.VoucherPolicy.canDelete(vchType)())
            {
                // Reached when the user is neither a super user nor holds the delete right for
                // this voucher type. Both policy calls return delegates that the extra () invokes.
                PopupService.Instance.ShowError("Can't Delete !",
                    $"You do not have the rights delete this {invoiceDisplay} voucher.");
                return;
            }

            // Set once the user has accepted the auto-numbering warning. That Yes stands in for
            // the normal delete confirmation, so the user is asked only once.
            bool isAutoVchNumWarn = false;

            // 2. Check if voucher can be deleted
            if (!svc.canBeDeleted(vchCode, vchType, ref strErrorMsg))
            {
                // canBeDeleted reports the auto-numbering case through this sentinel string rather
                // than a separate flag. Every other false result is a hard block with a message to
                // show.
                if (strErrorMsg == "__AUTO_VCH_NUM_WARN_DELETE__")
                {
                    if (!PopupService.Instance.AskYesNo("In case of automatic voucher numbering, it is suggested to cancel this voucher to maintain voucher numbering sequence. Are you sure you want to delete ?", "Delete Voucher !"))
                        return;
                    isAutoVchNumWarn = true;
                }
                else
                {
                    PopupService.Instance.ShowError("Could Not Delete !",
                        $"{strErrorMsg}");
                    return;
                }
            }

            // 3. Confirm deletion
            if (!isAutoVchNumWarn && !PopupService.Instance.ToDeleteMaster($"Do you want to delete this voucher ? {invoiceDisplay}", "Delete Voucher !"))
                return;

            // 4. Delete
            if (svc.delete(vchCode, vchType, ref strErrorMsg))
            {
                // The image cleanup runs only after the service reports success. Its own failures
                // are swallowed, so they never turn a completed delete into an error.
                cascadeDeleteVoucherImage(vchCode);
                PopupService.Instance.ShowInfo("Deleted", $"Voucher {invoiceDisplay} has been deleted.");
                // refreshData also re-reads the tax column setting and may start a mobile data
                // download before reloading.
                refreshData();
            }
            else
            {
                PopupService.Instance.ShowError("Could Not Delete !", $"{invoiceDisplay} {strErrorMsg}");
            }
        }

        /// <summary>
        /// Cancels one voucher after a chain of checks, each of which can stop it: a positive L1,
        /// not already cancelled, cancel rights, the E-Invoice/E-Way Bill helper, audit status,
        /// bank reconciliation, a confirmation and a narration popup. For GST India companies the
        /// portal documents are handled before the local cancellation, and a false result from that
        /// step stops the cancel.
        /// </summary>
        private async Task CancelVoucher(VoucherRowItem item)
        {
            if (item == null) return;

            long vchCode = item.L1;
            int vchType = this.VoucherType;

            if (vchCode <= 0)
            {
                PopupService.Instance.ShowError("Error", "Invalid voucher selected.");
                return;
            }

            // A single InvoiceService answers the status queries and performs the final
            // cancelInvoice call.
            var invoiceService = new InvoiceService();

            // 1. Already cancelled check
            if (invoiceService.isVchCancelled(vchCode))
            {
                PopupService.Instance.ShowWarning("Already Cancelled", "This voucher is already cancelled.");
                return;
            }

            // 2. Permission check - SuperUser can always cancel, normal users need VoucherPolicy permission
            bool isSuperUser = Domain.Users.Policies.UserPolicy.isSuperUser()();
            // Both rights are read up front, because isSuperUser is used again by the audit check
            // below.
            bool canCancel = Domain.Users.Policies.VoucherPolicy.canCancel(vchType)();
            if (!isSuperUser && !canCancel)
            {
                PopupService.Instance.ShowWarning("Could not Cancel!",
                    "You don't have rights to Cancel this Voucher.");
                return;
            }

            // 3. Check if voucher can be cancelled (E-Invoice/E-Way Bill validation)
            if (!Presentation.Helpers.CommonFunctions.chkIfVchCanBeCancelledIfEInvEWBGen(vchCode))
            {
                // The helper decides on its own; no message is shown here when it returns false.
                return;
            }

            // 4. Check if Audited
            if (CompSettings.EnableVchAudit)
            {
                // Runs only when voucher audit is enabled. An audited voucher can be cancelled
                // only by a super user, and then only after a Yes.
                bool isAudited = invoiceService.getAuditStatus(vchCode) == (int)VchAuditStatus.Audited;
                if (isAudited)
                {
                    if (!isSuperUser)
                    {
                        PopupService.Instance.ShowWarning("Could not Cancel!",
                            "You don't have rights to Cancel this Voucher as it has been Audited.");
                        return;
                    }
                    else if (!PopupService.Instance.AskYesNo("This voucher has been Audited. Do you want to continue with cancellation?",
                        "Warning for Audited Voucher!!"))
                    {
                        return;
                    }
                }
            }

            // 5. Check bank reconciliation
            if (invoiceService.getVchClearingStatus(vchCode) != (int)VchClearingStatus.UnClear)
            {
                // The voucher number from C2 is added in brackets only when it is not blank.
                string netVchNoWithVchCode = string.IsNullOrWhiteSpace(item.C2) ? "" : $"(VchNo: {item.C2})";
                if (!PopupService.Instance.AskYesNo($"Bank entry {netVchNoWithVchCode} has been reconciled. Would you like to continue?",
                    "Bank Reconciled Entries!!"))
                {
                    return;
                }
            }

            // 6. Confirm cancellation
            string confirmMsg = $"Do you want to cancel this voucher ?";
            // Each detail line is added only if its column is not blank. For a row with only C2
            // and C5 filled, the message ends with the voucher and amount lines.
            if (!string.IsNullOrWhiteSpace(item.C2)) confirmMsg += $"\n\nVoucher : {item.C2}";
            if (!string.IsNullOrWhiteSpace(item.C1)) confirmMsg += $"\nDated   : {item.C1}";
            if (!string.IsNullOrWhiteSpace(item.C3)) confirmMsg += $"\nParty   : {item.C3}";
            if (!string.IsNullOrWhiteSpace(item.C5)) confirmMsg += $"\nAmount  : {item.C5}";

            if (!PopupService.Instance.AskYesNo(confirmMsg, "Voucher Cancellation !"))
            {
                return;
            }

            // 7. Ask for cancellation narration
            var narrationPage = new frmGetText(GetTextFormType.CancellationNarration, true);
            // A frmGetText without a view model ends the cancel without a message.
            var narrationVm = narrationPage.ViewModel;
            if (narrationVm == null) return;

            // Starts the narration box empty.
            narrationVm.cancellationNarration = "";
            // Closing the form closes the popup, which runs the OpenPopupModal callback and ends
            // its nested frame.
            narrationVm.RequestClose += (s, success) =>
            {
                ClosePopup();
            };

            // Waits here in a nested frame until the narration form closes. The lambda runs at
            // close time, and its value becomes cancellationNarration.
            string cancellationNarration = OpenPopupModal(narrationPage, () =>
            {
                var result = narrationVm.GetResultValue();

                return result;
            });

            // EntryDone is read after the popup has closed. When it is false, the user left
            // without confirming and nothing is cancelled.
            if (!narrationVm.EntryDone) return;
            // A null narration is treated as an empty narration rather than stopping the cancel.
            cancellationNarration ??= "";

            // 8. E-Way Bill / E-Invoice online cancellation (GST India only)
            if (CompSettings.ApplicableGSTIndia)
            {
                // The portal cancellation comes before the local cancellation. When it returns
                // false, the voucher stays uncancelled.
                if (!await cancelEWayEInvoiceOnPortal(vchCode, item)) return;
            }

            // 9. Perform cancellation
            string errMsg = "";
            // errMsg is filled by ref on failure and shown below the generic message.
            if (invoiceService.cancelInvoice(vchCode, cancellationNarration, vchType, ref errMsg))
            {
                PopupService.Instance.ShowInfo("Success",
                    $"{item.C2} has been cancelled.");

                // Refresh the list
                refreshData();
            }
            else
            {
                PopupService.Instance.ShowError("Cancel Failed",
                    $"Could not cancel voucher.\n\n{errMsg}");
            }
        }

        /// <summary>
        /// Cancels a voucher's E-Way Bill and E-Invoice on the portal before the voucher itself is
        /// cancelled. It returns false, which stops the voucher cancellation, when the reason form
        /// has no view model, the user backs out, or no internet is available. Past those points it
        /// returns true whatever the portal answered, after showing one popup per failure and one
        /// summary popup, each awaited until dismissed.
        /// </summary>
        private async Task<bool> cancelEWayEInvoiceOnPortal(long vchCode, VoucherRowItem item)
        {
            var invoiceService = new InvoiceService();
            // A missing E-Way Bill number becomes an empty string and missing dates become
            // DateTime.MinValue, so the checks below only test string emptiness.
            var (eInvAckNo, eInvDate, ewbNo, ewbDate) = invoiceService.getEInvoiceEWayBillDetsFromVchCode(vchCode);
            string ewbNoStr = ewbNo ?? "";
            DateTime ewbDateVal = ewbDate ?? DateTime.MinValue;
            // The IRN is loaded only when an acknowledgement number exists. Without one, or
            // without a registered IGSTRepository, hasEInvoice below is false.
            string eInvIRNStr = string.IsNullOrEmpty(eInvAckNo) ? "" : ServiceRegistry.Resolve<IGSTRepository>()?.loadEInvDetails(vchCode).IrnNo ?? "";
            DateTime eInvDateVal = eInvDate ?? DateTime.MinValue;

            bool hasEWayBill = !string.IsNullOrEmpty(ewbNoStr);
            bool hasEInvoice = !string.IsNullOrEmpty(eInvIRNStr);

            // When neither document exists there is nothing to cancel on the portal, and the local
            // cancellation goes ahead.
            if (!hasEWayBill && !hasEInvoice)
                return true;

            string qrCodeOfEInv = "";
            if (hasEInvoice)
            {
                var eInvRepo = ServiceRegistry.Resolve<IGSTRepository>();
                if (eInvRepo != null)
                {
                    var (_, _, qrCode) = eInvRepo.loadEInvDetails(vchCode);
                    qrCodeOfEInv = qrCode ?? "";
                }
            }

            var txtEWbEInvPage = new frmGetText(GetTextFormType.EWBEInvCancellation, true);
            var txtEWbEInvVm = txtEWbEInvPage.ViewModel;
            // Without a view model the voucher cancellation is stopped, not continued.
            if (txtEWbEInvVm == null) return false;

            // Only the documents that exist are shown. The missing pair is passed as an empty
            // string and MinValue.
            txtEWbEInvVm.SetEWBEInvData(
                hasEWayBill ? ewbNoStr : "",
                hasEWayBill ? ewbDateVal : DateTime.MinValue,
                hasEInvoice ? eInvIRNStr : "",
                hasEInvoice ? eInvDateVal : DateTime.MinValue);
            txtEWbEInvVm.RequestClose += (s, success) => { ClosePopup(); };

            // Waits in a nested frame until the form closes. The choice is read from the view
            // model afterwards, so the getResult lambda returns nothing.
            OpenPopupModal(txtEWbEInvPage, () => { return (object?)null; });

            // ReasonCode drives three outcomes: -1 stops everything, 0 skips the portal but lets
            // the voucher be cancelled, and any other value is sent to the portal as the
            // cancellation reason.
            var reasonData = txtEWbEInvVm.GetEWBEInvCancellationResult();
            if (reasonData.ReasonCode == -1)
                return false; // User cancelled - don't cancel voucher
            if (reasonData.ReasonCode == 0)
                return true; // "Not to Cancel" option

            var internetService = new BWSService();
            // Checked only after a reason has been chosen. With no connection the voucher is not
            // cancelled either, so the user can retry later.
            bool isInternetAvailable = await internetService.isInternetAvailable();
            if (!isInternetAvailable)
            {
                PopupService.Instance.ShowWarning("No Internet!", "Internet connection is not available. Please check your connection and try again.");
                return false;
            }

            var gwsService = new GWSService();
            bool ewbCancelSuccess = false;
            bool eInvCancelSuccess = false;
            string userId = "";
            string invoiceNo = item.C2 ?? "";

            if (hasEWayBill)
            {
                // The fourth tuple element tells whether the portal said the bill was already
                // cancelled. Such a result gets no failure popup, but it does not count as
                // success.
                var (success, msg, _, alreadyCancelled) = await gwsService.CancelEwayBillFromGWS(ewbNoStr, reasonData.ReasonCode, reasonData.ReasonRemark, ewbDateVal, userId, invoiceNo);
                ewbCancelSuccess = success;

                if (ewbCancelSuccess)
                {
                    // The row's C1 is parsed as dd-MM-yyyy for the log, and a failed parse logs
                    // DateTime.MinValue. Only a successful E-Way Bill cancellation is logged here.
                    DateTime.TryParseExact(item.C1, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var vchDateForLog);
                    var ewbCancelService = new Controller.Services.EWayBillCancelService();
                    ewbCancelService.logAttempt(vchCode, VoucherType, invoiceNo, vchDateForLog, item.C3 ?? "",
                        ewbNoStr, ewbDateVal, reasonData.ReasonCode, reasonData.ReasonRemark,
                        (int)Domain.Gateway.GWSErrorCode.Success);
                }
                else if (!alreadyCancelled)
                {
                    // The failure popup reports its dismissal through the callback. Awaiting the
                    // TaskCompletionSource keeps the next popup from appearing on top of it.
                    var failTcs = new TaskCompletionSource<bool>();
                    PopupService.Instance.ShowWarning("E-Way Bill Cancellation Failed!", $"E-Way Bill could not be cancelled.\nReason: {msg}",
                        () => failTcs.TrySetResult(true));
                    await failTcs.Task;
                }
            }

            if (hasEInvoice)
            {
                // The E-Invoice call uses the form's reason codes with 2 and 3 swapped: a choice
                // of 2 is sent as 3 and a choice of 3 as 2. Every other code passes unchanged.
                int eInvReasonCode = reasonData.ReasonCode;
                if (reasonData.ReasonCode == 2) eInvReasonCode = 3;
                else if (reasonData.ReasonCode == 3) eInvReasonCode = 2;

                var (success, msg, _, alreadyCancelled) = await gwsService.CancelEInvoiceFromGWS(eInvIRNStr, eInvReasonCode, reasonData.ReasonRemark, eInvDateVal, userId, invoiceNo);
                eInvCancelSuccess = success;

                if (!eInvCancelSuccess && !alreadyCancelled)
                {
                    var failTcs = new TaskCompletionSource<bool>();
                    PopupService.Instance.ShowWarning("E-Invoice Cancellation Failed!", $"E-Invoice could not be cancelled.\nReason: {msg}",
                        () => failTcs.TrySetResult(true));
                    await failTcs.Task;
                }
            }

            // One summary popup: both cancelled, only the one that existed cancelled, or one of
            // two cancelled. When neither call succeeded, no summary is shown.
            if (ewbCancelSuccess && eInvCancelSuccess)
            {
                var tcs = new TaskCompletionSource<bool>();
                PopupService.Instance.ShowSuccess("Success!", "E-Invoice and E-Way Bill cancelled successfully on govt. portal.",
                    () => tcs.TrySetResult(true));
                await tcs.Task;
            }
            else if (ewbCancelSuccess && !hasEInvoice)
            {
                var tcs = new TaskCompletionSource<bool>();
                PopupService.Instance.ShowSuccess("Success!", "E-Way Bill cancelled successfully on govt. portal.",
                    () => tcs.TrySetResult(true));
                await tcs.Task;
            }
            else if (eInvCancelSuccess && !hasEWayBill)
            {
                var tcs = new TaskCompletionSource<bool>();
                PopupService.Instance.ShowSuccess("Success!", "E-Invoice cancelled successfully on govt. portal.",
                    () => tcs.TrySetResult(true));
                await tcs.Task;
            }
            else if (ewbCancelSuccess || eInvCancelSuccess)
            {
                var tcs = new TaskCompletionSource<bool>();
                // Example: both documents exist, the E-Way Bill call succeeds and the E-Invoice
                // call fails, so the text reads E-Way Bill cancelled successfully, but E-Invoice
                // cancellation failed.
                PopupService.Instance.ShowSuccess("Partial Success!", $"{(ewbCancelSuccess ? "E-Way Bill" : "E-Invoice")} cancelled successfully, but {(eInvCancelSuccess ? "E-Invoice" : "E-Way Bill")} cancellation failed.",
                    () => tcs.TrySetResult(true));
                await tcs.Task;
            }

            // The stored details are removed only when both calls succeeded, which requires both
            // documents to exist. After a single success they stay on the voucher.
            if (ewbCancelSuccess && eInvCancelSuccess)
            {
                // Delete both E-Way Bill and E-Invoice details from database
                var gstRepo = ServiceRegistry.Resolve<IGSTRepository>();
                gstRepo?.DeleteEWayBillDet(vchCode);
            }

            // Reached whatever the portal outcome, so the caller goes on to cancel the voucher
            // locally.
            return true;
        }

        /// <summary>
        /// Deletes every selected voucher in the background. Rows are first reduced to one per L1,
        /// so the item rows of one voucher count once. A single voucher takes the full
        /// DeleteVoucher path. For several vouchers, rights and one confirmation are checked up
        /// front, the service orders the vouchers, the auto-numbering warning is asked at most
        /// once, and a worker thread deletes them one by one while raising progress events.
        /// </summary>
        private void BulkDeleteVouchers()
        {
            var rawSelected = getSelectedInvoices();
            if (rawSelected == null || rawSelected.Count == 0)
            {
                PopupService.Instance.ShowInfo("Bulk Delete", "Please select at least one voucher to delete.");
                return;
            }

            var uniqueVouchers = rawSelected
                .GroupBy(i => i.L1)
                .Select(g => g.First())
                .ToList();

            // A lone voucher goes through DeleteVoucher, so it gets the same per-voucher checks
            // and messages as the context menu.
            if (uniqueVouchers.Count == 1)
            {
                DeleteVoucher(uniqueVouchers[0]);
                return;
            }

            if (!Domain.Users.Policies.UserPolicy.isSuperUser()() &&
                !Domain.Users.Policies.VoucherPolicy.canDelete(this.VoucherType)())
            {
                PopupService.Instance.ShowError("Can't Delete !",
                    $"You do not have the rights delete these vouchers.");
                return;
            }


            if (!PopupService.Instance.ToDeleteMaster($"Do you want to delete selected vouchers(No. of vouchers:{uniqueVouchers.Count}) ?", "Delete Vouchers ?"))
                return;

            var svc = new InvoiceService();

            // Sort: auto voucher number vouchers (descending) first, then system voucher number (descending)
            var itemByCode = uniqueVouchers.ToDictionary(i => i.L1);
            // The service returns the codes paired with an order key, and itemByCode maps them
            // back to rows, so uniqueVouchers now follows the service's order. ToDictionary does
            // not meet duplicate keys because the list was deduplicated by L1 above.
            var ordered = svc.orderByAutoVchNoDesc(itemByCode.Keys.ToList());
            uniqueVouchers = ordered.Select(p => itemByCode[p.vchCode]).ToList();

            bool isAutoVchNumWarn = false;
            // Only the first voucher of each order group is probed with canBeDeleted, and only the
            // auto-numbering sentinel matters here. Any other failure shows up later only if the
            // delete itself fails.
            foreach (var orderGroup in ordered.GroupBy(p => p.order))
            {
                string strErr = "";
                if (!svc.canBeDeleted(orderGroup.First().vchCode, VoucherType, ref strErr) && strErr == "__AUTO_VCH_NUM_WARN_DELETE__")
                {
                    isAutoVchNumWarn = true;
                    break;
                }
            }

            if (isAutoVchNumWarn)
            {
                if (!PopupService.Instance.AskYesNo("In case of automatic voucher numbering, it is suggested to cancel these vouchers to maintain voucher numbering sequence. Are you sure you want to delete ?", "Delete Vouchers !"))
                    return;
            }

            // The progress bar gets the voucher count as its maximum, and UpdateBulkProgress then
            // reports how many have been processed.
            StartBulkProgress?.Invoke(uniqueVouchers.Count);

            // The deletes run on a thread-pool thread, so UpdateBulkProgress and
            // cascadeDeleteVoucherImage are called off the UI thread. Only the final summary is
            // marshalled back through the dispatcher.
            Task.Run(() =>
            {
                // A separate service instance is used on the worker thread.
                var svc2 = new InvoiceService();
                int successCount = 0, failCount = 0;
                bool anyDeleted = false;
                var failReasons = new List<string>();

                int processed = 0;
                foreach (var item in uniqueVouchers)
                {
                    long vchCode = item.L1;
                    int vchType = this.VoucherType;
                    string strErrorMsg = "";
                    string voucherDisplay = item.C2 ?? $"VchCode:{vchCode}";

                    if (svc2.delete(vchCode, vchType, ref strErrorMsg))
                    {
                        cascadeDeleteVoucherImage(vchCode);
                        successCount++;
                        anyDeleted = true;
                    }
                    else
                    {
                        failCount++;
                        // Each failure records the voucher's C2, or VchCode:<code> when C2 is
                        // null, with the service message or a default text.
                        failReasons.Add($"{voucherDisplay}: {(string.IsNullOrEmpty(strErrorMsg) ? "Could not delete" : strErrorMsg)}");
                    }

                    processed++;
                    UpdateBulkProgress?.Invoke(processed);
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    CompleteProgressRequested?.Invoke();

                    // The list is reloaded only if at least one delete succeeded.
                    if (anyDeleted)
                        refreshData();

                    if (successCount > 0 || failCount > 0)
                    {
                        // Example: 5 vouchers with one failure give Successfully Deletion : 4 and
                        // Failed: 1, followed by the failure line and shown as a warning. With no
                        // failures the same text is shown as information.
                        string resultMsg = $"Bulk Delete Complete\nSuccessfully Deletion : {successCount}\nFailed: {failCount}";
                        if (failCount > 0 && failReasons.Count > 0)
                        {
                            resultMsg += "\n\nFailed Reasons:\n" + string.Join("\n", failReasons);
                        }

                        if (failCount > 0)
                            PopupService.Instance.ShowWarning("Bulk Delete Result", resultMsg);
                        else
                            PopupService.Instance.ShowInfo("Bulk Delete Result", resultMsg);
                    }
                });
            }).ContinueWith(t =>
            {
                // Runs only when the worker task itself threw, not when single deletes failed. It
                // closes the progress bar and shows the base exception message.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CompleteProgressRequested?.Invoke();
                    PopupService.Instance.ShowError("Error", t.Exception?.GetBaseException().Message);
                });
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Entry point for Cancel E-Way Bill. Rows without a positive L1 are ignored, and a request
        /// made while one is already running is dropped.
        /// </summary>
        private void CancelEWayBillVoucher(VoucherRowItem? item)
        {
            if (item == null || item.L1 <= 0) return;
            if (_ewbCancelInProgress) return;
            _ = cancelEWayBillOnly(item);
        }

        /// <summary>
        /// Set synchronously before the first await of cancelEWayBillOnly and cleared in its
        /// finally, so a second click on the UI thread cannot get past the check in
        /// CancelEWayBillVoucher.
        /// </summary>
        private bool _ewbCancelInProgress;

        private async Task cancelEWayBillOnly(VoucherRowItem item)
        {
            _ewbCancelInProgress = true;
            try
            {
                await cancelEWayBillOnlyCore(item);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error cancelling E-Way Bill: {ex.Message}");
            }
            finally
            {
                _ewbCancelInProgress = false;
            }
        }

        /// <summary>
        /// Cancels only the E-Way Bill on the portal and leaves the voucher itself uncancelled. It
        /// checks the user's permission and that an E-Way Bill exists, gathers voucher details for
        /// the form and the service, asks twice (a warning, then a reason form), and acts on one of
        /// four results: blocked, success, already cancelled on the portal, or other failure.
        /// </summary>
        private async Task cancelEWayBillOnlyCore(VoucherRowItem item)
        {
            long vchCode = item.L1;
            var ewbService = new EWayBillCancelService();

            // Permission check, then make sure the voucher has an E-Way Bill
            if (!EWayBillCancelService.isUserAllowedToCancel(out string permissionReason))
            {
                PopupService.Instance.ShowError("Can't Cancel!", permissionReason);
                return;
            }
            // The context supplies the E-Way Bill number and date and the HasEInvoice and
            // IsBeyond24Hours flags that are passed on to the form.
            var ctx = ewbService.getCancelContext(vchCode);
            if (!ctx.HasEWayBill)
            {
                PopupService.Instance.ShowWarning("Nothing to Cancel!",
                    $"This voucher does not have an E-Way Bill.");
                return;
            }

            string vchNo = item.C2 ?? "";
            string vchType = "";
            DateTime vchDate = DateTime.MinValue;
            string partyName = "";
            // The voucher details are best-effort. Any failure leaves the row's C2 as the number,
            // MinValue as the date, and empty series and party names.
            try
            {
                var tran1Repo = ServiceRegistry.Resolve<IVchListingRepository>();
                // The repository lookup takes an int, so the code is narrowed before the call.
                var tran1 = tran1Repo?.getTran1ByVchCode((int)vchCode);
                if (tran1 != null)
                {
                    vchNo = tran1.VchNo?.Trim() ?? vchNo;
                    vchDate = tran1.Date.HasValue ? tran1.Date.Value : DateTime.MinValue;
                    if (tran1.VchSeriesCode.HasValue && tran1.VchSeriesCode.Value > 0)
                        vchType = MasterHelper.masterCode2NameIfExist(tran1.VchSeriesCode.Value) ?? "";
                    if (tran1.MasterCode1.HasValue && tran1.MasterCode1.Value > 0)
                        partyName = MasterHelper.masterCode2NameIfExist(tran1.MasterCode1.Value) ?? "";
                }
            }
            catch { }

            if (!PopupService.Instance.AskYesNo(
                $"E-Way Bill {ctx.EWayBillNo} will be cancelled on the govt. portal.\r\n\r\n" +
                $"A cancelled E-Way Bill cannot be re-activated.\r\n\r\n" +
                $"Voucher {vchNo} will NOT be cancelled. Do you want to continue?",
                "Cancel E-Way Bill"))
            {
                return;
            }

            var ewbCancelPage = new frmGetText(GetTextFormType.EWBCancellationOnly, true);
            var ewbCancelVm = ewbCancelPage.ViewModel;
            if (ewbCancelVm == null) return;

            ewbCancelVm.SetEWBCancellationOnlyData(
                ctx.EWayBillNo,
                ctx.EWayBillDate,
                vchNo,
                vchDate,
                partyName,
                ctx.HasEInvoice,
                ctx.IsBeyond24Hours);
            ewbCancelVm.RequestClose += (s, success) => { ClosePopup(); };

            OpenPopupModal(ewbCancelPage, () => { return (object?)null; });

            var reasonData = ewbCancelVm.GetEWBEInvCancellationResult();
            // Both -1 and 0 stop here, so only a positive reason code reaches the portal.
            if (reasonData.ReasonCode <= 0)
                return;

            // Setting the message also raises IsEWayBillCancelling, which the view can bind to for
            // the duration of the call.
            EWayBillCancelStatusMessage = $"Cancelling E-Way Bill for Vch No. {vchNo} ...";
            EWayBillCancelResult result;
            try
            {
                result = await ewbService.cancelEWayBillAsync(
                    vchCode: vchCode,
                    reasonCode: reasonData.ReasonCode,
                    reasonRemark: reasonData.ReasonRemark,
                    vchType: this.VoucherType,
                    vchSeries: vchType,
                    vchNo: vchNo,
                    vchDate: vchDate,
                    partyName: partyName);
            }
            finally
            {
                // Cleared in finally so the busy state ends even when the service call throws. The
                // exception then reaches cancelEWayBillOnly, which shows it.
                EWayBillCancelStatusMessage = null;
            }

            // A blocked result shows its message only when it has one.
            if (result.Blocked)
            {
                if (!CommonFnc.BlankStr(result.Message))
                    PopupService.Instance.ShowWarning(result.Title, result.Message);
                return;
            }

            // After a success the list reloads only once the success popup is dismissed.
            if (result.Success)
            {
                var tcs = new TaskCompletionSource<bool>();
                PopupService.Instance.ShowSuccess(result.Title, result.Message, () => tcs.TrySetResult(true));
                await tcs.Task;
                refreshData();
                return;
            }

            // When the portal says the bill is already cancelled, the user may choose to clear it
            // from the voucher locally. reconcileAlreadyCancelled records that, and either outcome
            // is followed by a reload once its popup is dismissed. Choosing No changes nothing.
            if (result.PortalSaysAlreadyCancelled)
            {
                bool reconcile = PopupService.Instance.AskYesNo(result.Message, result.Title);
                if (reconcile)
                {
                    bool reconciled = ewbService.reconcileAlreadyCancelled(
                        vchCode, this.VoucherType,
                        vchNo, vchDate, partyName, ctx,
                        reasonData.ReasonCode, reasonData.ReasonRemark);

                    var recTcs = new TaskCompletionSource<bool>();
                    if (reconciled)
                    {
                        PopupService.Instance.ShowSuccess("Updated",
                            $"E-Way Bill {result.EWayBillNo} has been removed from voucher {vchNo}.\r\n\r\n" +
                            $"The entry has been recorded in the Cancelled E-Way Bills Report.",
                            () => recTcs.TrySetResult(true));
                    }
                    else
                    {
                        PopupService.Instance.ShowWarning("Not Updated",
                            "The E-Way Bill number could not be removed from the voucher. Please try again.",
                            () => recTcs.TrySetResult(true));
                    }
                    await recTcs.Task;
                    refreshData();
                }
                return;
            }

            // Any other result is a plain failure shown with the service's title and message.
            PopupService.Instance.ShowWarning(result.Title, result.Message);
        }

        #endregion

        #region Other Actions (Print/Email/Duplicate/Bulk)

        /// <summary>The PrintRequested modes of the PDF saved where the user picks (Export PDF) and of the PDF opened (Open PDF).</summary>
        public const int ExportPdfMode = 1, OpenPdfMode = 2;

        /// <summary>
        /// The last PrintRequested argument is 0 for print, ExportPdfMode or OpenPdfMode for the PDF and 62 for email.
        /// Because of the null-conditional, a null item returns early.
        /// </summary>

        private void PrintVoucher(VoucherRowItem item)
        {
            if (item?.L1 <= 0) return;
            PrintRequested?.Invoke(VchRepSection, VchRepId, item.L1, 0);
        }

        private void ExportPDFVoucher(VoucherRowItem item)
        {
            if (item?.L1 <= 0) return;
            PrintRequested?.Invoke(VchRepSection, VchRepId, item.L1, ExportPdfMode);
        }

        private void SendEmailVoucher(VoucherRowItem item)
        {
            if (item?.L1 <= 0) return;
            PrintRequested?.Invoke(VchRepSection, VchRepId, item.L1, 62);
        }

        private void DuplicateVoucher(VoucherRowItem item)
        {
            if (item?.L1 <= 0) return;
            // The handler receives the voucher code and the list's voucher type narrowed to short.
            DuplicateRequested?.Invoke(item.L1, (short)VoucherType);
        }

        /// <summary>
        /// E-Way Bill and E-Invoice creation are left to the view through these events, which carry
        /// only the voucher code.
        /// </summary>
        private void CreateEWayBillVoucher(VoucherRowItem item)
        {
            if (item?.L1 <= 0) return;
            EWayBillRequested?.Invoke(item.L1);
        }

        private void CreateEInvoiceVoucher(VoucherRowItem item)
        {
            if (item?.L1 <= 0) return;
            EInvoiceRequested?.Invoke(item.L1);
        }

        /// <summary>
        /// Prints one voucher per distinct L1 after a single confirmation, raising PrintRequested
        /// with mode 0 once for each voucher.
        /// </summary>
        private void BulkPrintVouchers()
        {
            var selected = getSelectedInvoices()?.GroupBy(i => i.L1).Select(g => g.First()).ToList();
            if (selected == null || selected.Count == 0)
            {
                PopupService.Instance.ShowInfo("Bulk Print", "Please select at least one voucher to print.");
                return;
            }

            if (!PopupService.Instance.AskYesNo($"Print {selected.Count} selected voucher(s)?", "Confirm Bulk Print"))
                return;

            foreach (var voucher in selected)
            {
                PrintRequested?.Invoke(VchRepSection, VchRepId, voucher.L1, 0);
            }
        }

        /// <summary>
        /// The same flow as bulk print, using the email mode.
        /// </summary>
        private void BulkEmailVouchers()
        {
            var selected = getSelectedInvoices()?.GroupBy(i => i.L1).Select(g => g.First()).ToList();
            if (selected == null || selected.Count == 0)
            {
                PopupService.Instance.ShowInfo("Bulk Email", "Please select at least one voucher to email.");
                return;
            }

            if (!PopupService.Instance.AskYesNo($"Send email for {selected.Count} selected voucher(s)?", "Confirm Bulk Email"))
                return;

            foreach (var voucher in selected)
            {
                PrintRequested?.Invoke(VchRepSection, VchRepId, voucher.L1, 62);
            }
        }

        #endregion
        #region Commands
        public ICommand CreateVoucherCommand { get; private set; }

        public ICommand MenuActionCommand { get; private set; }

        public ICommand BulkDeleteCommand { get; private set; }
        public event Action<TimeSpan>? StartProgressRequested;

        public event Action? CompleteProgressRequested;

        /// <summary>
        /// Raised with the voucher count when a bulk delete starts. UpdateBulkProgress then reports
        /// processed counts from the worker thread, so handlers that touch the UI must marshal to
        /// the dispatcher.
        /// </summary>
        public event Action<int>? StartBulkProgress;

        public event Action<int>? UpdateBulkProgress;

        /// <summary>
        /// List-loading progress: Start gets an expected duration, Update a percentage, and
        /// Complete ends it. reloadData, switchView and ensureCompleteSetLoadedAsync raise them
        /// only together with setting IsLoading.
        /// </summary>
        public event Action<TimeSpan>? StartListLoadingProgress;

        public event Action<int>? UpdateListLoadingProgress;

        public event Action? CompleteListLoadingProgress;

        /// <summary>
        /// True while a scroll page fetch runs, and false when it ends, including after a failure
        /// or a fetch overtaken by a reload.
        /// </summary>
        public event Action<bool>? ScrollFetchBusyChanged;

        /// <summary>
        /// Non-blank while an E-Way Bill-only cancellation runs. Setting it notifies both this
        /// property and IsEWayBillCancelling, because the latter is computed from the same field.
        /// </summary>
        public string? EWayBillCancelStatusMessage
        {
            get => _eWayBillCancelStatusMessage;
            set
            {
                _eWayBillCancelStatusMessage = value;
                OnPropertyChanged(nameof(EWayBillCancelStatusMessage));
                OnPropertyChanged(nameof(IsEWayBillCancelling));
            }
        }
        public bool IsEWayBillCancelling =>  !CommonFnc.BlankStr(_eWayBillCancelStatusMessage);

        #region Loading Overlay (fullscreen grid loader)

        private bool _isLoading;
        /// <summary>
        /// Drives the fullscreen grid loader. reloadData, switchView and
        /// ensureCompleteSetLoadedAsync set it together with the progress events and clear it in
        /// their finally blocks.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        private string _loadingMessage = "Fetching data...";
        public string LoadingMessage
        {
            get => _loadingMessage;
            set => SetProperty(ref _loadingMessage, value);
        }

        #endregion

        public ICommand BulkPrintCommand { get; private set; }

        public ICommand BulkEmailCommand { get; private set; }

        public ICommand Export1Command { get; private set; }

        public ICommand Export2Command { get; private set; }

        public ICommand Export3Command { get; private set; }

        private ObservableCollection<TopBarMenuMasterViewModel> _topMenu;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu
        {
            get => _topMenu;
            set
            {
                SetProperty(ref _topMenu, value);
            }
        }
        #endregion
        #region Menu Situations

        /// <summary>
        /// Setting a different collection moves the Row_PropertyChanged subscription from the old
        /// rows to the new ones and raises the change notification. Setting the same instance does
        /// nothing.
        /// </summary>
        public ObservableCollection<VoucherRowItem> FilteredInvoices
        {
            get => _filteredInvoices;
            private set
            {
                if (_filteredInvoices != value)
                {
                    // Carry an "all selected" state over to the new list
                    bool wasAllSelected = _filteredInvoices != null && _filteredInvoices.Count > 0 && _filteredInvoices.All(i => i.IsSelected);

                    if (_filteredInvoices != null)
                    {
                        foreach (var item in _filteredInvoices)
                        {
                            item.PropertyChanged -= Row_PropertyChanged;
                        }
                    }

                    _filteredInvoices = value;

                    if (_filteredInvoices != null)
                    {
                        foreach (var item in _filteredInvoices)
                        {
                            // When every row of the old list was checked, every row of the new
                            // list is checked too, so refiltering keeps a select-all in force. An
                            // empty old list never counts as all selected.
                            if (wasAllSelected)
                            {
                                item.IsSelected = true;
                            }
                            item.PropertyChanged += Row_PropertyChanged;
                        }
                    }

                    OnPropertyChanged(nameof(FilteredInvoices));
                }
            }
        }

        /// <summary>
        /// A tab change first clears the checkboxes, then either reloads or refilters locally. It
        /// reloads only after initialization, when the status can go into the query, and when the
        /// status it maps to differs from the one the rows were loaded with. Example: rows loaded
        /// with Pending; choosing Cleared maps to Cleared and reloads, and choosing Hold maps to
        /// null and also reloads because null differs from Pending. Choosing All after a load with
        /// no status maps to null again and only refilters.
        /// </summary>
        public string ActiveFilter
        {
            get => _activeFilter;
            set
            {
                if (SetProperty(ref _activeFilter, value))
                {
                    clearSelectionState();
                    if (_initializationComplete && supportsDbStatusFilter() && dbStatusFilter() != _loadedStatusFilter)
                    {
                        SuppressNextReloadProgress = true;
                        reloadData();
                    }
                    else
                    {
                        applyFilters();
                    }
                }
            }
        }

        /// <summary>
        /// Each change restarts the 200 ms debounce, so only a pause in typing reloads. The term
        /// goes into the query, not into a local filter.
        /// </summary>
        public string SearchTerm
        {
            get => _searchTerm;
            set
            {
                if (SetProperty(ref _searchTerm, value))
                {
                    scheduleSearchReload();
                }
            }
        }

        /// <summary>
        /// Runs the search at once: it cancels any pending debounce tick, suppresses the overlay
        /// and asks the next load to focus the first row. It does nothing before
        /// completeInitialization.
        /// </summary>
        public void RunSearch()
        {
            if (!_initializationComplete) return;
            _searchDebounceTimer?.Stop();
            SuppressNextReloadProgress = true;
            _focusFirstRowAfterLoad = true;
            reloadData();
        }

        private System.Windows.Threading.DispatcherTimer? _searchDebounceTimer;

        /// <summary>
        /// Does nothing before completeInitialization. Otherwise it creates the timer on first use
        /// and restarts it on every call, and the tick stops the timer before reloading, so it
        /// fires once per pause.
        /// </summary>
        private void scheduleSearchReload()
        {
            if (!_initializationComplete) return;

            if (_searchDebounceTimer == null)
            {
                _searchDebounceTimer = new System.Windows.Threading.DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(200)
                };
                _searchDebounceTimer.Tick += (s, e) =>
                {
                    _searchDebounceTimer.Stop();
                    SuppressNextReloadProgress = true;
                    reloadData();
                };
            }

            _searchDebounceTimer.Stop();
            _searchDebounceTimer.Start();
        }

        /// <summary>
        /// Outside initialization, a new start date reloads when both ends are set. If either end
        /// is null only the local filters run, and the loaders then treat the range as missing.
        /// Each setter reloads on its own, so changing both ends one after the other can load
        /// twice; setInitialDateFilter sets both under _isInitializing to avoid that.
        /// </summary>
        public DateTime? FilterFrom
        {
            get => _filterFrom;
            set
            {
                if (SetProperty(ref _filterFrom, value))
                {
                    // Reload data when date filter changes (but not during initialization)
                    if (!_isInitializing)
                    {
                        if (value.HasValue && FilterTo.HasValue)
                            reloadData();
                        else
                            applyFilters(); // If cleared, just apply filters
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as FilterFrom, with the roles of the two dates swapped.
        /// </summary>
        public DateTime? FilterTo
        {
            get => _filterTo;
            set
            {
                if (SetProperty(ref _filterTo, value))
                {
                    // Reload data when date filter changes (but not during initialization)
                    if (!_isInitializing)
                    {
                        if (value.HasValue && FilterFrom.HasValue)
                            reloadData();
                        else
                            applyFilters(); // If cleared, just apply filters
                    }
                }
            }
        }

        public string DateFilterLabel
        {
            get => _dateFilterLabel;
            set
            {
                SetProperty(ref _dateFilterLabel, value);
            }
        }
        #endregion

        #region Configuration-Based Properties



        public string SearchPlaceholder => _config?.SearchPlaceholder ?? "Search...";

        /// <summary>
        /// Falls back to 9, the constructor's default type, when no config was found.
        /// </summary>
        public int VoucherType => _config?.VoucherType ?? 9;
        /// <summary>The challan list (Delivery Challan, GRN) opens its vouchers as challans, as their menus do.</summary>
        public bool IsChallanMode => _isChallanMode;

        /// <summary>
        /// Changing any of the four listing filter codes reloads at once and refreshes
        /// IsListingFilterActive. The matching name properties only store display text and never
        /// reload.
        /// </summary>
        public long? VlMastSeriesGrpCode
        {
            get => _vlMastSeriesGrpCode;
            set
            {
                if (_vlMastSeriesGrpCode != value)
                {
                    _vlMastSeriesGrpCode = value;
                    OnPropertyChanged(nameof(VlMastSeriesGrpCode));
                    OnPropertyChanged(nameof(IsListingFilterActive));
                    reloadData();
                }
            }
        }

        public string? VlMastSeriesGrpName
        {
            get => _vlMastSeriesGrpName;
            set => SetProperty(ref _vlMastSeriesGrpName, value);
        }

        public long? VlVchSeriesGrpCode
        {
            get => _vlVchSeriesGrpCode;
            set
            {
                if (_vlVchSeriesGrpCode != value)
                {
                    _vlVchSeriesGrpCode = value;
                    OnPropertyChanged(nameof(VlVchSeriesGrpCode));
                    OnPropertyChanged(nameof(IsListingFilterActive));
                    reloadData();
                }
            }
        }

        public string? VlVchSeriesGrpName
        {
            get => _vlVchSeriesGrpName;
            set => SetProperty(ref _vlVchSeriesGrpName, value);
        }

        public long? VlVchSeriesCode
        {
            get => _vlVchSeriesCode;
            set
            {
                if (_vlVchSeriesCode != value)
                {
                    _vlVchSeriesCode = value;
                    OnPropertyChanged(nameof(VlVchSeriesCode));
                    OnPropertyChanged(nameof(IsListingFilterActive));
                    reloadData();
                }
            }
        }

        public string? VlVchSeriesName
        {
            get => _vlVchSeriesName;
            set => SetProperty(ref _vlVchSeriesName, value);
        }

        public long? VlBranchCode
        {
            get => _vlBranchCode;
            set
            {
                if (_vlBranchCode != value)
                {
                    _vlBranchCode = value;
                    OnPropertyChanged(nameof(VlBranchCode));
                    OnPropertyChanged(nameof(IsListingFilterActive));
                    reloadData();
                }
            }
        }

        public string? VlBranchName
        {
            get => _vlBranchName;
            set => SetProperty(ref _vlBranchName, value);
        }

        /// <summary>
        /// True when a forced code applies to the current user, or any listing code is set and
        /// non-zero. Negative codes count as active here, while buildFilterCriteria uses only a
        /// positive master series group code.
        /// </summary>
        public bool IsListingFilterActive =>
            subUserForcedMsg() > 0
            || (_vlMastSeriesGrpCode.HasValue && _vlMastSeriesGrpCode.Value != 0)
            || (_vlVchSeriesGrpCode.HasValue && _vlVchSeriesGrpCode.Value != 0)
            || (_vlVchSeriesCode.HasValue && _vlVchSeriesCode.Value != 0)
            || (_vlBranchCode.HasValue && _vlBranchCode.Value != 0);

        /// <summary>
        /// False when the service field is null; otherwise the service decides per voucher type.
        /// </summary>
        public bool IsListingFilterAvailable => _vchService?.isFilterAvailable(VoucherType) ?? false;

        /// <summary>
        /// Resolves the forced code lazily and caches it. A negative result is not kept, so it is
        /// resolved again on the next call.
        /// </summary>
        private long subUserForcedMsg()
        {
            if (_cachedForcedMsg < 0)
            {
                _cachedForcedMsg = ListingFilterOptionsBuilder.resolveForcedMsgCodeForCurUser();
            }
            return _cachedForcedMsg;
        }

        /// <summary>
        /// Builds the criteria sent with every page, preload and totals query, or null when nothing
        /// narrows the list. A forced code wins over the user's master series group choice.
        /// Example: no forced code, master group null, branch 7: the filter is active, so the
        /// criteria carry BranchCode 7 and a null MastSeriesGrpCode.
        /// </summary>
        internal VchListingFilterCriteria? buildFilterCriteria()
        {
            long forcedMsg = subUserForcedMsg();
            long? mastSeriesGrpCode;
            if (forcedMsg > 0)
                mastSeriesGrpCode = forcedMsg;
            else if (_vlMastSeriesGrpCode.HasValue && _vlMastSeriesGrpCode.Value > 0)
                mastSeriesGrpCode = _vlMastSeriesGrpCode;
            else
                mastSeriesGrpCode = null;

            // Returns null only when no filter is active and no master group was chosen. The other
            // three codes are copied as they are, null or not.
            if (!IsListingFilterActive && !mastSeriesGrpCode.HasValue)
                return null;

            return new VchListingFilterCriteria
            {
                MastSeriesGrpCode = mastSeriesGrpCode,
                VchSeriesGrpCode = _vlVchSeriesGrpCode,
                VchSeriesCode = _vlVchSeriesCode,
                BranchCode = _vlBranchCode
            };
        }

        /// <summary>
        /// The report id and section come from the config. Every PrintRequested raise passes them
        /// together with the voucher code and a mode.
        /// </summary>
        public int VchRepId => _config?.RepId ?? 0;

        public RepoptionSection VchRepSection => _config?.RepSection ?? RepoptionSection.Sale;

        /// <summary>
        /// The arguments are the report section, the report id, the voucher code and the mode.
        /// </summary>
        public event Action<RepoptionSection, int, long, int>? PrintRequested;

        public event Action<long, short>? DuplicateRequested;

        public event Action<long>? EWayBillRequested;
        public event Action<long>? EInvoiceRequested;

        /// <summary>
        /// Raised by reloadData after a load when a static highlight code was set, taking
        /// precedence over FocusFirstRowRequested.
        /// </summary>
        public event Action<long>? HighlightVoucherRequested;
        public event Action? FocusFirstRowRequested;
        public event Action? ExportListRequested;

        public List<string> AvailableActions => _config?.AvailableActions ?? new List<string>();

        /// <summary>
        /// Tab names here must match the names that getTabCount, applyFilters and dbStatusFilter
        /// test for. A name getTabCount does not map shows a count of 0.
        /// </summary>
        public List<string> StatusTabs => _config?.StatusTabs ?? new List<string> { "All", "Overdue", "Pending", "Cleared", "Hold" };

        public bool PresetsIsNotVisible => _config?.PresetsIsNotVisible ?? false;
        #endregion

        #region Column Headers (Dynamic)

        /// <summary>
        /// Switches with the view, because the item-wise view has its own header set in the config.
        /// </summary>
        public List<ReportHeaderDTO> ColumnHeaders
        {
            get
            {
                if (_currentViewType == ViewType.ItemWise)
                {
                    return _config?.ItemWiseColumnHeaders ?? new List<ReportHeaderDTO>();
                }
                return _config?.ColumnHeaders ?? new List<ReportHeaderDTO>();
            }
        }

        /// <summary>
        /// Assigned directly in the constructor for types 5 and 8, and through the private setter
        /// afterwards. Many methods pick _allItemWiseInvoices or _allInvoices from it.
        /// </summary>
        private ViewType _currentViewType;
        public ViewType CurrentViewType
        {
            get => _currentViewType;
            private set
            {
                // A real change re-derives _loadedCount for the view being shown, refreshes the
                // header and total-label bindings, rebuilds FilteredInvoices from that view's
                // rows, refilters and recounts the tabs. _totalCount is left as the last query set
                // it.
                if (SetProperty(ref _currentViewType, value))
                {
                    OnPropertyChanged(nameof(ColumnHeaders));
                    // Item-wise rows count one per voucher, as rows with a non-blank C1.
                    if (_currentViewType == ViewType.ItemWise)
                        _loadedCount = _allItemWiseInvoices.Count(i => !string.IsNullOrWhiteSpace(i.C1));
                    else
                        _loadedCount = _allInvoices.Count;
                    OnPropertyChanged(nameof(TotalLabel1));
                    OnPropertyChanged(nameof(TotalLabel2));
                    OnPropertyChanged(nameof(ShowTotalLabel1));
                    OnPropertyChanged(nameof(ShowTotalLabel2));
                    // Rebuild the filtered collection from the backing collection of the new view
                    initializeFilteredCollection();
                    applyFilters();
                    updateTabCounts();
                }
            }
        }

        #endregion

        #region Totals & Summary Properties

        public decimal TotalAmount
        {
            get => _totalAmount;
            private set
            {
                if (SetProperty(ref _totalAmount, value))
                {
                    // The formatted text changes only when the value does. The number of decimals
                    // comes from the company setting, so 1234.5 with two decimals shows as
                    // ₹1,234.50 in a culture that groups digits by thousands.
                    TotalAmountFormatted = "₹" + _totalAmount.ToString("N" + CompSettings.CurDecimal.ToString());
                }
            }
        }

        public decimal TotalBalance
        {
            get => _totalBalance;
            private set
            {
                if (SetProperty(ref _totalBalance, value))
                {
                    TotalBalanceFormatted = "₹" + _totalBalance.ToString("N" + CompSettings.CurDecimal.ToString());
                }
            }
        }

        public int TotalRows
        {
            get => _totalRows;
            private set => SetProperty(ref _totalRows, value);
        }

        public string TotalAmountFormatted
        {
            get => _totalAmountFormatted;
            private set => SetProperty(ref _totalAmountFormatted, value);
        }

        public string TotalBalanceFormatted
        {
            get => _totalBalanceFormatted;
            private set => SetProperty(ref _totalBalanceFormatted, value);
        }

        /// <summary>
        /// The label text comes from the config for the voucher type and view, and an empty label
        /// hides the amount total.
        /// </summary>
        public string TotalLabel1 => Vch_ListingConfig.GetTotalLabel1(_config.VoucherType, CurrentViewType);

        /// <summary>
        /// Visible only when the label is non-empty, the amount column used by the totals is among
        /// the headers, and UpdateTotalLabel1Visibility last reported that column as shown. The
        /// column is C5 for types 15 to 18 and for types 14 and 19 under double entry, and C4
        /// otherwise, the same columns updateTotals sums.
        /// </summary>
        public Visibility ShowTotalLabel1
        {
            get
            {
                if (string.IsNullOrEmpty(TotalLabel1)) return Visibility.Collapsed;

                string? bindingPathToCheck = "C4";
                if (_config.VoucherType == 16 || _config.VoucherType == 15
                    || (_config.VoucherType == 19 || _config.VoucherType == 14) && CompSettings.DoubleEntry)
                {
                    bindingPathToCheck = "C5";
                }
                else if (_config.VoucherType == 17 || _config.VoucherType == 18)
                {
                    bindingPathToCheck = "C5";
                }

                if (!ColumnHeaders.Any(h => h.BindingPath == bindingPathToCheck)) return Visibility.Collapsed;
                if (!_totalAmountColumnVisible) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public string TotalLabel2 => Vch_ListingConfig.GetTotalLabel2(_config.VoucherType, CurrentViewType);

        /// <summary>
        /// Picks the balance column per type the same way updateTotals does: C6 in general, C7 for
        /// types 14 and 19 without double entry, and C19 for type 8. For type 8, and for types 14
        /// and 19 under double entry, the visibility flag is not consulted.
        /// </summary>
        public Visibility ShowTotalLabel2
        {
            get
            {
                if (string.IsNullOrEmpty(TotalLabel2)) return Visibility.Collapsed;

                string? bindingPathToCheck = null;
                if (_config.VoucherType == 19 || _config.VoucherType == 14)
                {
                    if (CompSettings.DoubleEntry)
                    {
                        bindingPathToCheck = "C6";
                        if (!ColumnHeaders.Any(h => h.BindingPath == bindingPathToCheck)) return Visibility.Collapsed;
                        return Visibility.Visible;
                    }
                    bindingPathToCheck = "C7";
                }
                else if (_config.VoucherType == 17 || _config.VoucherType == 18)
                {
                    bindingPathToCheck = "C6";
                }
                else if (_config.VoucherType == 16 || _config.VoucherType == 15)
                {
                    bindingPathToCheck = "C6";
                }
                else if (_config.VoucherType == 8)
                {
                    if (!ColumnHeaders.Any(h => h.BindingPath == "C19")) return Visibility.Collapsed;
                    return Visibility.Visible;
                }
                else
                {
                    bindingPathToCheck = "C6";
                }

                if (!ColumnHeaders.Any(h => h.BindingPath == bindingPathToCheck)) return Visibility.Collapsed;
                if (!_totalBalanceColumnVisible) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Records whether the amount column is visible, and refreshes the binding only when the
        /// value changes.
        /// </summary>
        public void UpdateTotalLabel1Visibility(bool isVisible)
        {
            if (_totalAmountColumnVisible != isVisible)
            {
                _totalAmountColumnVisible = isVisible;
                OnPropertyChanged(nameof(ShowTotalLabel1));
            }
        }

        public void UpdateTotalLabel2Visibility(bool isVisible)
        {
            if (_totalBalanceColumnVisible != isVisible)
            {
                _totalBalanceColumnVisible = isVisible;
                OnPropertyChanged(nameof(ShowTotalLabel2));
            }
        }

        /// <summary>
        /// Counts distinct vouchers in the item-wise view and checked rows otherwise. A change also
        /// refreshes ShowBulkActions.
        /// </summary>
        public int SelectedCount
        {
            get => _selectedCount;
            private set
            {
                if (SetProperty(ref _selectedCount, value))
                {
                    OnPropertyChanged(nameof(ShowBulkActions));
                }
            }
        }

        public Visibility ShowBulkActions => SelectedCount > 0 ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// A three-state header checkbox: true when every visible row is checked, false when none
        /// are or the list is empty, and null for a mix.
        /// </summary>
        public bool? IsAllSelected
        {
            get
            {
                if (!FilteredInvoices.Any()) return false;

                var allSelected = FilteredInvoices.All(i => i.IsSelected);
                var noneSelected = FilteredInvoices.All(i => !i.IsSelected);

                if (allSelected) return true;
                if (noneSelected) return false;
                return null; // Indeterminate state - some items selected
            }
        }




        /// <summary>
        /// Tab counters whose meaning depends on the voucher type. getTabCount maps tab names onto
        /// them, for example New Ref onto OverdueCount for return vouchers, and Partially onto
        /// OverdueCount for quotations, orders and the two material types.
        /// </summary>
        public int AllCount
        {
            get => _allCount;
            private set => SetProperty(ref _allCount, value);
        }

        public int OverdueCount
        {
            get => _overdueCount;
            private set => SetProperty(ref _overdueCount, value);
        }

        public int PendingCount
        {
            get => _pendingCount;
            private set => SetProperty(ref _pendingCount, value);
        }

        public int ClearedCount
        {
            get => _clearedCount;
            private set => SetProperty(ref _clearedCount, value);
        }

        public int PartialCount
        {
            get => _partialCount;
            private set => SetProperty(ref _partialCount, value);
        }

        public int HoldCount
        {
            get => _holdCount;
            private set => SetProperty(ref _holdCount, value);
        }


        #region Lazy Loading & Pagination

        /// <summary>
        /// First pages and scroll pages are 100 rows, with or without a search.
        /// ensureCompleteSetLoadedAsync switches scroll fetches to 500 rows through _bulkLoading.
        /// </summary>
        private const int InitialPageSize = 100;
        private const int PageSize = 100;          // scroll batch
        private const int BulkPageSize = 500;      // bulk loads

        private const int SearchPageSize = 100;
        private bool _hasMoreData = true;
        private int _loadedCount = 0;
        private int _totalCount = 0;
        private bool _includeTaxAmounts = false; // mirrors the visible tax columns (C11/C12)
        /// <summary>
        /// Search options toggled through the Set methods below and passed to every page query.
        /// </summary>
        private bool _searchSeries = false;
        private bool _searchHsn = false;
        /// <summary>
        /// _isLoadingMore blocks overlapping scroll fetches and preloads, _isPreloading blocks a
        /// second preload, and _bulkLoading switches to the bulk page size and turns preloading
        /// off.
        /// </summary>
        private bool _isLoadingMore = false;
        private bool _isPreloading;
        private bool _bulkLoading;
        /// <summary>
        /// One page fetched ahead by preloadNextPage and tagged with the view it was fetched for.
        /// loadMorePageAsync uses it only when the tag matches the current view, and every reload
        /// and view switch drops it.
        /// </summary>
        private List<VoucherRowItem>? _preloadedNextPage;
        private ViewType _preloadedViewType;

        // DB-computed totals for the currently loaded filter/date range. While present, applyTotalsSnapshot()
        // paints the totals panel from it instead of summing the loaded rows.
        private volatile VchListingTotalsDTO? _dbTotalsSnapshot;

        // Sequence token for loadTotalsAsync; only the latest request writes its result.
        private int _totalsRequestId;

        public bool HasMoreData => _hasMoreData;
        public bool IsLoadingMore => _isLoadingMore;

        // Generation counter for reloadData(). A call that sees a newer number after waiting at the gate bails out.
        private int _reloadVersion;

        // Set once the view has finished wiring; reloadData is skipped until then.
        private bool _initializationComplete = false;
        #endregion
        #endregion

        /// <summary>
        /// Static, so it is shared by all listing instances: the next reloadData of any instance
        /// raises the highlight for this code and resets it to 0.
        /// </summary>
        public static void SetVchToHighlight(long vchCode)
        {
            _highlightVchCode = vchCode;
        }

        /// <summary>
        /// A one-shot flag shared by all instances: CheckAndClearNeedsRefresh returns true once per
        /// SetNeedsRefresh call and false until the flag is set again.
        /// </summary>
        public static void SetNeedsRefresh() => _needsRefresh = true;
        public static bool CheckAndClearNeedsRefresh()
        {
            if (_needsRefresh) { _needsRefresh = false; return true; }
            return false;
        }


        /// <summary>
        /// Parks a date filter in static fields for the next listing to pick up.
        /// GetAndClearSavedDateFilter hands it over once and resets all four fields.
        /// </summary>
        public static void SaveDateFilter(DateTime? filterFrom, DateTime? filterTo, string? dateFilterLabel = null, DateFilterKey? filterKey = null)
        {
            _savedFilterFrom = filterFrom;
            _savedFilterTo = filterTo;
            _savedDateFilterLabel = dateFilterLabel;
            _savedDateFilterKey = filterKey;
        }

        public static (DateTime? from, DateTime? to, string? label, DateFilterKey? filterKey) GetAndClearSavedDateFilter()
        {
            var val = (_savedFilterFrom, _savedFilterTo, _savedDateFilterLabel, _savedDateFilterKey);
            _savedFilterFrom = null;
            _savedFilterTo = null;
            _savedDateFilterLabel = null;
            _savedDateFilterKey = null;
            return val;
        }

        /// <summary>
        /// True when either saved date is set; the label and key alone do not count.
        /// </summary>
        public static bool HasSavedDateFilter => _savedFilterFrom.HasValue || _savedFilterTo.HasValue;

        #region  Public Methods

        // Called by the view after InitializeComponent + ViewModel wiring is done.
        // Refreshes the config and kicks off the first reloadData, which is gated until this point.
        public void completeInitialization()
        {
            // The flags change first, because reloadData returns early until
            // _initializationComplete is true and must run at the end of this method.
            _isInitializing = false;
            _initializationComplete = true;
            _focusFirstRowAfterLoad = true;

            // The config is fetched again for the same type, and the bindings derived from it are
            // refreshed so the view reads them from the new instance.
            _config = Vch_ListingConfig.getConfig(_config?.VoucherType ?? 9);

            OnPropertyChanged(nameof(ColumnHeaders));
            OnPropertyChanged(nameof(StatusTabs));
            OnPropertyChanged(nameof(AvailableActions));
            OnPropertyChanged(nameof(PresetsIsNotVisible));
            OnPropertyChanged(nameof(TotalLabel1));
            OnPropertyChanged(nameof(TotalLabel2));
            OnPropertyChanged(nameof(ShowTotalLabel1));
            OnPropertyChanged(nameof(ShowTotalLabel2));
            OnPropertyChanged(nameof(VoucherType));

            // The tax-column flag must be known before the first query, since the voucher-wise
            // loaders pass it to the service.
            refreshIncludeTaxAmounts();
            downloadMobileAppData();
            reloadData();
        }

        /// <summary>
        /// Downloads mobile app data through the cloud-sync process object when cloud sync is on. A
        /// static gate lets only one download run across all instances and skips a new one within 3
        /// seconds of the last finish. It runs on the calling thread before the reload starts, and
        /// any failure is ignored.
        /// </summary>
        private void downloadMobileAppData()
        {
            if (!CompSettings.EnableCloudSync) return;

            lock (_mobileDownloadGate)
            {
                if (_mobileDownloadRunning) return;
                // Example: a download that finished at t=10 s turns requests away until t=13 s, so
                // a request at t=12 s returns at once.
                if (DateTime.UtcNow - _mobileDownloadFinishedUtc < _mobileDownloadCooldown) return;
                _mobileDownloadRunning = true;
            }
            try
            {
                // The download runs only when the credentials check succeeds. The check and the
                // download run outside the lock, which is held only to test and flip the running
                // flag.
                if (CSLoginService.Instance.ValidateBDEPIDForCloudSync(out var bdepId, out var bdepPass, out _,
                        out bool degradedMode, out _, out _, out _, out _))
                {
                    bool mgDataVerAccepted = false;
                    string onlineMgDataVer = "";
                    bool isSystemUser = true;
                    // The call is resolved at run time through dynamic, so a missing method or a
                    // wrong signature surfaces only as an exception, which the catch below
                    // ignores.
                    dynamic cloud = BusyObj.cProcess;
                    cloud.DownloadMobileData(bdepId, bdepPass, ref mgDataVerAccepted, ref onlineMgDataVer, ref isSystemUser);
                }
            }
            catch
            {
            }
            finally
            {
                // The finish time is stamped even after a failure, so a failing download is also
                // retried no sooner than the cooldown.
                lock (_mobileDownloadGate)
                {
                    _mobileDownloadRunning = false;
                    _mobileDownloadFinishedUtc = DateTime.UtcNow;
                }
            }
        }

        /// <summary>
        /// Sets both dates with the setters' side effects turned off, so nothing reloads or
        /// refilters here; completeInitialization or the next reload picks up the range. If either
        /// date is null, nothing changes, including the label.
        /// </summary>
        public void setInitialDateFilter(DateTime? filterFrom, DateTime? filterTo, string? dateFilterLabel = null)
        {
            if (filterFrom.HasValue && filterTo.HasValue)
            {
                _isInitializing = true;
                FilterFrom = filterFrom;
                FilterTo = filterTo;
                if (!string.IsNullOrEmpty(dateFilterLabel))
                {
                    DateFilterLabel = dateFilterLabel;
                }
                _isInitializing = false;
            }
        }

        private void cascadeDeleteVoucherImage(long vchCode)
        {
            // Skipped when GlobalVars.provider is 1, and for codes that are not positive.
            if (GlobalVars.provider == 1) return;
            if (vchCode <= 0) return;
            try
            {
                // The image repository keys on an int, and a missing repository is skipped by the
                // null-conditional call.
                ServiceRegistry.Resolve<IImageRepository>()
                    ?.deleteImageFromDatabase((int)vchCode, Controller.Constants.MasterConstants.VOUCHER_IMAGE);
            }
            catch { }
        }

        /// <summary>
        /// The full refresh used after actions that change data: it re-reads the tax-column
        /// visibility, may download mobile data, then reloads through the gate.
        /// </summary>
        public void refreshData()
        {
            refreshIncludeTaxAmounts();
            downloadMobileAppData();
            reloadData();
        }

        /// <summary>
        /// Reads whether the tax columns (C11/C12) are among the saved visible
        /// listing columns and caches the result for the voucher-wise queries.
        /// </summary>
        private void refreshIncludeTaxAmounts()
        {
            try
            {
                string? visible = ListingFiltersService.loadFilters(
                    2, _config.VoucherType, 0)?.VisibleColumns;
                // Example: a saved list of C1, C4,C12 contains C12 after trimming, so tax amounts
                // are included. A null or empty list, or a load failure, turns them off.
                _includeTaxAmounts = !string.IsNullOrEmpty(visible)
                    && visible.Split(',').Select(s => s.Trim()).Any(k => k == "C11" || k == "C12");
            }
            catch
            {
                _includeTaxAmounts = false;
            }
        }

        /// <summary>
        /// Called by the listing control when the user toggles the tax amount columns.
        /// </summary>
        public void SetTaxColumnsVisible(bool visible)
        {
            // Only a change does anything.
            if (_includeTaxAmounts == visible) return;
            _includeTaxAmounts = visible;
            if (visible)
            {
                // Showing the tax columns needs them in the query, so reload.
                // Hiding them keeps the loaded rows; the grid just hides the columns.
                reloadData();
            }
        }

        /// <summary>
        /// Called by the listing control when the user toggles "Search By Series".
        /// </summary>
        public void SetSeriesColumnVisible(bool visible)
        {
            if (_searchSeries == visible) return;
            _searchSeries = visible;
            // Only matters while a search term is active; otherwise the next fetch picks up the flag.
            if (!string.IsNullOrWhiteSpace(SearchTerm))
                reloadData();
        }

        /// <summary>
        /// Called by the listing control when the user toggles "Search By HSN Code".
        /// </summary>
        public void SetHsnColumnVisible(bool visible)
        {
            // Same rule as the series option: a reload happens only while a search term is active.
            if (_searchHsn == visible) return;
            _searchHsn = visible;
            if (!string.IsNullOrWhiteSpace(SearchTerm))
                reloadData();
        }

        /// <summary>
        /// _isHeaderUpdating stops Row_PropertyChanged from recounting, and from spreading the
        /// selection across item rows, on every single row change. The count and the header state
        /// are updated once at the end.
        /// </summary>
        public void selectAllInvoices(bool selectAll)
        {
            _isHeaderUpdating = true;
            foreach (var invoice in FilteredInvoices)
            {
                invoice.IsSelected = selectAll;
            }
            _isHeaderUpdating = false;
            updateSelectedCount();
            OnPropertyChanged(nameof(IsAllSelected));
        }

        /// <summary>
        /// Clears any leftover checkbox selection when the user switches filter tabs,
        /// so the bulk action bar doesn't reflect rows the user can no longer see.
        /// No-op when nothing is checked.
        /// </summary>
        private void clearSelectionState()
        {
            if (FilteredInvoices == null || FilteredInvoices.Count == 0) return;
            if (FilteredInvoices.All(i => !i.IsSelected)) return;

            _isHeaderUpdating = true;
            foreach (var invoice in FilteredInvoices)
                invoice.IsSelected = false;
            _isHeaderUpdating = false;

            updateSelectedCount();
            OnPropertyChanged(nameof(IsAllSelected));
        }

        /// <summary>
        /// Rows without a positive L1 are left out. In the item-wise view one voucher can still
        /// appear several times, so the bulk actions deduplicate by L1.
        /// </summary>
        public List<VoucherRowItem> getSelectedInvoices()
        {
            return FilteredInvoices.Where(i => i.IsSelected && i.L1 > 0).ToList();
        }

        /// <summary>
        /// An async void wrapper for the view's scroll handler. Exceptions inside loadMorePageAsync
        /// are caught there.
        /// </summary>
        public async void loadMoreData()
        {
            await loadMorePageAsync();
        }


        // The scroll-bottom fetch: loads the next page after the rows already loaded (skip = _loadedCount).
        private async Task loadMorePageAsync()
        {
            // Skips while another page is being fetched, when there is no more data, or when the
            // date range is incomplete.
            if (_isLoadingMore || !_hasMoreData) return;
            if (!FilterFrom.HasValue || !FilterTo.HasValue) return;

            _isLoadingMore = true;
            // Snapshot of the reload generation: a reload started while this page is being fetched
            // makes the page stale, and it is then dropped.
            int loadVersion = _reloadVersion;
            var __swMore = System.Diagnostics.Stopwatch.StartNew();
            // A preloaded page is used only if it is non-empty and was fetched for the view now
            // shown.
            bool __preHit = _preloadedNextPage != null && _preloadedNextPage.Count > 0 && _preloadedViewType == _currentViewType;
            ScrollFetchBusyChanged?.Invoke(true);
            try
            {
                int vchType = _config.VoucherType;
                DateTime dateFrom = FilterFrom.Value;
                DateTime dateTo = FilterTo.Value;
                string search = SearchTerm;
                string? statusFilter = dbStatusFilter();
                // skip is the loaded count, so the next page starts right after the rows already
                // loaded. For the item-wise view and for accounting vouchers that count is the
                // number of non-blank C1 rows, not of all rows.
                int take = _bulkLoading ? BulkPageSize : PageSize;
                int skip = _loadedCount;
                VchListingTimingLog.WriteMarker($"SCROLL loadMore START skip={skip} preloaded={(__preHit ? "HIT" : "MISS")} view={_currentViewType}");

                var newRows = new List<VoucherRowItem>();

                if (_currentViewType == ViewType.ItemWise)
                {
                    // A voucher whose items continue from the previous page gets its
                    // invoice-level columns blanked on the continuation rows.
                    List<ReportRowsDTO>? itemWisePage;
                    if (__preHit)
                    {
                        // Preloaded item-wise rows were wrapped without blanking, so they are
                        // turned back into their row data here and go through the same blanking as
                        // a freshly queried page.
                        itemWisePage = _preloadedNextPage!.Select(item => item.getRowData()).ToList();
                        _preloadedNextPage = null;
                    }
                    else
                    {
                        // A preload that does not fit is dropped before querying, so it cannot be
                        // served after this page.
                        _preloadedNextPage = null;
                        // Tax amounts are not requested for item-wise scroll pages, unlike the
                        // first item-wise page.
                        var result = await Task.Run(() => _vchService.getVchList4ItemWisePaged(
                            vchType, skip, take, dateFrom, dateTo,
                            tranTypeFilter:   _tranTypeFilter,
                            searchTerm:       search,
                            includeTaxAmounts: false,
                            filterCriteria:   buildFilterCriteria(),
                            searchSeries:     _searchSeries,
                            searchHsn:        _searchHsn));
                        itemWisePage = result.rows;
                        // A stale page returns without touching the collections, and the finally
                        // block leaves _isLoadingMore to the reload.
                        if (loadVersion != _reloadVersion) return;
                    }
                    if (itemWisePage != null && itemWisePage.Count > 0)
                    {
                        long prevVchCode = 0;
                        bool isFirstLoadedBatch = true;
                        {
                            // We're appending, not replacing: continue from the last loaded row
                            if (_allItemWiseInvoices.Count > 0)
                            {
                                var lastLoaded = _allItemWiseInvoices[_allItemWiseInvoices.Count - 1];
                                // Seeds the continuation check with the last loaded row's L1, so a
                                // voucher split across the page boundary gets its invoice columns
                                // blanked on the new page's rows.
                                if (lastLoaded.getRowData().L1 > 0)
                                {
                                    prevVchCode = lastLoaded.getRowData().L1;
                                    isFirstLoadedBatch = false;
                                }
                            }
                        }
                        foreach (var r in itemWisePage!)
                        {
                            // Example: the last loaded row has L1 40 and the page holds rows with
                            // L1 40, 40, 41; the first two are blanked and the 41 row keeps its
                            // columns. For type 8, C17 to C19 are kept on every row.
                            if (!isFirstLoadedBatch && r.L1 == prevVchCode)
                            {
                                r.C1 = string.Empty;  // Inv Date
                                r.C2 = string.Empty;  // Inv No.
                                r.C3 = string.Empty;  // Party
                                r.C5 = string.Empty;
                                r.C6 = string.Empty;
                                r.C7 = string.Empty;
                                r.C8 = string.Empty;
                                r.C9 = string.Empty;
                                r.C10 = string.Empty;
                                if (_config?.VoucherType != 8)
                                {
                                    r.C17 = string.Empty;
                                    r.C18 = string.Empty;
                                    r.C19 = string.Empty;
                                }
                                r.C20 = string.Empty;
                                r.C21 = string.Empty;
                            }
                            prevVchCode = r.L1;
                            isFirstLoadedBatch = false;
                            { var allItemWise = new VoucherRowItem(r); allItemWise.PropertyChanged += Row_PropertyChanged; _allItemWiseInvoices.Add(allItemWise); newRows.Add(allItemWise); }
                        }
                        // Counting non-blank C1 rows after the blanking gives one per voucher, and
                        // _hasMoreData turns false once that count reaches the query's total.
                        _loadedCount = _allItemWiseInvoices.Count(i => !string.IsNullOrWhiteSpace(i.C1));
                        _hasMoreData = _loadedCount < _totalCount;
                        updateTabCounts();
                    }
                    else
                    {
                        // An empty page ends paging even if _totalCount is larger.
                        _hasMoreData = false;
                    }
                }
                else
                {
                    // Match reloadData's non-item-wise path: accounting vouchers or voucher-wise listing
                    var __swFetch = System.Diagnostics.Stopwatch.StartNew();
                    List<VoucherRowItem>? page;
                    if (__preHit)
                    {
                        // Preloaded voucher-wise rows are used as they are, and the handler is
                        // attached in the loop below.
                        page = _preloadedNextPage;
                        _preloadedNextPage = null;
                    }
                    else
                    {
                        _preloadedNextPage = null;
                        // The same query choice as the first page: the accounting query for
                        // accounting vouchers, and otherwise the voucher-wise query with the
                        // status filter. iSRpt is false for scroll pages and true for first pages.
                        var result = await Task.Run(() => isAccountingVch(vchType)
                            ? _vchService.getVchList4AccountingVchPaged(
                                vchType, skip, take, dateFrom, dateTo,
                                searchTerm:       search,
                                iSRpt:            false,
                                filterCriteria:   buildFilterCriteria(),
                                searchSeries:     _searchSeries)
                            : _vchService.getVchList4VchWisePaged(
                                vchType, skip, take, dateFrom, dateTo,
                                tranTypeFilter:   _tranTypeFilter,
                                searchTerm:       search,
                                includeTaxAmounts: _includeTaxAmounts,
                                iSRpt:            false,
                                statusFilter:     statusFilter,
                                filterCriteria:   buildFilterCriteria(),
                                searchSeries:     _searchSeries));
                        page = result.rows?.Select(d => new VoucherRowItem(d)).ToList();
                        if (loadVersion != _reloadVersion) return;
                    }
                    VchListingTimingLog.Write($"  SCROLL fetch ({(__preHit ? "preloaded HIT" : "DB MISS")}) rows={page?.Count ?? 0}", __swFetch.ElapsedMilliseconds);
                    if (page != null && page.Count > 0)
                    {
                        var __swAdd = System.Diagnostics.Stopwatch.StartNew();
                        foreach (var item in page)
                        {
                            item.PropertyChanged += Row_PropertyChanged;
                            _allInvoices.Add(item);
                            newRows.Add(item);
                        }
                        VchListingTimingLog.Write($"  SCROLL row add n={newRows.Count}", __swAdd.ElapsedMilliseconds);
                        // Accounting rows count one per non-blank C1, as in loadAccountingVchData,
                        // while other types count every row.
                        if (isAccountingVch(vchType))
                            _loadedCount = _allInvoices.Count(i => !string.IsNullOrWhiteSpace(i.C1));
                        else
                            _loadedCount = _allInvoices.Count;
                        _hasMoreData = _loadedCount < _totalCount;
                        updateTabCounts();
                    }
                    else
                    {
                        _hasMoreData = false;
                    }
                }

                var __swFlat = System.Diagnostics.Stopwatch.StartNew();
                // Runs for an empty page too, in which case it falls back to applyFilters.
                appendPageRows(newRows);
                VchListingTimingLog.Write($"  SCROLL append (FilteredInvoices) rows={newRows.Count}", __swFlat.ElapsedMilliseconds);
            }
            catch (Exception ex)
            {
            }
            finally
            {
                ScrollFetchBusyChanged?.Invoke(false);
                VchListingTimingLog.Write($"SCROLL loadMore TOTAL loaded={_loadedCount}/{_totalCount}", __swMore.ElapsedMilliseconds);
                // Starts the next background preload once the current fetch has finished and
                // _isLoadingMore is clear again. A fetch overtaken by a reload leaves both to the
                // reload, which resets _isLoadingMore and preloads after its own first page.
                if (loadVersion == _reloadVersion)
                {
                    _isLoadingMore = false;
                    preloadNextPage();
                }
            }
        }

        /// <summary>
        /// Appends the just-loaded page to FilteredInvoices instead of re-filtering every loaded row.
        /// Falls back to applyFilters() when a tab filter has to be applied locally, when
        /// FilteredInvoices is missing, or when there are no new rows.
        /// </summary>
        private void appendPageRows(List<VoucherRowItem> newRows)
        {
            // The fast path appends the new rows to the bound list as they are. It is not taken
            // while a tab filter has to be applied locally, since the new rows would bypass it; in
            // that case, and when there are no new rows, the whole list is rebuilt through
            // applyFilters.
            if ((!isDbStatusApplied() && !string.IsNullOrWhiteSpace(ActiveFilter) && !ActiveFilter.Equals("All", StringComparison.OrdinalIgnoreCase))
                || FilteredInvoices == null || newRows == null || newRows.Count == 0)
            {
                applyFilters();
                return;
            }

            // The checked state is carried over to the new rows only if every visible row was
            // checked.
            bool wasAllSelected = FilteredInvoices.Count > 0
                && FilteredInvoices.All(i => i.IsSelected);

            // _isHeaderUpdating keeps these checkbox changes from reaching Row_PropertyChanged one
            // at a time.
            _isHeaderUpdating = true;
            foreach (var row in newRows)
            {
                if (wasAllSelected) row.IsSelected = true;
                FilteredInvoices.Add(row);
            }
            _isHeaderUpdating = false;

            if (wasAllSelected)
            {
                updateSelectedCount();
                OnPropertyChanged(nameof(IsAllSelected));
            }

            // Totals are recomputed over every loaded row of the current view, not only the new
            // page. With a DB snapshot present and no tab filter, updateTotals shows the snapshot
            // instead.
            var affectedRows = _currentViewType == ViewType.ItemWise
                ? _allItemWiseInvoices.ToList()
                : _allInvoices.ToList();
            updateTotals(affectedRows);
        }
        /// <summary>
        /// Switches between the voucher-wise and item-wise views. Item-wise rows are queried, with
        /// the loader shown, only while that view has no rows yet; otherwise the switch only
        /// rebuilds the bound list from the rows already in memory.
        /// </summary>
        public async Task switchView(ViewType viewType)
        {
            // A preloaded page belongs to the view it was fetched for, so any switch drops it.
            _preloadedNextPage = null;
            if (viewType != ViewType.ItemWise || (_allItemWiseInvoices != null && _allItemWiseInvoices.Count > 0))
            {
                CurrentViewType = viewType;
                updateTabCounts();
                return;
            }

            // The loader counts as shown only if this block completes, and progressFired then
            // controls both the progress updates and the final hide.
            bool progressFired = false;
            try
            {
                // Reuse the same grid-area loader as the main load path
                LoadingMessage = "Fetching data...";
                IsLoading = true;
                StartListLoadingProgress?.Invoke(TimeSpan.FromSeconds(15));
                progressFired = true;
            }
            catch (Exception ex)
            {
                // Progress UI is best-effort; never fail the switch because progress UI is unavailable
            }

            try
            {
                if (progressFired) UpdateListLoadingProgress?.Invoke(15);

                // Load errors are handled inside loadItemWiseData, which clears the item rows and
                // shows a message. The view still switches afterwards.
                await loadItemWiseData();

                if (progressFired) UpdateListLoadingProgress?.Invoke(85);

                // The view changes after the load, so the setter rebuilds the bound list from the
                // freshly loaded rows.
                CurrentViewType = viewType;

                updateTabCounts();

                if (progressFired) UpdateListLoadingProgress?.Invoke(95);
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (progressFired)
                {
                    try
                    {
                        CompleteListLoadingProgress?.Invoke();
                        IsLoading = false;
                    }
                    catch (Exception ex)
                    {
                        // Hide failure is non-fatal
                    }
                }
            }
        }

        /// <summary>
        /// Sorts while keeping each multi-row voucher together. Only the item-wise view and the
        /// grouped double-entry accounting types are handled; any other list is left untouched.
        /// </summary>
        public void applyGroupedSorting(string sortPath, System.ComponentModel.ListSortDirection direction)
        {
            if (_currentViewType != ViewType.ItemWise && !isDoubleEntryGroupedVch())
            {
                return;
            }

            var current = FilteredInvoices;
            if (current == null || !current.Any()) return;

            // Split the flat list into groups: a row with a key value starts a group,
            // the rows without one belong to the group before them.
            var groups = new List<List<VoucherRowItem>>();
            List<VoucherRowItem>? currentGroup = null;
            // Group starts are rows with a non-blank C1 in voucher-wise lists and rows with a
            // non-blank C2 in the item-wise view.
            bool useFirstColumn = _currentViewType != ViewType.ItemWise;
            foreach (var item in current)
            {
                bool isGroupStart = !string.IsNullOrWhiteSpace(useFirstColumn ? item.C1 : item.C2);
                if (isGroupStart)
                {
                    if (currentGroup != null) groups.Add(currentGroup);
                    currentGroup = new List<VoucherRowItem> { item };
                }
                else if (currentGroup != null)
                {
                    currentGroup.Add(item);
                }
                else
                {
                    // Rows before the first group start form a group of their own, so no row is
                    // lost. Example: rows A (key), a2 (blank), B (key), b2 (blank) give the groups
                    // [A, a2] and [B, b2].
                    currentGroup = new List<VoucherRowItem> { item };
                }
            }
            if (currentGroup != null) groups.Add(currentGroup);

            // Each group sorts by the first non-blank value of the sort column within it
            var propInfo = typeof(VoucherRowItem).GetProperty(sortPath);
            // A group's sort key is its first non-blank value of the sort property, read by
            // reflection. An unknown property name gives every group a null key, and because
            // OrderBy is stable, groups with equal keys keep their order.
            var sortedGroups = groups.OrderBy(group =>
            {
                if (propInfo == null) return (object?)null;
                foreach (var row in group)
                {
                    object? value = propInfo.GetValue(row);
                    if (value != null && !string.IsNullOrWhiteSpace(value.ToString()))
                        return value;
                }
                return null;
            }, new NullableComparer(direction)).ToList();

            var sortedFlat = new List<VoucherRowItem>();
            foreach (var group in sortedGroups)
            {
                sortedFlat.AddRange(group);
            }

            // The bound collection is cleared and refilled in place, so the setter does not run
            // and the row subscriptions stay as they were.
            if (FilteredInvoices != null)
            {
                FilteredInvoices.Clear();
                foreach (var item in sortedFlat)
                {
                    FilteredInvoices.Add(item);
                }
            }
        }

        /// <summary>
        /// Returns the badge count for a tab name, matched case-insensitively. All and a blank name
        /// give AllCount, status tabs map onto the shared counters per voucher type, Receipt and
        /// Payment and the DR_NOTE and CR_NOTE types read the DB snapshot when present, and Hold
        /// applies to every type.
        /// </summary>
        public int getTabCount(string tabName)
        {
            if (string.IsNullOrWhiteSpace(tabName) || tabName.Equals("All", StringComparison.OrdinalIgnoreCase))
                return AllCount;

            int vchType = _config?.VoucherType ?? 9; // Default to Sale

            // Map tab names to counts based on voucher type
            if (vchType == VoucherConstants.SALE_RETURN || vchType == VoucherConstants.PURCHASE_RETURN) // Sale Return / Purchase Return
            {
                if (tabName.Equals("New Ref", StringComparison.OrdinalIgnoreCase))
                    return OverdueCount;
                if (tabName.Equals("Adjusted", StringComparison.OrdinalIgnoreCase))
                    return PendingCount;
                if (tabName.Equals("On Acc", StringComparison.OrdinalIgnoreCase))
                    return PartialCount;
            }
            else if (vchType == VoucherConstants.SALE || vchType == VoucherConstants.PURCHASE) // Sale / Purchase
            {
                if (tabName.Equals("Pending", StringComparison.OrdinalIgnoreCase))
                    return PendingCount;
                if (tabName.Equals("Overdue", StringComparison.OrdinalIgnoreCase))
                    return OverdueCount;
                if (tabName.Equals("Cleared", StringComparison.OrdinalIgnoreCase))
                    return ClearedCount;
                if (tabName.Equals("On Acc", StringComparison.OrdinalIgnoreCase))
                    return PartialCount;
            }
            else if (vchType == VoucherConstants.SALE_QUOTATION || vchType == VoucherConstants.PURCHASE_QUOTATION || vchType == VoucherConstants.SALE_ORDER || vchType == VoucherConstants.PURCHASE_ORDER || vchType == VoucherConstants.MATERIAL_ISSUE || vchType == VoucherConstants.MATERIAL_RECEIPT) // Quotation / Order & Challan
            {
                if (tabName.Equals("Pending", StringComparison.OrdinalIgnoreCase))
                    return PendingCount;
                if (tabName.Equals("Partially", StringComparison.OrdinalIgnoreCase))
                    return OverdueCount;
                if (tabName.Equals("Cleared", StringComparison.OrdinalIgnoreCase))
                    return ClearedCount;
            }
            else if (vchType == VoucherConstants.RECEIPT || vchType == VoucherConstants.PAYMENT) // Bank Receipt / Payment
            {
                // Snapshot counts cover the whole date range, so they are used before the
                // loaded-row fallback below.
                if (_dbTotalsSnapshot != null)
                {
                    if (tabName.Equals("PDC", StringComparison.OrdinalIgnoreCase)) return _dbTotalsSnapshot.PdcCount;
                    if (tabName.Equals("Regular", StringComparison.OrdinalIgnoreCase)) return _dbTotalsSnapshot.RegularCount;
                }
                // Without a snapshot only loaded rows with a non-blank C1 are counted, so the
                // figure can be lower than the real one until every page is loaded.
                var srcBankTxn = _currentViewType == ViewType.ItemWise ? _allItemWiseInvoices : _allInvoices;
                if (tabName.Equals("PDC", StringComparison.OrdinalIgnoreCase)) return srcBankTxn.Count(i => !string.IsNullOrWhiteSpace(i.C1) && !string.IsNullOrWhiteSpace(i.C16) && i.C16.Equals("PDC", StringComparison.OrdinalIgnoreCase));
                if (tabName.Equals("Regular", StringComparison.OrdinalIgnoreCase)) return srcBankTxn.Count(i => !string.IsNullOrWhiteSpace(i.C1) && !string.IsNullOrWhiteSpace(i.C16) && i.C16.Equals("Regular", StringComparison.OrdinalIgnoreCase));
            }
            else if (vchType == VoucherConstants.DR_NOTE || vchType == VoucherConstants.CR_NOTE) // Receipt WDC / Payment WDC
            {
                if (_dbTotalsSnapshot != null)
                {
                    if (tabName.Equals("Pending", StringComparison.OrdinalIgnoreCase)) return _dbTotalsSnapshot.PendingCount;
                    if (tabName.Equals("Partially", StringComparison.OrdinalIgnoreCase)) return _dbTotalsSnapshot.PartialCount;
                    if (tabName.Equals("Cleared", StringComparison.OrdinalIgnoreCase)) return _dbTotalsSnapshot.ClearedCount;
                    if (tabName.Equals("N/A", StringComparison.OrdinalIgnoreCase)) return _dbTotalsSnapshot.NACount;
                }
                var srcWdc = _currentViewType == ViewType.ItemWise ? _allItemWiseInvoices : _allInvoices;
                if (tabName.Equals("Pending", StringComparison.OrdinalIgnoreCase)) return srcWdc.Count(i => !string.IsNullOrWhiteSpace(i.C1) && !string.IsNullOrWhiteSpace(i.C15) && i.C15.Equals("Pending", StringComparison.OrdinalIgnoreCase));
                if (tabName.Equals("Partially", StringComparison.OrdinalIgnoreCase)) return srcWdc.Count(i => !string.IsNullOrWhiteSpace(i.C1) && !string.IsNullOrWhiteSpace(i.C15) && i.C15.Equals("Partial", StringComparison.OrdinalIgnoreCase));
                if (tabName.Equals("Cleared", StringComparison.OrdinalIgnoreCase)) return srcWdc.Count(i => !string.IsNullOrWhiteSpace(i.C1) && !string.IsNullOrWhiteSpace(i.C15) && i.C15.Equals("Cleared", StringComparison.OrdinalIgnoreCase));
                // N/A counts rows whose C15 is blank as well as rows marked N/A.
                if (tabName.Equals("N/A", StringComparison.OrdinalIgnoreCase)) return srcWdc.Count(i => !string.IsNullOrWhiteSpace(i.C1) && (string.IsNullOrWhiteSpace(i.C15) || i.C15.Equals("N/A", StringComparison.OrdinalIgnoreCase)));
            }

            // Common tabs
            if (tabName.Equals("Hold", StringComparison.OrdinalIgnoreCase))
                return HoldCount;

            // A name this method does not map for the voucher type, such as New Ref on a Sale
            // list, counts 0.
            return 0;
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Loads the first voucher-wise page into _allInvoices. The query runs on a thread-pool
        /// thread, and _allInvoices keeps its old rows until the query returns; they are then
        /// cleared and replaced. A failure goes to clearListAfterLoadError.
        /// </summary>
        private async Task loadInvoiceData()
        {
            try
            {
                // Without both dates there is nothing to query, so the list empties and paging
                // stops.
                if (!FilterFrom.HasValue || !FilterTo.HasValue)
                {
                    _allInvoices.Clear();
                    _loadedCount = 0;
                    _totalCount = 0;
                    _hasMoreData = false;
                    return;
                }

                int vchType = _config.VoucherType;
                DateTime dateFrom = FilterFrom.Value;
                DateTime dateTo = FilterTo.Value;

                var tranTypeFilter = _tranTypeFilter;

                // Both sizes are 100, so a search term does not change the size of the first page.
                int pageSize = string.IsNullOrWhiteSpace(SearchTerm) ? PageSize : SearchPageSize;

                string search = SearchTerm;
                string? statusFilter = dbStatusFilter();

                var __swDb = System.Diagnostics.Stopwatch.StartNew();
                var (results, countTotal) = await Task.Run(() =>
                {
                    return _vchService.getVchList4VchWisePaged(
                        vchType, 0, pageSize,
                        dateFrom, dateTo,
                        tranTypeFilter: tranTypeFilter,
                        searchTerm:     search,
                        includeTaxAmounts: _includeTaxAmounts,
                        iSRpt:          true,
                        statusFilter:   statusFilter,
                        filterCriteria: buildFilterCriteria(),
                        searchSeries:   _searchSeries);
                });
                __swDb.Stop();
                VchListingTimingLog.Write($"  getVchList4VchWisePaged (DB) rows={results?.Count ?? 0}", __swDb.ElapsedMilliseconds);

                // _totalCount comes from the query's count, which drives _hasMoreData and the All
                // tab.
                _allInvoices.Clear();
                _loadedCount = 0;
                _totalCount = countTotal;

                if (results != null && results.Count > 0)
                {
                    var __swAdd = System.Diagnostics.Stopwatch.StartNew();
                    foreach (var dto in results)
                    {
                        var item = new VoucherRowItem(dto);
                        item.PropertyChanged += Row_PropertyChanged;
                        _allInvoices.Add(item);
                    }
                    VchListingTimingLog.Write($"  VoucherRowItem ctor + Add loop", __swAdd.ElapsedMilliseconds);
                    _loadedCount = _allInvoices.Count;
                    _hasMoreData = _loadedCount < _totalCount;
                }
                else
                {
                    _hasMoreData = false;
                }

                var __swPreload = System.Diagnostics.Stopwatch.StartNew();
                // Starts fetching the next page in the background without waiting for it.
                preloadNextPage();
                VchListingTimingLog.Write($"  preloadNextPage (kicked off — bg)", __swPreload.ElapsedMilliseconds);
            }
            catch (Exception ex)
            {
                clearListAfterLoadError(_allInvoices, ex);
            }
        }

        /// <summary>
        /// The same flow as loadInvoiceData for accounting voucher types, without the
        /// transaction-type, status and tax options.
        /// </summary>
        private async Task loadAccountingVchData()
        {
            try
            {
                if (!FilterFrom.HasValue || !FilterTo.HasValue)
                {
                    _allInvoices.Clear();
                    _loadedCount = 0;
                    _totalCount = 0;
                    _hasMoreData = false;
                    return;
                }

                int vchType = _config.VoucherType;
                DateTime dateFrom = FilterFrom.Value;
                DateTime dateTo = FilterTo.Value;

                int pageSize = string.IsNullOrWhiteSpace(SearchTerm) ? PageSize : SearchPageSize;

                string search = SearchTerm;

                var __swDb = System.Diagnostics.Stopwatch.StartNew();
                var (results, countTotal) = await Task.Run(() =>
                {
                    return _vchService.getVchList4AccountingVchPaged(
                        vchType, 0, pageSize,
                        dateFrom, dateTo,
                        searchTerm:     search,
                        iSRpt:          true,
                        filterCriteria: buildFilterCriteria(),
                        searchSeries:   _searchSeries);
                });
                __swDb.Stop();
                VchListingTimingLog.Write($"  getVchList4AccountingVchPaged (DB) rows={results?.Count ?? 0}", __swDb.ElapsedMilliseconds);

                _allInvoices.Clear();
                _loadedCount = 0;
                _totalCount = countTotal;

                if (results != null && results.Count > 0)
                {
                    var __swAdd = System.Diagnostics.Stopwatch.StartNew();
                    foreach (var dto in results)
                    {
                        var item = new VoucherRowItem(dto);
                        item.PropertyChanged += Row_PropertyChanged;
                        _allInvoices.Add(item);
                    }
                    VchListingTimingLog.Write($"  VoucherRowItem ctor + Add loop", __swAdd.ElapsedMilliseconds);
                    // For accounting vouchers only rows with a non-blank C1 are counted.
                    if (isAccountingVch(vchType))
                        _loadedCount = _allInvoices.Count(i => !string.IsNullOrWhiteSpace(i.C1));
                    else
                        _loadedCount = _allInvoices.Count;
                    _hasMoreData = _loadedCount < _totalCount;
                }
                else
                {
                    _hasMoreData = false;
                }
                var __swPreload = System.Diagnostics.Stopwatch.StartNew();
                preloadNextPage();
                VchListingTimingLog.Write($"  preloadNextPage (kicked off — bg)", __swPreload.ElapsedMilliseconds);
            }
            catch (Exception ex)
            {
                clearListAfterLoadError(_allInvoices, ex);
            }
        }

        // A failed first-page query empties the list and stops paging, so no old rows stay
        // under reset counters, and tells the user why.
        private void clearListAfterLoadError(ObservableCollection<VoucherRowItem> rows, Exception ex)
        {
            rows.Clear();
            _loadedCount = 0;
            _totalCount = 0;
            _hasMoreData = false;
            PopupService.Instance.ShowError("Error", $"Could not load vouchers.\n\n{ex.Message}");
        }

        /// <summary>
        /// Fetches the next page in the background and caches it, so the next scroll
        /// can be served from memory by loadMorePageAsync().
        /// </summary>
        private async void preloadNextPage()
        {
            // A preload needs more data, no scroll fetch or preload already running, no bulk load,
            // no page already cached and a complete date range.
            if (!_hasMoreData || _isLoadingMore || _isPreloading) return;
            if (_bulkLoading) return;
            // A batch is already cached for the next scroll
            if (_preloadedNextPage != null && _preloadedNextPage.Count > 0) return;
            if (!FilterFrom.HasValue || !FilterTo.HasValue) return;

            _isPreloading = true;
            try
            {
                int vchType = _config.VoucherType;
                DateTime dateFrom = FilterFrom.Value;
                DateTime dateTo = FilterTo.Value;

                // preStart and preloadView are captured before the background task starts. The
                // task itself reads _loadedCount and the filter fields when it runs, so a reload
                // that happens in the meantime can change what is fetched. loadMorePageAsync
                // discards a page whose view does not match.
                // A page fetched while a reload starts is dropped after the await by the version check.
                int preStart = _loadedCount;
                var preloadView = _currentViewType;
                int preVersion = _reloadVersion;
                List<VoucherRowItem>? prePage = null;

                var __swPreload = System.Diagnostics.Stopwatch.StartNew();
                await Task.Run(() =>
                {
                    if (preloadView == ViewType.ItemWise)
                    {
                        var preResult = _vchService.getVchList4ItemWisePaged(
                            vchType, _loadedCount, PageSize, dateFrom, dateTo,
                            tranTypeFilter:   _tranTypeFilter,
                            searchTerm:       SearchTerm,
                            includeTaxAmounts: false,
                            filterCriteria:   buildFilterCriteria(),
                            searchSeries:     _searchSeries,
                            searchHsn:        _searchHsn);
                        if (preResult.rows != null && preResult.rows.Count > 0)
                        {
                            prePage = preResult.rows.Select(dto => new VoucherRowItem(dto)).ToList();
                            // _preloadedViewType is set on the worker thread, while the page
                            // itself is published on the UI thread below only if the reload
                            // generation has not changed.
                            _preloadedViewType = ViewType.ItemWise;
                        }
                    }
                    else
                    {
                        var preResult = isAccountingVch(vchType)
                            ? _vchService.getVchList4AccountingVchPaged(
                                vchType, _loadedCount, PageSize, dateFrom, dateTo,
                                searchTerm:       SearchTerm,
                                iSRpt:            false,
                                filterCriteria:   buildFilterCriteria(),
                                searchSeries:     _searchSeries)
                            : _vchService.getVchList4VchWisePaged(
                                vchType, _loadedCount, PageSize, dateFrom, dateTo,
                                tranTypeFilter:   _tranTypeFilter,
                                searchTerm:       SearchTerm,
                                includeTaxAmounts: _includeTaxAmounts,
                                iSRpt:             false,
                                statusFilter:     dbStatusFilter(),
                                filterCriteria:   buildFilterCriteria(),
                                searchSeries:     _searchSeries);
                        if (preResult.rows != null && preResult.rows.Count > 0)
                        {
                            prePage = preResult.rows.Select(dto => new VoucherRowItem(dto)).ToList();
                            _preloadedViewType = preloadView;
                        }
                    }
                });
                if (prePage != null && preVersion == _reloadVersion) _preloadedNextPage = prePage;
                VchListingTimingLog.Write($"  SCROLL preload bg (skip={preStart}) ready={_preloadedNextPage?.Count ?? 0}", __swPreload.ElapsedMilliseconds);
            }
            catch (Exception ex)
            {
                // Best-effort: on failure the next scroll triggers a normal load
            }
            finally
            {
                // Cleared after success and failure alike, so a failed preload does not block the
                // next one.
                _isPreloading = false;
            }
        }
        /// <summary>
        /// Loads the first item-wise page into _allItemWiseInvoices, blanking the invoice-level
        /// columns on each voucher's continuation rows, then counts vouchers, recounts tabs and
        /// starts a preload.
        /// </summary>
        private async Task loadItemWiseData()
        {
            try
            {
                if (!FilterFrom.HasValue || !FilterTo.HasValue)
                {
                    _allItemWiseInvoices.Clear();
                    _loadedCount = 0;
                    _totalCount = 0;
                    _hasMoreData = false;
                    return;
                }

                int vchType = _config.VoucherType;
                DateTime dateFrom = FilterFrom.Value;
                DateTime dateTo = FilterTo.Value;

                // Same tran_type narrowing as the voucher-wise view
                var tranTypeFilter = _tranTypeFilter;

                int pageSize = string.IsNullOrWhiteSpace(SearchTerm) ? PageSize : SearchPageSize;
                string search = SearchTerm;

                var __swDb = System.Diagnostics.Stopwatch.StartNew();
                var (results, countTotal) = await Task.Run(() =>
                {
                    // The first item-wise page asks for tax amounts, whereas item-wise scroll
                    // pages and preloads do not.
                    return _vchService.getVchList4ItemWisePaged(
                        vchType, 0, pageSize,
                        dateFrom, dateTo,
                        tranTypeFilter:   tranTypeFilter,
                        searchTerm:       search,
                        includeTaxAmounts: true,
                        filterCriteria:   buildFilterCriteria(),
                        searchSeries:     _searchSeries,
                        searchHsn:        _searchHsn);
                });
                __swDb.Stop();
                VchListingTimingLog.Write($"  getVchList4ItemWisePaged (DB) rows={results?.Count ?? 0}", __swDb.ElapsedMilliseconds);

                _allItemWiseInvoices.Clear();
                _loadedCount = 0;
                _totalCount = countTotal;

                if (results != null && results.Count > 0)
                {
                    var __swGroup = System.Diagnostics.Stopwatch.StartNew();
                    // Invoice-level columns are shown only on the first item row of each voucher
                    long prevVchCode = 0;
                    bool isFirstInvoice = true;
                    foreach (var dto in results)
                    {
                        // Example: rows with L1 10, 10, 11 keep the first 10 row and the 11 row
                        // whole and blank the second 10 row, so _loadedCount is then 2.
                        if (!isFirstInvoice && dto.L1 == prevVchCode)
                        {
                            dto.C1 = string.Empty;
                            dto.C2 = string.Empty;
                            dto.C3 = string.Empty;
                            dto.C5 = string.Empty;
                            dto.C6 = string.Empty;
                            dto.C7 = string.Empty;
                            dto.C8 = string.Empty;
                            dto.C9 = string.Empty;
                            dto.C10 = string.Empty;
                            // Type 8 keeps C17 to C19 on every item row. Its balance total sums
                            // C19 over all loaded rows, so each item row's value is counted.
                            if (_config?.VoucherType != 8)
                            {
                                dto.C17 = string.Empty;
                                dto.C18 = string.Empty;
                                dto.C19 = string.Empty;
                            }
                            dto.C20 = string.Empty;
                            dto.C21 = string.Empty;
                        }
                        prevVchCode = dto.L1;
                        isFirstInvoice = false;
                        var item = new VoucherRowItem(dto);
                        item.PropertyChanged += Row_PropertyChanged;
                        _allItemWiseInvoices.Add(item);
                    }
                    VchListingTimingLog.Write($"  ItemWise group + bind loop", __swGroup.ElapsedMilliseconds);

                    _loadedCount = _allItemWiseInvoices.Count(i => !string.IsNullOrWhiteSpace(i.C1));
                    _hasMoreData = _loadedCount < _totalCount;

                    var __swTabs = System.Diagnostics.Stopwatch.StartNew();
                    // Tab counts and the preload run only when rows arrived; an empty page just
                    // stops paging.
                    updateTabCounts();
                    VchListingTimingLog.Write($"  updateTabCounts", __swTabs.ElapsedMilliseconds);

                    var __swPreload = System.Diagnostics.Stopwatch.StartNew();
                    preloadNextPage();
                    VchListingTimingLog.Write($"  preloadNextPage (kicked off — bg)", __swPreload.ElapsedMilliseconds);
                }
                else
                {
                    _hasMoreData = false;
                }
            }
            catch (Exception ex)
            {
                clearListAfterLoadError(_allItemWiseInvoices, ex);
            }
        }

        // Pulls every remaining page until no more data, so bulk operations act on the full filtered set.
        // Drives the grid-area progress loader while loading. No-op when the full set is already loaded.
        public async Task ensureCompleteSetLoadedAsync()
        {
            if (!_hasMoreData) return;

            bool progressFired = false;
            // _bulkLoading raises the page size to 500 and keeps preloadNextPage from competing
            // with this loop.
            _bulkLoading = true;
            try
            {
                LoadingMessage = "Loading all records...";
                IsLoading = true;
                StartListLoadingProgress?.Invoke(TimeSpan.FromSeconds(30));
                progressFired = true;

                int safety = 0;
                // Keeps fetching until the query total is reached, a page adds nothing, or 100000
                // rounds have passed.
                while (_hasMoreData && safety++ < 100000)
                {
                    int before = _loadedCount;
                    await loadMorePageAsync();
                    if (_loadedCount <= before) break; // safeguard against loop stall
                    if (_totalCount > 0)
                    {
                        // The percentage is capped at 95 while loading continues, and the long
                        // multiplication keeps large counts from overflowing int. Example: 1200 of
                        // 3000 loaded reports 40.
                        int pct = Math.Min(95, (int)((_loadedCount * 100L) / _totalCount));
                        UpdateListLoadingProgress?.Invoke(pct);
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Reset even after a failure, so scrolling goes back to 100-row pages and
                // preloading.
                _bulkLoading = false;
                if (progressFired)
                {
                    try { CompleteListLoadingProgress?.Invoke(); } catch { }
                    IsLoading = false;
                }
            }
        }

        private string? _eWayBillCancelStatusMessage;

        /// <summary>
        /// Reloads the first page of the current view for the current filters. Each call takes a
        /// new version number, calls are serialized by _reloadGate, and a call that finds a newer
        /// version once it holds the gate returns without loading. After the load it sets totals,
        /// applies filters, handles the highlight or first-row focus, and starts the DB totals
        /// query in the background.
        /// </summary>
        private async void reloadData()
        {
            // Every call before completeInitialization is ignored, including the ones triggered by
            // setters during construction.
            if (!_initializationComplete) return;
            // Interlocked keeps each version number unique, even for a call that comes from
            // another thread.
            int myVersion = Interlocked.Increment(ref _reloadVersion);
            string callDesc = $"v{myVersion}  vchType={_config.VoucherType}  view={_currentViewType}  from={(FilterFrom.HasValue ? FilterFrom.Value.ToString("dd-MM-yyyy") : "null")}  to={(FilterTo.HasValue ? FilterTo.Value.ToString("dd-MM-yyyy") : "null")}";
            int __reloadNum = VchListingTimingLog.BeginOpen(callDesc);
            var __reloadTotalSw = System.Diagnostics.Stopwatch.StartNew();
            // Reloads are serialized through _reloadGate; the total time of every call is logged once on exit.
            long __reloadCancelledAtMs = -1;
            try
            {
                await _reloadGate.WaitAsync();
                try
                {
                    // Example: v1 is loading while v2 and v3 wait; when v1 releases the gate, v2
                    // sees that v3 is the latest and returns, and only v3 loads.
                    if (myVersion != _reloadVersion)
                    {
                        __reloadCancelledAtMs = __reloadTotalSw.ElapsedMilliseconds;
                        VchListingTimingLog.WriteMarker($"  STALE — bailing (latest is v{_reloadVersion})");
                        return;
                    }

                    VchListingTimingLog.Write($"gate acquired (queue wait)", __reloadTotalSw.ElapsedMilliseconds);

                    // The suppress flag is consumed only by a call that gets this far, so a stale
                    // call that bailed does not use it up.
                    bool suppressProgress = SuppressNextReloadProgress;
                    SuppressNextReloadProgress = false;
                    // Recorded before the query, so isDbStatusApplied agrees with the rows being
                    // loaded.
                    _loadedStatusFilter = dbStatusFilter();

                    bool progressFired = false;
                    try
                    {
                        LoadingMessage = "Fetching data...";

                        if (!suppressProgress)
                        {
                            IsLoading = true;
                            StartListLoadingProgress?.Invoke(TimeSpan.FromSeconds(15));
                            progressFired = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Progress signal is best-effort; load continues
                    }

                    try
                    {
                        // Paging state is reset before loading, including _isLoadingMore, so a
                        // scroll fetch overtaken by this reload does not block scrolling
                        // afterwards.
                        _loadedCount = 0;
                        _totalCount = 0;
                        _hasMoreData = true;
                        _preloadedNextPage = null;
                        _isLoadingMore = false;
                        // The DB totals snapshot is dropped only when there is no search term.
                        // loadTotalsAsync fetches a new one after the load, and skips that while
                        // searching.
                        if (string.IsNullOrWhiteSpace(SearchTerm)) _dbTotalsSnapshot = null;

                        if (progressFired) UpdateListLoadingProgress?.Invoke(15);

                        int vchType = _config.VoucherType;

                        var __swLoad = System.Diagnostics.Stopwatch.StartNew();
                        if (_currentViewType == ViewType.ItemWise)
                        {
                            await loadItemWiseData();
                            VchListingTimingLog.Write($"loadItemWiseData (DB + map)", __swLoad.ElapsedMilliseconds);
                        }
                        else if (isAccountingVch(vchType))
                        {
                            await loadAccountingVchData();
                            VchListingTimingLog.Write($"loadAccountingVchData (DB + map)", __swLoad.ElapsedMilliseconds);
                        }
                        else
                        {
                            await loadInvoiceData();
                            VchListingTimingLog.Write($"loadInvoiceData (DB + map)", __swLoad.ElapsedMilliseconds);
                        }
                        VchListingTimingLog.WriteMarker($"  rows loaded={_loadedCount} / totalCount={_totalCount} hasMore={_hasMoreData}");

                        if (progressFired) UpdateListLoadingProgress?.Invoke(70);

                        var __swCalc = System.Diagnostics.Stopwatch.StartNew();
                        // With no search term the snapshot was just dropped, so the first totals
                        // shown are sums over the loaded page. The snapshot replaces them when
                        // loadTotalsAsync finishes.
                        calculateInitialTotals();
                        VchListingTimingLog.Write($"calculateInitialTotals (loaded-subset)", __swCalc.ElapsedMilliseconds);

                        var __swApply = System.Diagnostics.Stopwatch.StartNew();
                        applyFilters();
                        VchListingTimingLog.Write($"applyFilters", __swApply.ElapsedMilliseconds);

                        // A highlight request from another screen wins over the first-row focus
                        // and cancels it. The static code is reset before the event, so a reload
                        // started from the handler does not repeat it.
                        if (_highlightVchCode != 0)
                        {
                            long savedHighlightCode = _highlightVchCode;
                            _highlightVchCode = 0; // Clear before firing
                            _focusFirstRowAfterLoad = false;
                            HighlightVoucherRequested?.Invoke(savedHighlightCode);
                        }
                        else if (_focusFirstRowAfterLoad)
                        {
                            _focusFirstRowAfterLoad = false;
                            FocusFirstRowRequested?.Invoke();
                        }

                        if (progressFired) UpdateListLoadingProgress?.Invoke(90);

                        var __swTotals = System.Diagnostics.Stopwatch.StartNew();
                        // Not awaited: the gate is released and the loader hidden while the totals
                        // query still runs. Its result is applied only if it is still the latest
                        // totals request.
                        loadTotalsAsync(); // not awaited: totals refresh in the background
                        VchListingTimingLog.Write($"loadTotalsAsync (kicked off — bg)", __swTotals.ElapsedMilliseconds);

                        return;
                    }
                    catch (Exception ex)
                    {
                    }
                    finally
                    {
                        if (progressFired)
                        {
                            try
                            {
                                CompleteListLoadingProgress?.Invoke();
                                IsLoading = false;
                            }
                            catch (Exception ex)
                            {
                                // Hide failure is non-fatal
                            }
                        }
                    }
                }
                finally
                {
                    // Released on every path, including the stale bail-out and failures, so later
                    // reloads never wait forever.
                    _reloadGate.Release();
                }
            }
            finally
            {
                // Single exit — every return path inside bubbles here before reaching caller.
                __reloadTotalSw.Stop();
                // A stale call logs how long it waited before bailing instead of its total time.
                long __durMs = __reloadCancelledAtMs >= 0 ? __reloadCancelledAtMs : __reloadTotalSw.ElapsedMilliseconds;
                VchListingTimingLog.EndOpen(__reloadNum, __durMs);
            }
        }

        /// <summary>
        /// The default range is the 30 days ending today, but never before the financial year
        /// start. Example: nine days into April, the 29-day step back lands in March, so the range
        /// starts on April 1 instead. It runs under _isInitializing, so neither setter filters or
        /// reloads.
        /// </summary>
        private void setDefaultFinancialYearDates()
        {
            var today = DateTime.Today;

            // Find current financial year start (April 1st)
            var fyStart = getFinancialYearStart();

            // Default: last 30 days, but not before FY start
            var defaultFrom = today.AddDays(-29); // last 30 days including today
            if (defaultFrom < fyStart)
                defaultFrom = fyStart;

            _isInitializing = true;
            FilterFrom = defaultFrom;
            FilterTo = today;
            _isInitializing = false;
        }

        /// <summary>
        /// April 1 of the current year from April onwards, and of the previous year in January to
        /// March. In February, for example, the result is April 1 of the year before.
        /// </summary>
        private DateTime getFinancialYearStart()
        {
            var today = DateTime.Today;
            // Financial year starts April 1st
            int year = today.Month >= 4 ? today.Year : today.Year - 1;
            return new DateTime(year, 4, 1);
        }

        /// <summary>
        /// Copies the current view's rows into a new collection and assigns it through the setter,
        /// which moves the row subscriptions and the all-selected state.
        /// </summary>
        private void initializeFilteredCollection()
        {
            // Create a filtered collection based on current view type using the appropriate backing field
            var source = _currentViewType == ViewType.ItemWise ? _allItemWiseInvoices : _allInvoices;
            var filtered = new System.Collections.ObjectModel.ObservableCollection<VoucherRowItem>(source);
            FilteredInvoices = filtered; // Use property to trigger events
        }

        /// <summary>
        /// Sets the first totals after a reload. The DB snapshot is used when present, except for
        /// type 8. Otherwise amount and balance are summed over every loaded row of the current
        /// view, and the selected count and tab counts are refreshed.
        /// </summary>
        private void calculateInitialTotals()
        {
            // Voucher type 8 always sums the loaded rows; every other type uses the DB snapshot when present.
            if (_dbTotalsSnapshot != null
                && _config?.VoucherType != 8)
            {
                applyTotalsSnapshot();
                return;
            }

            var source = _currentViewType == ViewType.ItemWise ? _allItemWiseInvoices : _allInvoices;

            // Totals from the rows loaded so far
            bool isAccMode = CompSettings.DoubleEntry && (_config.VoucherType == 19 || _config.VoucherType == 14);
            // Amount column: C5 for types 15 to 18 and for types 14 and 19 under double entry, and
            // C4 otherwise. parseAmount turns any unparseable cell into 0.
            if (_config.VoucherType == 16 || _config.VoucherType == 15 || isAccMode)
            {
                TotalAmount = source.Sum(i => parseAmount(i.C5));
            }
            else if (_config.VoucherType == 17 || _config.VoucherType == 18)
            {
                TotalAmount = source.Sum(i => parseAmount(i.C5));
            }
            else
            {
                TotalAmount = source.Sum(i => parseAmount(i.C4));
            }

            // Balance: C19 for type 8; for the view whose enum value is 0, C6 or C7 for types 14
            // and 19 depending on double entry, and C6 otherwise; any other view shows 0.
            if (_config.VoucherType == 8)
            {
                TotalBalance = source.Sum(i => parseAmount(i.C19));
            }
            else if (_currentViewType == 0)
            {
                if (_config.VoucherType == 19 || _config.VoucherType == 14)
                {
                    TotalBalance = CompSettings.DoubleEntry
                        ? source.Sum(i => parseAmount(i.C6))
                        : source.Sum(i => parseAmount(i.C7));
                }
                else
                {
                    TotalBalance = source.Sum(i => parseAmount(i.C6));
                }
            }
            else
            {
                TotalBalance = 0;
            }

            // TotalRows counts rows, so in the item-wise view it includes every item row.
            TotalRows = source.Count;
            updateSelectedCount();
            updateTabCounts();
        }

        /// <summary>
        /// Recomputes the tab badges. With a DB snapshot, and for any type but 8, the snapshot
        /// supplies them. Otherwise AllCount comes from the query's total when known, and the
        /// status counters are counted from the loaded rows by C8, or by C15 for the note types, so
        /// they only cover the pages loaded so far.
        /// </summary>
        private void updateTabCounts()
        {
            if (_dbTotalsSnapshot != null
                && _config?.VoucherType != 8)
            {
                applyTotalsSnapshot();
                return;
            }

            var source = _currentViewType == ViewType.ItemWise ? _allItemWiseInvoices : _allInvoices;
            // Before a total is known, the fallback for voucher-wise non-accounting lists skips
            // rows whose C8 is exactly Hold: 100 loaded rows with 3 on hold give 97.
            int vchType = _config?.VoucherType ?? 9;

            // Use the count the query reported (_totalCount); fall back to the loaded rows before it has arrived
            if (isAccountingVch(vchType) || _currentViewType == ViewType.ItemWise)
                AllCount = _totalCount > 0 ? _totalCount : _loadedCount;
            else
                AllCount = _totalCount > 0 ? _totalCount : source.Count(i => i.C8 != "Hold");

            // Count based on voucher type and status
            if (vchType == VoucherConstants.SALE_RETURN || vchType == VoucherConstants.PURCHASE_RETURN) // Sale Return / Purchase Return
            {
                // Return vouchers reuse the counters: New Ref goes to OverdueCount, Adjusted to
                // PendingCount and On Acc to PartialCount.
                OverdueCount = source.Count(i => !string.IsNullOrWhiteSpace(i.C8) && i.C8.Equals("New Ref", StringComparison.OrdinalIgnoreCase));
                PendingCount = source.Count(i => !string.IsNullOrWhiteSpace(i.C8) && i.C8.Equals("Adjusted", StringComparison.OrdinalIgnoreCase));
                PartialCount = source.Count(i => !string.IsNullOrWhiteSpace(i.C8) && i.C8.Equals("On Acc", StringComparison.OrdinalIgnoreCase));
                ClearedCount = 0;
            }
            else if (vchType == VoucherConstants.SALE || vchType == VoucherConstants.PURCHASE) // Sale / Purchase
            {
                PendingCount = source.Count(i => !string.IsNullOrWhiteSpace(i.C8) && i.C8.Equals("Pending", StringComparison.OrdinalIgnoreCase));
                OverdueCount = source.Count(i => !string.IsNullOrWhiteSpace(i.C8) && i.C8.Equals("Overdue", StringComparison.OrdinalIgnoreCase));
                ClearedCount = source.Count(i => !string.IsNullOrWhiteSpace(i.C8) && i.C8.Equals("Cleared", StringComparison.OrdinalIgnoreCase));
                PartialCount = source.Count(i => !string.IsNullOrWhiteSpace(i.C8) && i.C8.Equals("On Acc", StringComparison.OrdinalIgnoreCase));
            }
            else if (vchType == VoucherConstants.SALE_QUOTATION || vchType == VoucherConstants.PURCHASE_QUOTATION || vchType == VoucherConstants.SALE_ORDER || vchType == VoucherConstants.PURCHASE_ORDER || vchType == VoucherConstants.MATERIAL_ISSUE || vchType == VoucherConstants.MATERIAL_RECEIPT) // Quotation / Order & Challan
            {
                PendingCount = source.Count(i => !string.IsNullOrWhiteSpace(i.C8) && i.C8.Equals("Pending", StringComparison.OrdinalIgnoreCase));
                // Partial statuses of quotations, orders and the two material types are kept in
                // OverdueCount, which getTabCount returns for the Partially tab.
                OverdueCount = source.Count(i => !string.IsNullOrWhiteSpace(i.C8) && i.C8.Equals("Partial", StringComparison.OrdinalIgnoreCase));
                ClearedCount = source.Count(i => !string.IsNullOrWhiteSpace(i.C8) && i.C8.Equals("Cleared", StringComparison.OrdinalIgnoreCase));
            }
            else if (vchType == VoucherConstants.DR_NOTE || vchType == VoucherConstants.CR_NOTE) // Receipt WDC / Payment WDC
            {
                // The note types count only rows with a non-blank C1 by their C15 status.
                PendingCount = source.Count(i => !string.IsNullOrWhiteSpace(i.C1) && !string.IsNullOrWhiteSpace(i.C15) && i.C15.Equals("Pending", StringComparison.OrdinalIgnoreCase));
                OverdueCount = source.Count(i => !string.IsNullOrWhiteSpace(i.C1) && !string.IsNullOrWhiteSpace(i.C15) && i.C15.Equals("Partial", StringComparison.OrdinalIgnoreCase));
                ClearedCount = source.Count(i => !string.IsNullOrWhiteSpace(i.C1) && !string.IsNullOrWhiteSpace(i.C15) && i.C15.Equals("Cleared", StringComparison.OrdinalIgnoreCase));
            }
            else // Other voucher types don't have these statuses
            {
                PendingCount = 0;
                OverdueCount = 0;
                ClearedCount = 0;
            }

            // Hold is counted from C8 for every voucher type.
            HoldCount = source.Count(i => !string.IsNullOrWhiteSpace(i.C8) && i.C8.Equals("Hold", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Rebuilds FilteredInvoices from the current view's loaded rows: first a local status
        /// filter when the query has not already applied the tab, then the date range for the
        /// item-wise view, then the totals for the result.
        /// </summary>
        private void applyFilters()
        {
            var source = _currentViewType == ViewType.ItemWise ? _allItemWiseInvoices : _allInvoices;
            IEnumerable<VoucherRowItem> filteredQuery = source;

            // Status/quick filter — skipped when the DB query already applied it
            if (!isDbStatusApplied() && !string.IsNullOrWhiteSpace(ActiveFilter) && !ActiveFilter.Equals("All", StringComparison.OrdinalIgnoreCase))
            {
                int vchType = _config?.VoucherType ?? 9;
                // Status matching is case-insensitive and uses the tab name itself, except
                // Partially, which matches the stored value Partial.
                string filterValue = ActiveFilter.Trim();

                // Different status checks based on voucher type
                if (vchType == VoucherConstants.SALE || vchType == VoucherConstants.PURCHASE) // Sale / Purchase
                {
                    filteredQuery = filteredQuery.Where(i => !string.IsNullOrWhiteSpace(i.C8) && i.C8.Equals(filterValue, StringComparison.OrdinalIgnoreCase));
                }
                else if (vchType == VoucherConstants.SALE_RETURN || vchType == VoucherConstants.PURCHASE_RETURN) // Sale Return / Purchase Return
                {
                    filteredQuery = filteredQuery.Where(i => !string.IsNullOrWhiteSpace(i.C8) && i.C8.Equals(filterValue, StringComparison.OrdinalIgnoreCase));
                }
                else if (vchType == VoucherConstants.SALE_QUOTATION || vchType == VoucherConstants.PURCHASE_QUOTATION || vchType == VoucherConstants.SALE_ORDER || vchType == VoucherConstants.PURCHASE_ORDER || vchType == VoucherConstants.MATERIAL_ISSUE || vchType == VoucherConstants.MATERIAL_RECEIPT) // Quotation / Order & Challan
                {
                    if (filterValue.Equals("Partially", StringComparison.OrdinalIgnoreCase))
                    {
                        filteredQuery = filteredQuery.Where(i => !string.IsNullOrWhiteSpace(i.C8) && i.C8.Equals("Partial", StringComparison.OrdinalIgnoreCase));
                    }
                    else
                    {
                        filteredQuery = filteredQuery.Where(i => !string.IsNullOrWhiteSpace(i.C8) && i.C8.Equals(filterValue, StringComparison.OrdinalIgnoreCase));
                    }
                }
                else if (vchType == VoucherConstants.RECEIPT || vchType == VoucherConstants.PAYMENT) // Bank Receipt / Payment
                {
                    filteredQuery = filteredQuery.Where(i => !string.IsNullOrWhiteSpace(i.C16) && i.C16.Equals(filterValue, StringComparison.OrdinalIgnoreCase));
                }
                else if (vchType == VoucherConstants.DR_NOTE || vchType == VoucherConstants.CR_NOTE) // Receipt WDC / Payment WDC
                {
                    if (filterValue.Equals("Partially", StringComparison.OrdinalIgnoreCase))
                    {
                        filteredQuery = filteredQuery.Where(i => !string.IsNullOrWhiteSpace(i.C15) && i.C15.Equals("Partial", StringComparison.OrdinalIgnoreCase));
                    }
                    else if (filterValue.Equals("N/A", StringComparison.OrdinalIgnoreCase))
                    {
                        // N/A keeps only rows with a blank C15.
                        filteredQuery = filteredQuery.Where(i => string.IsNullOrWhiteSpace(i.C15));
                    }
                    else
                    {
                        filteredQuery = filteredQuery.Where(i => !string.IsNullOrWhiteSpace(i.C15) && i.C15.Equals(filterValue, StringComparison.OrdinalIgnoreCase));
                    }
                }
                else if (vchType == VoucherConstants.PURCHASE_INDENT || vchType == VoucherConstants.STOCK_TRANSFER || vchType == VoucherConstants.STOCK_JOURNAL)
                {
                    // For these three types only the Hold tab narrows the list, and voucher types
                    // outside every branch are not filtered locally at all.
                    if (filterValue.Equals("Hold", StringComparison.OrdinalIgnoreCase))
                    {
                        filteredQuery = filteredQuery.Where(i => !string.IsNullOrWhiteSpace(i.C8) && i.C8.Equals("Hold", StringComparison.OrdinalIgnoreCase));
                    }
                }
            }

            // Apply local date filtering for item-wise view
            if (_currentViewType == ViewType.ItemWise)
            {
                // Item-wise rows are date-checked locally, and continuation rows, whose C1 is
                // blank, are always kept.
                if (FilterFrom.HasValue || FilterTo.HasValue)
                {
                    filteredQuery = filteredQuery.Where(i => 
                        string.IsNullOrWhiteSpace(i.C1) || matchesDateRange(i.C1));
                }
            }

            var results = filteredQuery.ToList();
            var resultsCollection = new System.Collections.ObjectModel.ObservableCollection<VoucherRowItem>(results);
            
            // Assigned through the setter, so the subscriptions and the all-selected state move to
            // the new list.
            FilteredInvoices = resultsCollection;
            updateTotals(results);
        }

        private bool containsSearch(string? columnValue, string searchText, string strippedSearchText, bool isNumericSearch)
        {
            string lowerCaseColumn = (columnValue ?? string.Empty).ToLower();

            if (lowerCaseColumn.Contains(searchText)) return true;
            if (isNumericSearch && lowerCaseColumn.Replace(",", "").Contains(strippedSearchText)) return true;

            return false;
        }

        /// <summary>
        /// An inclusive range test at day precision. The cell is parsed as dd-MM-yyyy first and
        /// then with the current culture, and blank or unparseable text fails. A missing bound is
        /// treated as open.
        /// </summary>
        private bool matchesDateRange(string? dateString)
        {
            if (string.IsNullOrWhiteSpace(dateString))
                return false;

            // Parse date string (format: dd-MM-yyyy)
            if (!DateTime.TryParseExact(dateString, "dd-MM-yyyy",
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out DateTime rowDate))
            {
                // Try parsing without exact format
                if (!DateTime.TryParse(dateString, out rowDate))
                    return false;
            }

            rowDate = rowDate.Date;

            bool fromMatch = !FilterFrom.HasValue || rowDate >= FilterFrom.Value.Date;
            bool toMatch = !FilterTo.HasValue || rowDate <= FilterTo.Value.Date;

            return fromMatch && toMatch;
        }

        /// <summary>
        /// Sets amount, balance and row count from the given rows. With a DB snapshot, no tab
        /// filter and a type other than 8, the snapshot is shown instead; the query that fills it
        /// is given no status, so it cannot stand for a single tab.
        /// </summary>
        private void updateTotals(List<VoucherRowItem> items)
        {
            // Keep the DB-computed totals while no tab filter is active
            bool hasTabFilter = !string.IsNullOrWhiteSpace(ActiveFilter) && !ActiveFilter.Equals("All", StringComparison.OrdinalIgnoreCase);
            if (_dbTotalsSnapshot != null && !hasTabFilter
                && _config?.VoucherType != 8)
            {
                applyTotalsSnapshot();
                updateSelectedCount();
                return;
            }
            bool isAccMode = CompSettings.DoubleEntry && (_config.VoucherType == 19 || _config.VoucherType == 14);
            if (_config.VoucherType == 16 || _config.VoucherType == 15 || isAccMode)
            {
                TotalAmount = items.Sum(i => parseAmount(i.C5));
            }
            else if (_config.VoucherType == 17 || _config.VoucherType == 18)
            {
                TotalAmount = items.Sum(i => parseAmount(i.C5));
            }
            else
            {
                TotalAmount = items.Sum(i => parseAmount(i.C4));
            }

            // The column choices are the same as in calculateInitialTotals, but the sums here
            // cover only the rows passed in, such as those left after a tab filter.
            if (_config.VoucherType == 8)
            {
                TotalBalance = items.Sum(i => parseAmount(i.C19));
            }
            else if (_currentViewType == 0)
            {
                if (_config.VoucherType == 19 || _config.VoucherType == 14)
                {
                    TotalBalance = CompSettings.DoubleEntry
                        ? items.Sum(i => parseAmount(i.C6))
                        : items.Sum(i => parseAmount(i.C7));
                }
                else
                {
                    TotalBalance = items.Sum(i => parseAmount(i.C6));
                }
            }
            else
            {
                TotalBalance = 0;
            }

            TotalRows = items.Count;
            updateSelectedCount();
        }

        /// <summary>
        /// Turns a grid cell into a number: it removes the rupee sign and commas and parses with
        /// the current culture, and blank or unparseable text counts as 0. Example: ₹1,23,456.78
        /// becomes 123456.78.
        /// </summary>
        private decimal parseAmount(string? formattedAmount)
        {
            if (string.IsNullOrWhiteSpace(formattedAmount))
                return 0;

            // Remove currency symbol and commas, then parse
            string cleaned = formattedAmount.Replace("₹", "").Replace(",", "").Trim();
            return decimal.TryParse(cleaned, out decimal value) ? value : 0;
        }


        /// <summary>
        /// Reacts only to IsSelected changes made one row at a time, not to the bulk updates made
        /// under _isHeaderUpdating.
        /// </summary>
        private void Row_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(VoucherRowItem.IsSelected) && !_isHeaderUpdating)
            {
                // Item-wise rows of the same voucher are selected together
                if (_currentViewType == ViewType.ItemWise)
                {
                    if (sender is VoucherRowItem row)
                    {
                        long vchCode = row.L1;
                        bool newVal = row.IsSelected;
                        // In the item-wise view a checkbox change is copied to every visible row
                        // with the same L1, so a voucher is selected or cleared as a whole.
                        foreach (var other in FilteredInvoices.Where(i => i.L1 == vchCode))
                        {
                            if (!ReferenceEquals(other, row))
                                other.IsSelected = newVal;
                        }
                    }
                }

                updateSelectedCount();
                OnPropertyChanged(nameof(IsAllSelected));
            }
        }
        /// <summary>
        /// Only rows that show a checkbox count. Example: in the item-wise view, one voucher with
        /// three checked item rows counts as 1.
        /// </summary>
        private void updateSelectedCount()
        {
            // Count only selected rows that show a checkbox
            var selectedItems = FilteredInvoices.Where(i => i.IsSelected && i.ShowCheckbox);
            if (_currentViewType == ViewType.ItemWise)
            {
                // Count distinct vouchers
                int distinctVchCount = selectedItems.Select(i => i.L1).Distinct().Count();
                SelectedCount = distinctVchCount;
            }
            else
            {
                SelectedCount = selectedItems.Count();
            }
        }


        /// <summary>
        /// Fetches whole-range totals and counts in the background and installs them as
        /// _dbTotalsSnapshot. It is skipped without both dates, with a search term, and for type 8.
        /// The query gets the type, dates, transaction-type list and listing criteria, but no
        /// status and no search term.
        /// </summary>
        private async void loadTotalsAsync()
        {
            if (!FilterFrom.HasValue || !FilterTo.HasValue) return;
            // While searching, the totals are computed from the loaded rows instead
            if (!string.IsNullOrWhiteSpace(SearchTerm)) return;
            // Voucher type 8 always sums the loaded rows
            if (_config?.VoucherType == 8) return;
            int vchType = _config.VoucherType;
            DateTime from = FilterFrom.Value;
            DateTime to = FilterTo.Value;

            // Sequence token: only the latest request installs its result
            int requestId = Interlocked.Increment(ref _totalsRequestId);

            try
            {
                // Each call takes a new request number, so an older request that finishes later
                // finds a newer number and discards its result.
                var totals = await Task.Run(() =>
                {
                    return _vchService.getVchListTotals(vchType, from, to,
                        _tranTypeFilter, buildFilterCriteria());
                });

                var applyTotals = new Action(() =>
                {
                    if (requestId != _totalsRequestId) return;
                    // A null result leaves the totals from the loaded rows in place.
                    if (totals == null) return;
                    _dbTotalsSnapshot = totals;
                    applyTotalsSnapshot();
                });
                // If the continuation is not on the dispatcher's thread when the result arrives,
                // the update is marshalled there; otherwise it runs directly.
                if (System.Windows.Application.Current?.Dispatcher != null && !System.Windows.Application.Current.Dispatcher.CheckAccess())
                    System.Windows.Application.Current.Dispatcher.Invoke(applyTotals);
                else
                    applyTotals();
            }
            catch { /* totals refresh is best-effort; the loaded-subset totals stay */ }
        }

        /// <summary>
        /// Paints counts and totals from the snapshot. A snapshot reporting zero vouchers while
        /// rows are loaded is treated as out of date and dropped; the callers return right after
        /// this call, so the totals already shown stay until the next computation.
        /// </summary>
        private void applyTotalsSnapshot()
        {
            var s = _dbTotalsSnapshot;
            if (s == null) return;
            var sourceForCompare = _currentViewType == ViewType.ItemWise ? _allItemWiseInvoices : _allInvoices;
            if (s.TotalCount == 0 && sourceForCompare.Count > 0)
            {
                _dbTotalsSnapshot = null; // snapshot doesn't match the loaded rows
                return;
            }
            AllCount = s.TotalCount;
            PendingCount = s.PendingCount;
            OverdueCount = s.OverdueCount;
            ClearedCount = s.ClearedCount;
            PartialCount = s.PartialCount;
            // Hold is not part of the snapshot and is counted from the loaded rows.
            HoldCount = sourceForCompare.Count(i => !string.IsNullOrWhiteSpace(i.C8) && i.C8.Equals("Hold", StringComparison.OrdinalIgnoreCase));
            TotalAmount = s.TotalAmount;
            // The item-wise view shows no balance total.
            TotalBalance = _currentViewType == ViewType.ItemWise ? 0 : s.TotalBalance;
            // TotalRows then counts the vouchers of the whole range, not the loaded rows.
            TotalRows = s.TotalCount;
        }

        // Whether the active status tab can be applied in the SQL query instead of locally in applyFilters().
        // Not for the item-wise view, accounting vouchers, or voucher types 5 and 8.
        private bool supportsDbStatusFilter()
        {
            // Depends on the current view, so switching views changes what dbStatusFilter and
            // isDbStatusApplied report.
            if (_currentViewType == ViewType.ItemWise) return false;
            int vchType = _config?.VoucherType ?? 0;
            if (isAccountingVch(vchType)) return false;
            if (vchType == VoucherConstants.STOCK_TRANSFER || vchType == VoucherConstants.STOCK_JOURNAL) return false;
            return true;
        }

        // Status value passed to the query, or null when no tab filter applies there.
        private string? dbStatusFilter()
        {
            if (!supportsDbStatusFilter()) return null;
            if (string.IsNullOrWhiteSpace(ActiveFilter) || ActiveFilter.Equals("All", StringComparison.OrdinalIgnoreCase)) return null;
            string filter = ActiveFilter.Trim();
            // Hold never goes into the query, so a Hold tab is left to the local filter in
            // applyFilters.
            if (filter.Equals("Hold", StringComparison.OrdinalIgnoreCase)) return null;
            // Example: the Partially tab is sent as Partial, while Pending is sent as Pending.
            if (filter.Equals("Partially", StringComparison.OrdinalIgnoreCase)) return "Partial";
            return filter;
        }

        // True when _allInvoices is already restricted to _loadedStatusFilter by the query.
        private bool isDbStatusApplied()
        {
            // Example: rows loaded with Pending while the Pending tab is still active give true,
            // so applyFilters skips the local status filter. On the Hold tab dbStatusFilter is
            // null, so this is false and the status is filtered locally.
            return supportsDbStatusFilter() && _loadedStatusFilter != null && _loadedStatusFilter == dbStatusFilter();
        }

        // Accounting voucher types (14, 15, 16, 17, 18, 19)
        private bool isAccountingVch(int vchType)
        {
            return vchType == VoucherConstants.JOURNAL || vchType == VoucherConstants.RECEIPT || vchType == VoucherConstants.PAYMENT ||
                   vchType == VoucherConstants.CONTRA || vchType == VoucherConstants.DR_NOTE || vchType == VoucherConstants.CR_NOTE;
        }

        private bool isAccountingVchWithDoubleEntry(int vchType)
        {
            return CompanyConfig.doubleEntry && (vchType == VoucherConstants.RECEIPT || vchType == VoucherConstants.PAYMENT);
        }

        // True for the voucher types whose rows are grouped (one voucher spans several rows).
        public bool isDoubleEntryGroupedVch()
        {
            int vchType = _config?.VoucherType ?? 0;
            // Journal and Contra always, Payment and Receipt only under double entry;
            // applyGroupedSorting keeps the rows of these vouchers together.
            return vchType == VoucherConstants.JOURNAL || vchType == VoucherConstants.CONTRA ||
                   ((vchType == VoucherConstants.PAYMENT || vchType == VoucherConstants.RECEIPT) && CompSettings.DoubleEntry);
        }

        /// <summary>
        /// Builds the single top bar entry. The two material types get a plural title outside
        /// challan mode, and every other title comes from CommonFnc.VchType2Name.
        /// </summary>
        private void initializeTopMenu()
        {
            int vchType = _config?.VoucherType ?? 9;
            string title;
            if (!_isChallanMode && vchType == VoucherConstants.MATERIAL_ISSUE)
                title = "Material Issues";
            else if (!_isChallanMode && vchType == VoucherConstants.MATERIAL_RECEIPT)
                title = "Material Receipts";
            else
                title = CommonFnc.VchType2Name(vchType);

            // Export3Cmd and ActionButtonCommand receive the commands as they are at this moment,
            // which is why the constructor creates them first.
            this.TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // The action caption is Create plus this title, and the button is 8 units wide
                    // per caption character, so a 12-character caption gets 96.
                    TitleText = title,
                    UsedForListing = true,

                    StarSource         = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource  = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource      = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand        = new RelayCommand(backCmdExectute),
                    Export1Source      = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png"),
                    Export2Source      = ImageLoader.LoadImage("Assets/Icons/Blue_Color_Icons/printer.png"),
                    Export3Source      = ImageLoader.LoadImage("Assets/Icons/Green_Color_Icons/download.png"),
                    Export3Cmd         = Export3Command,

                    ActionButtonCaption = "Create " + title,
                    ActionButtonWidth = ("Create " + title).Length * 8,
                    ActionButtonCommand = CreateVoucherCommand
                }
            };
        }

        /// <summary>
        /// Goes back only when the navigation service has history; otherwise the click does
        /// nothing.
        /// </summary>
        private void backCmdExectute(object obj)
        {
            var nav = NavigationService.Instance;
            if (nav.CanGoBack) nav.GoBack();
        }

        private void showWorkInProgressMessage()
        {
            PopupService.Instance.ShowInfo("Information", "Work in progress");
        }
        #endregion

        #region Other Events

        /// <summary>
        /// Raised only through OnRequestNavigateBack, with this view model as the sender.
        /// </summary>
        public event EventHandler? RequestNavigateBack;

        protected virtual void OnRequestNavigateBack()
        {
            RequestNavigateBack?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Selection helpers

        /// <summary>
        /// Comparer for grouped sorting. Nulls sort first ascending and last descending.
        /// </summary>
        private sealed class NullableComparer : IComparer<object?>
        {
            private readonly ListSortDirection _direction;

            public NullableComparer(ListSortDirection direction)
            {
                _direction = direction;
            }

            /// <summary>
            /// Compares the group keys built by applyGroupedSorting. Null handling returns early;
            /// only the comparison of two non-null keys goes through the negation at the end for
            /// descending order.
            /// </summary>
            public int Compare(object? x, object? y)
            {
                if (x == null && y == null) return 0;
                if (x == null)
                {
                    return _direction == ListSortDirection.Descending ? 1 : -1;
                }
                if (y == null)
                {
                    return _direction == ListSortDirection.Descending ? -1 : 1;
                }

                int result = 0;

                // dd-MM-yyyy strings compare as dates, amount strings as numbers, everything else as text
                if (x is string xStr && y is string yStr)
                {
                    // Both strings must parse as dd-MM-yyyy for a date comparison, so dates order
                    // chronologically instead of by day first, as plain text would order them.
                    if (DateTime.TryParseExact(xStr, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateX) &&
                        DateTime.TryParseExact(yStr, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateY))
                    {
                        result = dateX.CompareTo(dateY);
                    }
                    else if (tryParseAmount(xStr, out var amountX) && tryParseAmount(yStr, out var amountY))
                    {
                        // Amounts compare numerically: ₹9,000 sorts before ₹10,000, which a text
                        // comparison would reverse.
                        result = amountX.CompareTo(amountY);
                    }
                    else
                    {
                        // Anything else compares case-insensitively as text.
                        result = string.Compare(xStr, yStr, StringComparison.OrdinalIgnoreCase);
                    }
                }
                else if (x is IComparable cx)
                {
                    // Non-string keys use their own IComparable implementation.
                    result = cx.CompareTo(y);
                }
                else
                {
                    result = string.Compare(x?.ToString(), y?.ToString(), StringComparison.OrdinalIgnoreCase);
                }
                return _direction == ListSortDirection.Descending ? -result : result;
            }

            /// <summary>
            /// Numeric parse for formatted grid strings ("₹1,23,456.78", "1,234.00", "45").
            /// </summary>
            private bool tryParseAmount(string formattedAmount, out decimal amount)
            {
                // The same cleaning as parseAmount, but it reports failure so the comparer can
                // fall back to text; ₹1,23,456.78 parses to 123456.78.
                amount = 0;
                if (string.IsNullOrWhiteSpace(formattedAmount))
                    return false;

                // Strip currency symbol and commas, then parse.
                return decimal.TryParse(formattedAmount.Replace("₹", "").Replace(",", "").Trim(), out amount);
            }
        }

        #endregion

        /// <summary>
        /// These statics are shared by every listing instance in the process.
        /// </summary>
        private static bool _needsRefresh = false;
        private static long _highlightVchCode = 0;
        private static DateTime? _savedFilterFrom = null;
        private static DateTime? _savedFilterTo = null;
        private static string? _savedDateFilterLabel = null;
        private static DateFilterKey? _savedDateFilterKey = null;
        /// <summary>
        /// State of the mobile download gate, changed only under _mobileDownloadGate. The cooldown
        /// is measured from the last finish.
        /// </summary>
        private static bool _mobileDownloadRunning;
        private static readonly object _mobileDownloadGate = new object();
        private static DateTime _mobileDownloadFinishedUtc = DateTime.MinValue;
        private static readonly TimeSpan _mobileDownloadCooldown = TimeSpan.FromSeconds(3);
    }
}
