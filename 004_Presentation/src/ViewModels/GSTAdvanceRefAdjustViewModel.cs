/*
 * Runs a grid of up to 100 advance-reference rows that are set against one voucher, in GST or VAT
 * mode depending on CompSettings.ApplicableVATUAE. The constructor builds the 100 blank rows and
 * attaches item_PropertyChanged to each one. SetData then loads the voucher context, the tax
 * summary by rate, the pending references and any rows the caller already has. After that, each
 * edit to a row's reference, amount or rates can fill in defaults, recompute that row's tax split
 * and rebuild the summary. Summary values pass through a chain of property setters, so the order
 * of assignments matters. The OK command commits the cell editor and validates the whole grid
 * through GSTAdvanceService. It then either raises SaveRequested and CloseRequested (popup mode)
 * or navigates back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Controller.DTOs;
using Controller.Constants;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Advance Ref Adjust form.
    /// Handles both GST and VAT modes.
    /// </summary>
    public class GSTAdvanceRefAdjustViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Fixed at construction. In popup mode OK, Cancel and Back raise events so the host can
        /// close the view, instead of navigating a Frame back.
        /// </summary>
        private readonly bool isPopupMode;
        // Service instance for business logic operations
        private readonly Controller.Services.GSTAdvanceService _gstAdvanceService;
        private bool _refListModified = false;

        /// <summary>
        /// Raised only in popup mode, and only after validation passes and any confirmation is
        /// accepted. CloseRequested is raised right after it.
        /// </summary>
        public event System.EventHandler<GSTAdvanceRefAdjustData>? SaveRequested;
        public event System.EventHandler? CloseRequested;

        /// <summary>
        /// Set to true only on a successful OK in popup mode. Cancel and Back leave it false, so a
        /// host can tell a save from a dismissal.
        /// </summary>
        public bool EntryDone { get; private set; } = false;

        public event PropertyChangedEventHandler? PropertyChanged;
        protected void onPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// These context values are copied from GSTAdvanceRefAdjustData in SetData. Outside code
        /// can only read them. They feed the service lookups, the validation and the summary.
        /// </summary>
        public long PartyCode { get; private set; }
        public long VchCode { get; private set; }
        public DateTime VchDate { get; private set; }
        /// <summary>
        /// Chooses the mode everywhere in this class. 60 takes the sales path, with a summary per
        /// tax rate. 56 and 67 take the advance-on-order path, which has no pending list. 69 gets
        /// the purchase summary. Any other value gets the receipt summary.
        /// </summary>
        public int RecType { get; private set; }
        /// <summary>
        /// 0 means local: the entered GST rate is split into two equal halves, so 18 becomes 9 and
        /// 9. Any other value puts the whole rate in the first component and 0 in the second.
        /// </summary>
        public int LocType { get; private set; }
        public string RegionDisplayText => LocType == 0 ? "Local" : "Central";
        /// <summary>
        /// For RecType 60, SetData replaces the caller's value with the total computed from
        /// SalesTaxSummary. In other modes the caller's value stays, and the summaries use its
        /// absolute value.
        /// </summary>
        public double PartyAmount { get; private set; }
        public string PartyName { get; private set; }
        public string PartyStateTinDigit { get; private set; }
        public long PartyStateCode { get; private set; }
        /// <summary>
        /// Totals per tax rate for the current voucher. They are either rebuilt by the service from
        /// SaleVchData and StPtMast, or taken from the caller. The sales checks and the sales
        /// summary read its ItemGstDet list.
        /// </summary>
        public VchGstSumDTO? SalesTaxSummary { get; private set; }
        /// <summary>
        /// Outstanding advance references for the party, loaded by loadPendingReferences, and empty
        /// for RecType 56 and 67. Lookups match OrgVchNo after trimming and without regard to case.
        /// </summary>
        public List<ItemGstDetDTO>? PendingRefs { get; private set; }
        /// <summary>
        /// A copy of the grid as it stood at the end of SetData, made by storeOriginalItems. Grid
        /// validation and the modification check compare the current rows against it.
        /// </summary>
        public List<ItemGstDetDTO>? OldGSTJVCol { get; private set; }
        /// <summary>
        /// Keyed by the trimmed OrgVchNo without regard to case. It holds only snapshot rows that
        /// the service reports as already adjusted; when two rows share a key, the first one is
        /// kept.
        /// </summary>
        public Dictionary<string, ItemGstDetDTO>? RefAdjCol { get; private set; }
        public string VchNo { get; private set; }
        /// <summary>
        /// RECEIPT when RecType is 56, 57 or 60, PAYMENT otherwise. It is passed to every service
        /// lookup of pending or adjusted references.
        /// </summary>
        public int NewRefVchType { get; private set; }

        // Popup available Pending Refs ComboBox
        public ObservableCollection<PendingRefDisplayItem> AvailablePendingRefs { get; set; }
        /// <summary>
        /// One grid row. Every setter raises PropertyChanged even when the value does not change,
        /// and the view model listens on each row. So any assignment, including ones the view model
        /// makes itself, can start a recalculation.
        /// </summary>
        public class AdvanceRefItem : INotifyPropertyChanged
        {
            private int _sn;
            private string? _advRefNo;
            private DateTime? _refDate;
            private decimal? _advanceAmount;
            private decimal? _gstRate;
            private decimal? _taxableAmount;
            private decimal? _taxAmt;
            private decimal? _taxAmt1;
            private decimal? _cessRate;
            private decimal? _cessAmt;
            private decimal? _addCessRate;
            private decimal? _addCessAmt;
            public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

            protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// A 1-based row number. Several lookups compare SN rather than list position and stop
            /// early on the assumption that rows are in ascending SN order.
            /// </summary>
            public int SN { get => _sn; set { _sn = value; onPropertyChanged(); } }
            public string? AdvRefNo { get => _advRefNo; set { _advRefNo = value; onPropertyChanged(); } }
            public DateTime? RefDate { get => _refDate; set { _refDate = value; onPropertyChanged(); } }
            public decimal? AdvanceAmount { get => _advanceAmount; set { _advanceAmount = value; onPropertyChanged(); } }
            public decimal? GSTRate { get => _gstRate; set { _gstRate = value; onPropertyChanged(); } }
            /// <summary>
            /// These five amounts are written by updateTaxAmtsInRow from the service's breakdown of
            /// AdvanceAmount. item_PropertyChanged ignores changes to them, which prevents loops.
            /// </summary>
            public decimal? TaxableAmount { get => _taxableAmount; set { _taxableAmount = value; onPropertyChanged(); } }
            public decimal? TaxAmt { get => _taxAmt; set { _taxAmt = value; onPropertyChanged(); } }
            public decimal? TaxAmt1 { get => _taxAmt1; set { _taxAmt1 = value; onPropertyChanged(); } }
            public decimal? CessRate { get => _cessRate; set { _cessRate = value; onPropertyChanged(); } }
            public decimal? CessAmt { get => _cessAmt; set { _cessAmt = value; onPropertyChanged(); } }
            public decimal? AddCessRate { get => _addCessRate; set { _addCessRate = value; onPropertyChanged(); } }
            public decimal? AddCessAmt { get => _addCessAmt; set { _addCessAmt = value; onPropertyChanged(); } }
        }

        /// <summary>
        /// One line of the adjustment summary. Only the three adjustment amounts raise change
        /// notifications; the other values are set when the item is created, because every summary
        /// method clears the collection and adds new items.
        /// </summary>
        public class TaxSummaryItem : INotifyPropertyChanged
        {
            private decimal _amtToBeAdjusted;
            private decimal _amtAdjusted;
            private decimal _pendingAmt;
            public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

            protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            public string? TaxRate { get; set; }
            public decimal TaxableAmount { get; set; }
            public decimal TaxAmt { get; set; }
            public decimal TaxAmt1 { get; set; }
            public decimal TaxAmount { get; set; }
            public decimal CessAmount { get; set; }
            public decimal AddCessAmount { get; set; }
            public decimal TotalAmount { get; set; }
            public decimal AmtToBeAdjusted { get => _amtToBeAdjusted; set { _amtToBeAdjusted = value; onPropertyChanged(); } }
            public decimal AmtAdjusted { get => _amtAdjusted; set { _amtAdjusted = value; onPropertyChanged(); } }
            public decimal PendingAmt { get => _pendingAmt; set { _pendingAmt = value; onPropertyChanged(); } }
        }

        public TopBarMenuMasterViewModel TopMenu { get; set; }
        public ObservableCollection<AdvanceRefItem> AdvanceRefItems { get; set; }
        public ICommand OkCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand SelectPendingRefCommand { get; private set; }
        /// <summary>
        /// Lets the view push a pending cell edit into the bound row. executeOkCommand calls it
        /// before it reads any row values.
        /// </summary>
        public Action? CommitEditorAction { get; set; }
        /// <summary>
        /// Receives a 0-based row index. It is called when the validation warning closes, to move
        /// focus to the failing row.
        /// </summary>
        public Action<int>? FocusRefCellAction { get; set; }

        // Currently selected row — used to compute pending list exclusions
        private AdvanceRefItem? _selectedAdvanceRefItem;
        /// <summary>
        /// Selecting a row rebuilds the pending list using only references held by rows with a
        /// smaller SN. For example, selecting row 3 hides references already entered in rows 1 and
        /// 2, but not those in row 3 or later rows.
        /// </summary>
        public AdvanceRefItem? SelectedAdvanceRefItem
        {
            get => _selectedAdvanceRefItem;
            set
            {
                _selectedAdvanceRefItem = value;
                onPropertyChanged();
                // Refresh pending list whenever user selects a row
                if (value != null)
                    refreshAvailablePendingRefs(value.SN);
            }
        }
        private decimal? _totalAdvanceAmount;
        /// <summary>
        /// Holds the sum of the non-zero row amounts, or null when there are none. Setting it
        /// starts a chain: updateSummaryAmtAdjusted sets SummaryAmtAdjusted, and that setter calls
        /// updateSummaryPendingAmt. Both steps do nothing when RecType is 60, because the sales
        /// summary sets those values itself.
        /// </summary>
        public decimal? TotalAdvanceAmount
        {
            get => _totalAdvanceAmount;
            set { _totalAdvanceAmount = value; onPropertyChanged(); updateSummaryAmtAdjusted(); }
        }
        private string? _errorMessage;
        public string? ErrorMessage
        {
            get => _errorMessage;
            set { _errorMessage = value; onPropertyChanged(); }
        }
        private string? _summaryTaxRate;
        public string? SummaryTaxRate
        {
            get => _summaryTaxRate;
            set { _summaryTaxRate = value; onPropertyChanged(); }
        }
        private decimal _summaryAmountToBeAdjusted;
        public decimal SummaryAmountToBeAdjusted
        {
            get => _summaryAmountToBeAdjusted;
            set { _summaryAmountToBeAdjusted = value; onPropertyChanged(); }
        }
        private decimal _summaryAmtAdjusted;
        /// <summary>
        /// Setting this recomputes SummaryPendingAmt as SummaryAmountToBeAdjusted minus this value,
        /// except for RecType 60. For example, 1000 to adjust with 600 adjusted leaves 400 pending.
        /// So SummaryAmountToBeAdjusted has to be set before this one.
        /// </summary>
        public decimal SummaryAmtAdjusted
        {
            get => _summaryAmtAdjusted;
            set { _summaryAmtAdjusted = value; onPropertyChanged(); updateSummaryPendingAmt(); }
        }
        private decimal _summaryPendingAmt;
        public decimal SummaryPendingAmt
        {
            get => _summaryPendingAmt;
            set { _summaryPendingAmt = value; onPropertyChanged(); }
        }
        /// <summary>
        /// The summary methods rebuild this collection from scratch each time; they never update
        /// its items in place.
        /// </summary>
        public ObservableCollection<TaxSummaryItem> TaxSummaryItems { get; set; }
        private bool _showTaxSummary;
        public bool ShowTaxSummary
        {
            get => _showTaxSummary;
            set { _showTaxSummary = value; onPropertyChanged(); }
        }
        private string? _totalPendingAmtDisplay;
        public string? TotalPendingAmtDisplay
        {
            get => _totalPendingAmtDisplay;
            set { _totalPendingAmtDisplay = value; onPropertyChanged(); }
        }
        private string _advanceAmountLabel;
        public string AdvanceAmountLabel
        {
            get => _advanceAmountLabel;
            set { _advanceAmountLabel = value; onPropertyChanged(); }
        }
        private string _regionFullDisplay;
        public string? RegionFullDisplay
        {
            get => _regionFullDisplay;
            set { _regionFullDisplay = value; onPropertyChanged(); }
        }
        private bool _showTotalPendingAmt;
        public bool ShowTotalPendingAmt
        {
            get => _showTotalPendingAmt;
            set { _showTotalPendingAmt = value; onPropertyChanged(); }
        }
        private bool _isReceiptPaymentMode;
        /// <summary>
        /// Also raises change notifications for ShowReceiptTaxSummary and ShowAdjustmentSummary.
        /// Both are computed from this flag and have no setters of their own.
        /// </summary>
        public bool IsReceiptPaymentMode
        {
            get => _isReceiptPaymentMode;
            set { _isReceiptPaymentMode = value; onPropertyChanged(); onPropertyChanged(nameof(ShowReceiptTaxSummary)); onPropertyChanged(nameof(ShowAdjustmentSummary)); }
        }

        /// <summary>True when in receipt/payment mode AND GST is enabled (shows Adjustment Summary DataGrid)</summary>
        public bool ShowReceiptTaxSummary => ShowTaxSummary && IsReceiptPaymentMode;

        /// <summary>True when in sales/purchase mode (always shows Adjustment Summary for GST)</summary>
        public bool ShowAdjustmentSummary => ShowTaxSummary && !IsReceiptPaymentMode;
        public bool IsLocalType => LocType == 0;
        public bool IsCentralType => LocType != 0;
        public string SGSTCaption => "SGST";
        private bool _isGSTRateEditable;
        public bool IsGSTRateEditable
        {
            get => _isGSTRateEditable;
            set { _isGSTRateEditable = value; onPropertyChanged(); }
        }
        private bool _showRefDate;
        public bool ShowRefDate
        {
            get => _showRefDate;
            set { _showRefDate = value; onPropertyChanged(); }
        }
        private bool _showCess;
        public bool ShowCess
        {
            get => _showCess;
            set { _showCess = value; onPropertyChanged(); }
        }
        private bool _showAddCess;
        public bool ShowAddCess
        {
            get => _showAddCess;
            set { _showAddCess = value; onPropertyChanged(); }
        }
        private string? _formTitle;
        public string? FormTitle
        {
            get => _formTitle;
            set { _formTitle = value; onPropertyChanged(); }
        }

        /// <summary>
        /// The parameterless and single-argument constructors pass no service, so a default
        /// GSTAdvanceService is created.
        /// </summary>
        public GSTAdvanceRefAdjustViewModel() : this(false, null) { }
        public GSTAdvanceRefAdjustViewModel(bool isPopup) : this(isPopup, null) { }
        /// <summary>
        /// initializeTopMenu must run first, because configureUIForRecType, reached later through
        /// SetData, writes TopMenu.TitleText. initializeData creates the collections that every
        /// other method uses.
        /// </summary>
        public GSTAdvanceRefAdjustViewModel(bool isPopup, GSTAdvanceService? gstAdvanceService)
        {
            isPopupMode = isPopup;
            _gstAdvanceService = gstAdvanceService ?? new GSTAdvanceService(null);
            initializeTopMenu();
            initializeCommands();
            initializeData();
        }

        /// <summary>
        /// Loads a voucher context and rebuilds all derived state, in a fixed order: context
        /// fields, SalesTaxSummary, UI flags, pending references, the first summary, the caller's
        /// rows, the OldGSTJVCol snapshot, RefAdjCol, and a final summary refresh. A null argument
        /// leaves the view model as it was.
        /// </summary>
        public void SetData(GSTAdvanceRefAdjustData data)
        {
            if (data == null) return;
            PartyCode = data.PartyCode;
            VchCode = data.VchCode;
            VchDate = data.VchDate;
            RecType = data.RecType;
            LocType = data.LocType;
            PartyAmount = data.PartyAmount;
            PartyName = data.PartyName;
            PartyStateTinDigit = data.PartyStateTinDigit;
            PartyStateCode = data.PartyStateCode;
            VchNo = data.VchNo;

            // Types 56, 57 and 60 look up references as RECEIPT vouchers. Every other type,
            // including 67 and 69, uses PAYMENT.
            if (RecType == 56 || RecType == 60 || RecType == 57)  // Receipt / Sales / Credit Note
                NewRefVchType = VoucherConstants.RECEIPT;
            else
                NewRefVchType = VoucherConstants.PAYMENT;

            // On the sales path the rebuilt summary also goes through summariseGSTItemDet with
            // mode 1, which the other path skips. PartyAmount is then replaced with the summary
            // total.
            if (RecType == 60) // GSTAdvRaisingType.Sales
            {
                if (data.SaleVchData != null && data.StPtMast != null)
                {
                    // If the service throws, the caller's SalesTaxSummary is used instead, so a
                    // failure here does not stop the form from loading.
                    try
                    {
                        SalesTaxSummary = _gstAdvanceService.genVchGSTSumItemWiseFromVchData(
                            data.SaleVchData, data.StPtMast, false);

                        if (SalesTaxSummary != null)
                        {
                            _gstAdvanceService.summariseGSTItemDet(SalesTaxSummary, 1);
                        }
                    }
                    catch (Exception)
                    {
                        // If genVchGSTSumItemWiseFromVchData fails, use the passed SalesTaxSummary
                        SalesTaxSummary = data.SalesTaxSummary;
                    }
                }
                else
                {
                    // Fallback to passed SalesTaxSummary
                    SalesTaxSummary = data.SalesTaxSummary;
                }

                // Example: one rate with taxable 1000 and taxes of 90 and 90, with both cess
                // settings off, gives 1180, which becomes PartyAmount.
                double totalAmt = computeTotalAmtToBeAdjusted();
                PartyAmount = totalAmt;
            }
            else // GSTAdvRaisingType.Receipt or Purchase
            {
                if (data.SaleVchData != null && data.StPtMast != null)
                {
                    try
                    {
                        SalesTaxSummary = _gstAdvanceService.genVchGSTSumItemWiseFromVchData(
                            data.SaleVchData, data.StPtMast, false);
                    }
                    catch
                    {
                        SalesTaxSummary = data.SalesTaxSummary;
                    }
                }
                else
                {
                    SalesTaxSummary = data.SalesTaxSummary;
                }
            }

            // configureUIForRecType depends on the RecType and LocType just assigned.
            // loadPendingReferences depends on NewRefVchType.
            configureUIForRecType();

            loadPendingReferences();
            computeSummaryFromPendingRefs();

            // Use the adjusted amount passed by the caller when given
            if (data.SummaryAmtAdjusted != 0)
            {
                SummaryAmtAdjusted = data.SummaryAmtAdjusted;
            }

            // Rows from the caller are added as the same instances, so later edits change the
            // caller's objects. Their handlers are attached after their values are already set, so
            // adding them triggers no recalculation; calculateTotal runs once afterwards.
            if (data.AdvanceRefItems != null && data.AdvanceRefItems.Count > 0)
            {
                AdvanceRefItems.Clear();
                foreach (var existingItem in data.AdvanceRefItems)
                {
                    existingItem.PropertyChanged += item_PropertyChanged;
                    AdvanceRefItems.Add(existingItem);
                }
                // Pad up to 100 if fewer than 100 exist
                for (int i = data.AdvanceRefItems.Count + 1; i <= 100; i++)
                {
                    // Example: with 3 caller rows, blank rows with SN 4 to 100 are added. With 100
                    // or more caller rows, no blanks are added.
                    var blank = new AdvanceRefItem { SN = i, AdvRefNo = string.Empty, AdvanceAmount = null, GSTRate = null };
                    blank.PropertyChanged += item_PropertyChanged;
                    AdvanceRefItems.Add(blank);
                }
                calculateTotal();
            }
            else if ((RecType == 56 || RecType == 67) && AdvanceRefItems.Count > 0)
            {
                // Pre-fill first row for "Advance on Order" with Voucher No and PartyAmount
                var firstRow = AdvanceRefItems[0];
                // Setting AdvRefNo runs onRefNoChanged through the row's handler. For 56 and 67
                // that already fills AdvanceAmount with PartyAmount when it is above 0.001 and no
                // other row has an amount. The assignment below then sets the same value.
                if (!string.IsNullOrWhiteSpace(VchNo))
                    firstRow.AdvRefNo = VchNo;
                if (PartyAmount > 0)
                    firstRow.AdvanceAmount = (decimal)PartyAmount;
            }
            // The snapshot must be taken after the caller's rows are loaded, and populateRefAdjCol
            // reads the snapshot, so these two calls must stay in this order.
            storeOriginalItems();

            populateRefAdjCol();

            // This refresh replaces the summary values set earlier in SetData, SummaryAmtAdjusted
            // included. The one exception is the sales path when SalesTaxSummary has no rows.
            updateTaxSummaryDisplay();
        }

        /// <summary>
        /// Populate RefAdjCol with items from OldGSTJVCol that have been already adjusted against vouchers.
        /// </summary>
        private void populateRefAdjCol()
        {
            // A new dictionary is created on every call, so it is empty when there is no snapshot.
            // Each snapshot row with a non-blank reference is checked with the VAT or GST query,
            // chosen by CompSettings.ApplicableVATUAE.
            RefAdjCol = new Dictionary<string, ItemGstDetDTO>(StringComparer.OrdinalIgnoreCase);

            if (OldGSTJVCol == null || OldGSTJVCol.Count == 0)
                return;

            if (_gstAdvanceService == null)
                return;

            // Check each item in OldGSTJVCol against repository to see if it's been adjusted
            foreach (var item in OldGSTJVCol)
            {
                if (!string.IsNullOrWhiteSpace(item.OrgVchNo))
                {
                    bool isAdjusted;
                    string key = item.OrgVchNo.Trim();

                    if (CompSettings.ApplicableVATUAE)
                    {
                        isAdjusted = _gstAdvanceService.ifVATAdvanceRefAdjusted(
                            key, PartyCode, NewRefVchType);
                    }
                    else
                    {
                        isAdjusted = _gstAdvanceService.ifGSTAdvanceRefAdjusted(
                            key, PartyCode, NewRefVchType);
                    }

                    if (isAdjusted && !RefAdjCol.ContainsKey(key))
                    {
                        RefAdjCol.Add(key, item);
                    }
                }
            }
        }
        /// <summary>
        /// Null arguments become empty lists. SetData replaces both lists, through
        /// loadPendingReferences and storeOriginalItems, so values set here before SetData do not
        /// survive it.
        /// </summary>
        public void SetPendingRefsAndOldItems(List<ItemGstDetDTO> pendingRefs, List<ItemGstDetDTO> oldItems)
        {
            PendingRefs = pendingRefs ?? new List<ItemGstDetDTO>();
            OldGSTJVCol = oldItems ?? new List<ItemGstDetDTO>();
        }

        private void initializeCommands()
        {
            OkCommand = new Commands.RelayCommand(executeOkCommand, canExecuteOkCommand);
            CancelCommand = new Commands.RelayCommand(executeCancelCommand);
        }

        private bool canExecuteOkCommand(object obj)
        {
            return true;
        }

        /// <summary>
        /// Flow: commit the cell edit, clear the error, validate the whole grid, show a warning and
        /// stop on failure, ask for confirmation when the service requests it, then save through
        /// events in popup mode or navigate back otherwise.
        /// </summary>
        private void executeOkCommand(object obj)
        {
            // Ensure the active DataGrid cell edit is committed before
            // reading bound values (e.g. AdvanceRefItems.AdvanceAmount).
            // Without this, dirty cell edits may not be reflected in the
            // collection properties, causing validation to run against
            // stale values while updateTaxSummaryDisplay shows live ones.
            CommitEditorAction?.Invoke();

            ErrorMessage = string.Empty;

            // Service method validates the entire grid data.
            // Pass 1-based grid row numbers (0 = skip highlight).
            var validationResult = validateGridData();

            if (!validationResult.IsValid)
            {
                ErrorMessage = validationResult.ErrorMessage;
                // FailedRowNo is 1-based, and 0 means no row. For example, 3 focuses index 2,
                // while 0 gives -1 and no focus change.
                int failedRowIdx = validationResult.FailedRowNo > 0
                    ? validationResult.FailedRowNo - 1 : -1;

                // The focus step is passed to ShowWarning as a callback, not run straight away.
                PopupService.Instance.ShowWarning("Validation Error", validationResult.ErrorMessage,
                    () =>
                    {
                        if (failedRowIdx >= 0)
                            FocusRefCellAction?.Invoke(failedRowIdx);
                    });
                return;
            }

            // Validation can pass and still require confirmation. Answering No leaves the form
            // open with nothing saved.
            if (validationResult.RequiresUserConfirmation)
            {
                if (!PopupService.Instance.AskYesNo(
                    validationResult.ConfirmationMessage, "Confirmation"))
                {
                    return;
                }
            }

            if (isPopupMode)
            {
                EntryDone = true;
                // AdvanceRefItems is passed as the live collection, not a snapshot. ValidatedItems
                // carries the rows as the service returned them.
                SaveRequested?.Invoke(this, new GSTAdvanceRefAdjustData
                {
                    AdvanceRefItems = AdvanceRefItems,
                    TotalAdvanceAmount = TotalAdvanceAmount,
                    SummaryTaxRate = SummaryTaxRate,
                    SummaryAmountToBeAdjusted = SummaryAmountToBeAdjusted,
                    SummaryAmtAdjusted = SummaryAmtAdjusted,
                    SummaryPendingAmt = SummaryPendingAmt,
                    PartyCode = PartyCode,
                    VchCode = VchCode,
                    VchDate = VchDate,
                    RecType = RecType,
                    LocType = LocType,
                    PartyAmount = PartyAmount,
                    PartyName = PartyName,
                    PartyStateTinDigit = PartyStateTinDigit,
                    PartyStateCode = PartyStateCode,
                    SalesTaxSummary = SalesTaxSummary,
                    ValidatedItems = validationResult.ValidatedItems
                });
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                navigateBack(obj);
            }
        }

        private void executeCancelCommand(object obj)
        {
            // Cancel saves nothing and leaves EntryDone false.
            if (isPopupMode)
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                navigateBack(obj);
            }
        }

        /// <summary>
        /// First tries the NavigationService hosting the passed element. If there is none, or it
        /// cannot go back, it falls back to a Frame that is the main window's content. If neither
        /// can go back, nothing happens.
        /// </summary>
        private void navigateBack(object obj)
        {
            // Try navigation service first
            if (obj is DependencyObject depObj)
            {
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                    return;
                }
            }

            // Fallback: Navigate directly through main window
            var mainWindow = System.Windows.Application.Current.MainWindow;
            if (mainWindow?.Content is System.Windows.Controls.Frame mainFrame && mainFrame.CanGoBack)
            {
                mainFrame.GoBack();
            }
        }

        private void initializeTopMenu()
        {
            // The title set here is replaced by FormTitle once SetData runs configureUIForRecType.
            TopMenu = new TopBarMenuMasterViewModel();
            TopMenu.TitleText = "Advance GST Adjustment";

            // Initialize commands for top menu buttons (BackCommand is optional for MasterPage)
            TopMenu.BackCommand = new RelayCommand(executeBackCommand);

            TopMenu.BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png");
            TopMenu.StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png");
            TopMenu.SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png");
            TopMenu.Export1Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png");
            TopMenu.Export2Source = ImageLoader.LoadImage("Assets/Icons/Blue_Color_Icons/printer.png");
            TopMenu.Export3Source = ImageLoader.LoadImage("Assets/Icons/Green_Color_Icons/download.png");
        }

        /// <summary>
        /// Unlike navigateBack, this closes the containing window when back navigation is not
        /// possible. It does nothing if the parameter is not a DependencyObject.
        /// </summary>
        private void executeBackCommand(object obj)
        {
            if (isPopupMode)
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
                return;
            }

            if (obj is DependencyObject depObj)
            {
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                }
                else
                {
                    // Close the window
                    Window? window = System.Windows.Window.GetWindow(depObj);
                    window?.Close();
                }
            }
        }

        /// <summary>
        /// Builds the fixed grid of 100 rows. Values are set in each object initializer before the
        /// handler is attached, so building the grid starts no recalculation.
        /// </summary>
        private void initializeData()
        {
            AdvanceRefItems = new ObservableCollection<AdvanceRefItem>();
            for (int i = 1; i <= 100; i++)
            {
                var newItem = new AdvanceRefItem { SN = i, AdvRefNo = "", AdvanceAmount = null, GSTRate = null };
                newItem.PropertyChanged += item_PropertyChanged;
                AdvanceRefItems.Add(newItem);
            }

            TaxSummaryItems = new ObservableCollection<TaxSummaryItem>();
            SummaryTaxRate = "0+0";
            SummaryAmountToBeAdjusted = 0;
            SummaryAmtAdjusted = 0;
            SummaryPendingAmt = 0;
            // Setting this to null runs the summary chain while RecType is still 0, which leaves
            // SummaryAmtAdjusted and SummaryPendingAmt at 0.
            TotalAdvanceAmount = null;

            PendingRefs = new List<ItemGstDetDTO>();
            OldGSTJVCol = new List<ItemGstDetDTO>();
            RefAdjCol = new Dictionary<string, ItemGstDetDTO>(StringComparer.OrdinalIgnoreCase);

            // Popup ComboBox data
            AvailablePendingRefs = new ObservableCollection<PendingRefDisplayItem>();

            // The cess columns follow company settings and do not change for the life of the view
            // model.
            ShowCess = CompSettings.STSurcharge;
            ShowAddCess = CompSettings.SurchargeEnableAddCess;
        }


        private void configureUIForRecType()
        {
            // 56 and 67 get an editable rate, the receipt-style summary flag and the "Allocated"
            // label. All other types are adjustments against existing references.
            bool isAdvanceOnOrder = RecType == 56 || RecType == 67;

            IsReceiptPaymentMode = isAdvanceOnOrder;
            IsGSTRateEditable = isAdvanceOnOrder;

            // ShowTaxSummary is only ever turned on here. In VAT mode it keeps its default of
            // false.
            if (!CompSettings.ApplicableVATUAE)
                ShowTaxSummary = true;

            ShowTotalPendingAmt = (RecType == 60);  // Only show for Sales

            if (isAdvanceOnOrder)
                AdvanceAmountLabel = "Advance Amount to be Allocated:";
            else
                AdvanceAmountLabel = "Advance Amount to be Adjusted:";

            if (CompSettings.ApplicableVATUAE)
            {
                RegionFullDisplay = ": " + RegionDisplayText;
            }
            else
            {
                // Example: LocType 0, TIN digits present and a state code whose name resolves
                // gives ": Local ; Place of Supply : Name(digits)". If the code is 0 or the lookup
                // returns nothing, only the digits appear in brackets. With no TIN digits, the
                // place of supply is left out.
                string stateInfo = "";
                if (!string.IsNullOrEmpty(PartyStateTinDigit))
                {
                    string stateName = "";
                    if (PartyStateCode > 0)
                    {
                        var masterService = new MasterService();
                        stateName = masterService.MasterCode2Name(PartyStateCode) ?? "";
                    }
                    if (!string.IsNullOrEmpty(stateName))
                        stateInfo = " ; Place of Supply : " + stateName + "(" + PartyStateTinDigit + ")";
                    else
                        stateInfo = " ; Place of Supply : (" + PartyStateTinDigit + ")";
                }
                RegionFullDisplay = ": " + RegionDisplayText + stateInfo;
            }

            string taxType = CompSettings.ApplicableVATUAE ? "VAT" : "GST";
            // Only 56 is titled as an allocation; 67 shares the other 56 settings but keeps the
            // adjustment title.
            if (RecType == 56) // GSTAdvRaisingType.Receipt
                FormTitle = $"Allocation of Advance with {taxType}";
            else
                FormTitle = $"Adjustment of Advance with {taxType}";

            TopMenu.TitleText = FormTitle;
        }


        private void loadPendingReferences()
        {
            // The advance-on-order types start new references, so no pending list is loaded and
            // the dropdown stays empty.
            if (RecType == 67 || RecType == 56)
            {
                PendingRefs = new List<ItemGstDetDTO>();
                return;
            }

            // Both queries take the same party, voucher, date, reference type and region. Only the
            // VAT or GST variant differs.
            if (CompSettings.ApplicableVATUAE)
            {
                PendingRefs = _gstAdvanceService.getPendingVATAdvanceCol(
                    PartyCode, VchCode, VchDate, NewRefVchType, LocType);
            }
            else
            {
                PendingRefs = _gstAdvanceService.getPendingGSTAdvanceCol(
                    PartyCode, VchCode, VchDate, NewRefVchType, LocType);
            }

            // Populate the popup ComboBox with pending refs, excluding ones already in the grid
            refreshAvailablePendingRefs();
        }

        /// <summary>
        /// Rebuilds AvailablePendingRefs from PendingRefs, excluding any Ref. No.
        /// already entered in the current visible grid.
        /// When rowSN > 0, only rows before that row number are considered 'in grid'
        /// so the list is accurate per-row (rows after the clicked one are excluded).
        /// </summary>
        public void refreshAvailablePendingRefs(int rowSN = 0)
        {
            // The list is cleared first, so every early return leaves it empty.
            AvailablePendingRefs.Clear();
            if (PendingRefs == null || PendingRefs.Count == 0) return;

            // Not applicable for receipt / advance on order
            if (RecType == 56 || RecType == 67) return;

            // Collect refs already occupying OTHER rows (not the row being edited)
            var usedRefs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var gridRow in AdvanceRefItems)
            {
                // Example: rowSN 4 counts references in rows 1 to 3 only. rowSN 0 counts every
                // row, which is how the calls without an argument hide references already used
                // anywhere.
                if (rowSN > 0 && gridRow.SN >= rowSN) continue; // skip current and later rows
                if (!string.IsNullOrWhiteSpace(gridRow.AdvRefNo))
                    usedRefs.Add(gridRow.AdvRefNo.Trim());
            }

            foreach (var pending in PendingRefs)
            {
                // The stored OrgVchNo is trimmed, which matches the trimmed lookups in
                // findItemInPendingRefs. Pending entries with a blank number are left out.
                string refKey = pending.OrgVchNo?.Trim() ?? "";
                if (string.IsNullOrWhiteSpace(refKey)) continue;
                if (!usedRefs.Contains(refKey))
                    AvailablePendingRefs.Add(new PendingRefDisplayItem
                    {
                        OrgVchNo = refKey,
                        OrgVchDate = pending.OrgVchDate,
                        AdvanceAmt = pending.AdvanceAmt,
                        TaxPercent = pending.TaxPercent,
                        TaxPercent1 = pending.TaxPercent1,
                        SchgPercent = pending.SchgPercent,
                        AddSchgPercent = pending.AddSchgPercent
                    });
            }
        }

        /// <summary>
        /// Fills a row from a dropdown choice. The amount is the room left, capped at the reference
        /// amount. Rates come from the reference, then the row's tax split and the summary are
        /// recomputed. A null row or choice does nothing.
        /// </summary>
        public void selectPendingRefForRow(AdvanceRefItem item, PendingRefDisplayItem selectedRef)
        {
            if (item == null || selectedRef == null) return;

            // Setting AdvRefNo raises the row's PropertyChanged, so onRefNoChanged runs first and
            // may already fill the amount and rates. The fill below applies only if the amount is
            // still empty or zero.
            item.AdvRefNo = selectedRef.OrgVchNo;
            item.RefDate = selectedRef.OrgVchDate;

            double refAmt = selectedRef.AdvanceAmt;
            double tP = selectedRef.TaxPercent + selectedRef.TaxPercent1;
            double advAmt;

            // Sales example: the invoice has 1180 at 18%, earlier rows already use 800 at that
            // rate, and the reference holds 500. The room left is 380, which is under 500, so the
            // amount becomes 380.
            if (RecType == 60)        // Sales
            {
                double currentAmt = getTotalAdvanceAmt(item.SN, tP,
                    selectedRef.SchgPercent, selectedRef.AddSchgPercent);
                double taxAmt = findTaxPercentAmtInSalesTaxSummary(
                    tP, selectedRef.SchgPercent, selectedRef.AddSchgPercent);
                advAmt = !equalNums(taxAmt, 0) ? Math.Abs(taxAmt) - currentAmt : refAmt;
            }
            else
            {
                double currentAmt = getTotalAdvanceAmt(item.SN);
                // Other types: PartyAmount 1000 and 600 already entered up to this row leave 400.
                // If PartyAmount is zero, the full reference amount is offered.
                advAmt = !equalNums(PartyAmount, 0) ? Math.Abs(PartyAmount) - currentAmt : refAmt;
            }

            if (!item.AdvanceAmount.HasValue || equalNums((double)item.AdvanceAmount.Value, 0))
            {
                if (advAmt > 0)
                    item.AdvanceAmount = (decimal)(advAmt > refAmt ? refAmt : advAmt);
            }

            // The combined rate is stored. Local rows are split in half again by
            // updateTaxAmtsInRow and by the grid conversion.
            item.GSTRate = (decimal)tP;
            if (CompSettings.STSurcharge) item.CessRate = (decimal)selectedRef.SchgPercent;
            if (CompSettings.SurchargeEnableAddCess) item.AddCessRate = (decimal)selectedRef.AddSchgPercent;

            // updateTaxAmtsInRow already refreshes the summary. The extra rebuild of the list,
            // with no row limit, removes the chosen reference from the dropdown.
            updateTaxAmtsInRow(item);
            updateTaxSummaryDisplay();
            refreshAvailablePendingRefs();
        }

        // store original items
        private void storeOriginalItems()
        {
            // Convert grid data to ItemGstDetDTO list for backward compatibility
            OldGSTJVCol = convertGridToItemGSTDetList();
        }

        /// <summary>
        /// Validate entire grid data before saving.
        /// </summary>
        private GSTAdvanceService.GridValidationResult validateGridData()
        {
            // The grid is converted the same way as the snapshot, so the service compares like
            // with like against OldGSTJVCol from SetData time.
            var itemGstDetCol = convertGridToItemGSTDetList();

            return _gstAdvanceService.validateGridData(
                itemGstDetCol,
                RecType,
                PartyAmount,
                PartyCode,
                VchCode,
                SalesTaxSummary,
                PendingRefs,
                OldGSTJVCol);
        }


        /// <summary>
        /// Checks one row and stops at the first failure, with a message naming its SN. Blank rows
        /// pass. A reference and a non-zero amount are required. For 56 and 67 the reference must
        /// be new for the party. For 60 the rates must match a sales rate. Outside 56 and 67 the
        /// amount may not exceed the pending amount, and for 60 and 69 the running total at that
        /// rate may not exceed the invoice amount at that rate.
        /// </summary>
        private bool validateRow(AdvanceRefItem item, out string? errorMessage)
        {
            errorMessage = string.Empty;

            if (isBlankEntry(item))
                return true;

            if (string.IsNullOrWhiteSpace(item.AdvRefNo))
            {
                errorMessage = string.Format("Invalid Reference No. at Row - {0}", item.SN);
                return false;
            }

            if (!item.AdvanceAmount.HasValue || equalNums((double)item.AdvanceAmount.Value, 0))
            {
                errorMessage = string.Format("Invalid Advance Amount at Row - {0}", item.SN);
                return false;
            }

            if (RecType == 56 || RecType == 67)
            {
                bool exists;
                if (CompSettings.ApplicableVATUAE)
                    exists = _gstAdvanceService.checkIfRefNoExistForPartyInAdvanceVAT(
                        item.AdvRefNo, PartyCode, VchCode, RecType);
                else
                    exists = _gstAdvanceService.checkIfRefNoExistForPartyInAdvance(
                        item.AdvRefNo, PartyCode, VchCode, RecType);

                if (exists)
                {
                    errorMessage = string.Format("Ref. No. already exist for this party at Row - {0}", item.SN);
                    return false;
                }
            }

            if (RecType == 60)
            {
                // Local rows split the combined rate, for example 18 into 9 and 9. Central rows
                // put the whole rate in the first component, matching how
                // ifTaxRateMatchesWithSales compares the components.
                double tr = item.GSTRate.HasValue ? (double)item.GSTRate.Value : 0;

                double tp1, tp2;
                if (LocType == 0) { tp1 = tr / 2; tp2 = tr / 2; }
                else { tp1 = tr; tp2 = 0; }

                double schgRt = item.CessRate.HasValue ? (double)item.CessRate.Value : 0;
                double addSchgRt = item.AddCessRate.HasValue ? (double)item.AddCessRate.Value : 0;

                if (!ifTaxRateMatchesWithSales(tp1, tp2, schgRt, addSchgRt, out string taxMatchErr))
                {
                    errorMessage = string.Format("{0} at Row - {1}", taxMatchErr, item.SN);
                    return false;
                }
            }

            if (RecType != 56 && RecType != 67)
            {
                var pendingItem = findItemInPendingRefs(item.AdvRefNo);

                if (pendingItem != null)
                {
                    double enteredAmt = (double)item.AdvanceAmount.Value;
                    // Both sides are rounded to CompSettings.CurDecimal places before comparing.
                    // With 2 places, 100.004 entered against 100.00 rounds to equal and passes.
                    double refAmtR = Math.Round(pendingItem.AdvanceAmt, Controller.Constants.CompSettings.CurDecimal);
                    enteredAmt = Math.Round(enteredAmt, Controller.Constants.CompSettings.CurDecimal);

                    if (enteredAmt > refAmtR)
                    {
                        errorMessage = string.Format("Advance Amount should not be greater than Ref. Amount at Row - {0}", item.SN);
                        return false;
                    }
                }

                // Check: Current Advance Amount vs Sales Tax Rate Amount (Sales and PO only)
                if (RecType == 60 || RecType == 69)
                {
                    double taxRate = item.GSTRate.HasValue ? (double)item.GSTRate.Value : 0;
                    double schgRate = item.CessRate.HasValue ? (double)item.CessRate.Value : 0;
                    double addSchgRate = item.AddCessRate.HasValue ? (double)item.AddCessRate.Value : 0;

                    // Both amounts use the row's combined rate. The running total includes this
                    // row and every row with a smaller SN at the same rates.
                    double taxPercentAmt = findTaxPercentAmtInSalesTaxSummary(taxRate, schgRate, addSchgRate);
                    double totalAdvCurrAmt = getTotalAdvanceAmt(item.SN, taxRate, schgRate, addSchgRate);

                    if (Math.Round(totalAdvCurrAmt, Controller.Constants.CompSettings.CurDecimal) > Math.Round(taxPercentAmt, Controller.Constants.CompSettings.CurDecimal))
                    {
                        errorMessage = string.Format("Advance Amount should not be greater than Current Invoice Tax Rate Amount at Row - {0}", item.SN);
                        return false;
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Find if a Ref. No. is already used in another row of the current grid.
        /// </summary>
        private bool isRefUsedInGrid(string refNo, int excludeSN)
        {
            // The match ignores case and surrounding spaces. The row whose SN equals excludeSN is
            // skipped, so a row never conflicts with itself.
            if (string.IsNullOrWhiteSpace(refNo)) return false;

            return AdvanceRefItems.Any(item =>
                item.SN != excludeSN &&
                !string.IsNullOrWhiteSpace(item.AdvRefNo) &&
                string.Equals(item.AdvRefNo.Trim(), refNo.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Check if a row is a completely blank entry (no meaningful data).
        /// </summary>
        private bool isBlankEntry(AdvanceRefItem item)
        {
            // Cess rates and computed tax amounts are not considered, so a row holding only a cess
            // rate still counts as blank. Such a row is dropped from conversions and validation.
            return (string.IsNullOrWhiteSpace(item.AdvRefNo) &&
                    (!item.AdvanceAmount.HasValue || item.AdvanceAmount.Value == 0) &&
                    (!item.GSTRate.HasValue || item.GSTRate.Value == 0));
        }

        /// <summary>
        /// Check if a grid row can be deleted (row may contain data even if Ref is not set,
        /// e.g. user typed an Advance Amount before picking a Ref).
        /// </summary>
        public bool canDeleteRow(AdvanceRefItem? item, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (item == null || isBlankEntry(item)) return true;

            if (string.IsNullOrWhiteSpace(item.AdvRefNo)) return true;

            return true;
        }

        /// <summary>
        /// After a row is deleted via DataGrid UI, shift subsequent rows up and blank the last row.
        /// </summary>
        public void onRowDeleted(int rowNo)
        {
            if (rowNo >= 0 && rowNo < AdvanceRefItems.Count)
            {
                // Shift the following rows up by overwriting the properties of the existing items.
                for (int i = rowNo; i < AdvanceRefItems.Count - 1; i++)
                {
                    var nextItem = AdvanceRefItems[i + 1];
                    var currItem = AdvanceRefItems[i];

                    // Each assignment raises the row's PropertyChanged, so item_PropertyChanged
                    // recomputes tax amounts as values arrive; the computed amount fields are not
                    // copied directly.
                    currItem.AdvRefNo = nextItem.AdvRefNo;
                    currItem.AdvanceAmount = nextItem.AdvanceAmount;
                    currItem.GSTRate = nextItem.GSTRate;
                    currItem.CessRate = nextItem.CessRate;
                    currItem.AddCessRate = nextItem.AddCessRate;
                    currItem.RefDate = nextItem.RefDate;
                }

                // The last row becomes blank
                var lastItem = AdvanceRefItems[AdvanceRefItems.Count - 1];
                lastItem.AdvRefNo = null;
                lastItem.AdvanceAmount = null;
                lastItem.GSTRate = null;
                lastItem.CessRate = null;
                lastItem.AddCessRate = null;
                lastItem.RefDate = null;
            }

            calculateTotal();
            updateTaxSummaryDisplay();
        }


        /// <summary>
        /// Checks whether the Ref. No. of a row may be changed.
        /// </summary>
        public bool canChangeRefNo(AdvanceRefItem item, out string? errorMessage)
        {
            errorMessage = string.Empty;

            if (item == null)
                return true;

            if (string.IsNullOrWhiteSpace(item.AdvRefNo))
                return true;

            return true;
        }

        private ItemGstDetDTO? findItemInPendingRefs(string refNo)
        {
            if (PendingRefs == null || string.IsNullOrWhiteSpace(refNo))
                return null;

            // The first match wins if the list holds the same number twice.
            return PendingRefs.FirstOrDefault(p =>
                string.Equals(p.OrgVchNo?.Trim(), refNo.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Validates the tax rate of an entered Ref. No. against the current Sales invoice
        /// before the user starts typing an amount.
        /// </summary>
        /// <returns>True = OK to proceed; False = tax mismatch, caller should revert Ref No.</returns>
        public bool tryValidateRefNoForEntry(int rowIndex, string? enteredRefText, out string? errorMessage)
        {
            // Only RecType 60 is checked; every other type, and blank input, passes. The rowIndex
            // is 0-based and is reported 1-based.
            errorMessage = string.Empty;
            if (string.IsNullOrWhiteSpace(enteredRefText)) return true;
            if (RecType != 60) return true;

            string enteredRef = enteredRefText.Trim();
            // Dropdown text has the form "number | date | amount | rate", so the text before the
            // first '|' is the reference number.
            if (enteredRef.Contains("|"))
                enteredRef = enteredRef.Split('|')[0].Trim();
            if (string.IsNullOrWhiteSpace(enteredRef)) return true;

            // Find ref list
            var pendingItem = findItemInPendingRefs(enteredRef);
            // Text that matches no pending reference passes here, because there are no rates to
            // compare yet.
            if (pendingItem == null) return true; // ref not found in list yet

            // Validate tax rate against current Sales invoice
            if (!ifTaxRateMatchesWithSales(
                    pendingItem.TaxPercent, pendingItem.TaxPercent1,
                    pendingItem.SchgPercent, pendingItem.AddSchgPercent,
                    out string taxMatchErr))
            {
                int rowNum = rowIndex + 1;
                errorMessage = string.Format("{0} at Row - {1}", taxMatchErr, rowNum);
                return false; // caller reverts the Ref No
            }

            return true;
        }


        /// <summary>
        /// Every change to any row sets _refListModified. Amount changes refresh the total, the
        /// row's tax split and the summary. A reference change runs onRefNoChanged. Rate changes
        /// refresh the split and the summary.
        /// </summary>
        private void item_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is not AdvanceRefItem item) return;


            _refListModified = true;

            // Other properties, such as SN, RefDate and the computed tax amounts, only set the
            // flag. That keeps the writes made by updateTaxAmtsInRow from starting the cycle
            // again.
            switch (e.PropertyName)
            {
                case nameof(AdvanceRefItem.AdvanceAmount):
                    calculateTotal();
                    updateTaxAmtsInRow(item);
                    updateTaxSummaryDisplay();
                    break;

                case nameof(AdvanceRefItem.AdvRefNo):
                    onRefNoChanged(item);
                    break;

                case nameof(AdvanceRefItem.GSTRate):
                case nameof(AdvanceRefItem.CessRate):
                case nameof(AdvanceRefItem.AddCessRate):
                    updateTaxAmtsInRow(item);
                    updateTaxSummaryDisplay();
                    break;
            }
        }

        /// <summary>
        /// Fills in defaults for a row whose reference was just set. A cleared reference does
        /// nothing. An existing non-zero amount is never overwritten, but the rates and date from a
        /// matched pending reference always are.
        /// </summary>
        private void onRefNoChanged(AdvanceRefItem item)
        {
            if (string.IsNullOrWhiteSpace(item.AdvRefNo))
                return;

            if (RecType != 56 && RecType != 67)
            {
                var refItem = findItemInPendingRefs(item.AdvRefNo);

                if (refItem != null)
                {
                    // The room left is computed as in selectPendingRefForRow. For sales it is the
                    // invoice amount at the reference's rates minus rows up to this SN at those
                    // rates; otherwise it is PartyAmount minus rows up to this SN. It falls back
                    // to the reference amount when the base is zero.
                    double refAmt = refItem.AdvanceAmt;
                    double tP = refItem.TaxPercent + refItem.TaxPercent1;
                    double advAmtToUse;

                    if (RecType == 60)
                    {
                        double currAmt = getTotalAdvanceAmt(item.SN, tP, refItem.SchgPercent, refItem.AddSchgPercent);
                        double taxPercentAmtInSales = findTaxPercentAmtInSalesTaxSummary(tP, refItem.SchgPercent, refItem.AddSchgPercent);

                        if (!equalNums(taxPercentAmtInSales, 0))
                            advAmtToUse = Math.Abs(taxPercentAmtInSales) - currAmt;
                        else
                            advAmtToUse = refAmt;
                    }
                    else
                    {
                        double currAmt = getTotalAdvanceAmt(item.SN);

                        if (!equalNums(PartyAmount, 0))
                            advAmtToUse = Math.Abs(PartyAmount) - currAmt;
                        else
                            advAmtToUse = refAmt;
                    }

                    // Example: room 700 against a reference of 500 sets 500; room 380 sets 380;
                    // room 0 or less leaves the amount empty.
                    if (!item.AdvanceAmount.HasValue || equalNums((double)item.AdvanceAmount.Value, 0))
                    {
                        if (advAmtToUse > 0)
                        {
                            if (advAmtToUse > refAmt)
                                item.AdvanceAmount = (decimal)refAmt;
                            else
                                item.AdvanceAmount = (decimal)advAmtToUse;
                        }
                    }

                    // The amount is set before the rate. Its own update therefore finds no rate
                    // and skips the split, and this rate assignment then computes the split with
                    // both values in place.
                    item.GSTRate = (decimal)(refItem.TaxPercent + refItem.TaxPercent1);
                    item.RefDate = refItem.OrgVchDate;

                    if (CompSettings.STSurcharge)
                    {
                        item.CessRate = (decimal)refItem.SchgPercent;
                    }

                    if (CompSettings.SurchargeEnableAddCess)
                    {
                        item.AddCessRate = (decimal)refItem.AddSchgPercent;
                    }
                }
            }
            else if (!string.IsNullOrWhiteSpace(item.AdvRefNo))
            {
                // Advance on order: every row counts, and this row's amount is 0 because it only
                // gets filled when empty. Example: PartyAmount 1000 with 250 in other rows fills
                // 750.
                double currAmt = getTotalAdvanceAmt(0);
                double refAmt = PartyAmount - currAmt;

                if (refAmt > 0.001)
                {
                    if (!item.AdvanceAmount.HasValue || equalNums((double)item.AdvanceAmount.Value, 0))
                    {
                        item.AdvanceAmount = (decimal)refAmt;
                    }
                }
            }

            ErrorMessage = string.Empty;
            // Remove the just-selected ref from the next row's popup list
            refreshAvailablePendingRefs();
        }

        /// <summary>
        /// Splits the row's amount into taxable, tax, cess and additional cess parts through the
        /// service, using the row's rates and the local or central split. The summary is refreshed
        /// afterwards.
        /// </summary>
        private void updateTaxAmtsInRow(AdvanceRefItem item)
        {
            // A row with no amount or no rate keeps whatever tax amounts it already had.
            if (!item.AdvanceAmount.HasValue || item.AdvanceAmount.Value == 0)
                return;

            if (!item.GSTRate.HasValue || item.GSTRate.Value == 0)
                return;

            double totalAmt = (double)item.AdvanceAmount.Value;
            double gstRate = (double)item.GSTRate.Value;
            double cessRate = item.CessRate.HasValue ? (double)item.CessRate.Value : 0;
            double addCessRate = item.AddCessRate.HasValue ? (double)item.AddCessRate.Value : 0;

            double taxRate1, taxRate2;
            if (LocType == 0)
            {
                taxRate1 = gstRate / 2;  // CGST
                taxRate2 = gstRate / 2;  // SGST
            }
            else
            {
                taxRate1 = gstRate;     // IGST
                taxRate2 = 0;
            }

            // The row's AdvanceAmount is passed as the total amount, with the two tax components,
            // the cess rates and LocType.
            ItemGstDetDTO result = _gstAdvanceService.calculateTaxAmtsFromTotalAmt(
                totalAmt, LocType, taxRate1, taxRate2, cessRate, addCessRate);

            item.TaxableAmount = (decimal)result.TaxableAmt;
            item.TaxAmt = (decimal)result.TaxAmt;
            item.TaxAmt1 = (decimal)result.TaxAmt1;
            item.CessAmt = (decimal)result.SchgAmt;
            item.AddCessAmt = (decimal)result.AddSchgAmt;

            updateTaxSummaryDisplay();
        }


        /// <summary>
        /// Example: rows of 500 and 300 with the rest empty give 800. With no non-zero row the
        /// total becomes null, so the field shows blank instead of 0. Negative amounts are added as
        /// they are.
        /// </summary>
        private void calculateTotal()
        {
            decimal total = 0;
            bool hasAnyValue = false;

            foreach (var item in AdvanceRefItems)
            {
                if (item.AdvanceAmount.HasValue && item.AdvanceAmount.Value != 0)
                {
                    total += item.AdvanceAmount.Value;
                    hasAnyValue = true;
                }
            }

            TotalAdvanceAmount = hasAnyValue ? total : null;
        }

        private void updateSummaryAmtAdjusted()
        {
            if (RecType == 60)
                return;

            // An empty total counts as 0 adjusted.
            SummaryAmtAdjusted = TotalAdvanceAmount ?? 0;
        }

        private void updateSummaryPendingAmt()
        {
            if (RecType == 60)
                return;

            SummaryPendingAmt = SummaryAmountToBeAdjusted - SummaryAmtAdjusted;
        }


        /// <summary>
        /// First summary in SetData. Sales shows per-rate totals with nothing adjusted. Other types
        /// show one line of the absolute PartyAmount against the current total, for example 1000
        /// against 0 leaves 1000 pending.
        /// </summary>
        private void computeSummaryFromPendingRefs()
        {
            if (RecType == 60)
            {
                showSalesTaxSummaryInLabels();
                return;
            }

            decimal amtAdj = (decimal)Math.Abs(PartyAmount);
            decimal amtAdjusted = TotalAdvanceAmount ?? 0;

            SummaryAmountToBeAdjusted = amtAdj;
            SummaryAmtAdjusted = amtAdjusted;
            SummaryPendingAmt = amtAdj - amtAdjusted;

            TaxSummaryItems.Clear();
            // SummaryTaxRate starts as "0+0" in initializeData, so the CGST+SGST or IGST fallback
            // applies only if it has been set to null.
            string taxRate = SummaryTaxRate ?? (LocType == 0 ? "CGST+SGST" : "IGST");
            TaxSummaryItems.Add(new TaxSummaryItem
            {
                TaxRate = taxRate,
                AmtToBeAdjusted = amtAdj,
                AmtAdjusted = amtAdjusted,
                PendingAmt = amtAdj - amtAdjusted
            });
        }


        /// <summary>
        /// Lists each sales rate with its full amount to be adjusted and nothing yet adjusted. The
        /// totals use the same cess rules as computeTotalAmtToBeAdjusted.
        /// </summary>
        private void showSalesTaxSummaryInLabels()
        {
            TaxSummaryItems.Clear();

            if (SalesTaxSummary?.ItemGstDet == null || SalesTaxSummary.ItemGstDet.Count == 0)
                return;

            double totalOfAllRates = 0;
            foreach (var item in SalesTaxSummary.ItemGstDet)
            {
                string taxRate = formatTaxRateString(item);
                double totalAmt = item.TaxableAmt + item.TaxAmt + item.TaxAmt1;
                if (CompSettings.STSurcharge) totalAmt += item.SchgAmt;
                if (CompSettings.SurchargeEnableAddCess) totalAmt += item.AddSchgAmt;

                totalOfAllRates += totalAmt;
                TaxSummaryItems.Add(new TaxSummaryItem
                {
                    TaxRate = taxRate,
                    AmtToBeAdjusted = (decimal)totalAmt,
                    AmtAdjusted = 0,
                    PendingAmt = 0
                });
            }

            if (TaxSummaryItems.Count > 0)
                SummaryTaxRate = TaxSummaryItems[0].TaxRate;

            // SummaryAmtAdjusted goes to 0 before SummaryPendingAmt is set, and on this path its
            // setter does not touch the pending amount.
            SummaryAmountToBeAdjusted = (decimal)totalOfAllRates;
            SummaryAmtAdjusted = 0;
            SummaryPendingAmt = (decimal)totalOfAllRates;

            TotalPendingAmtDisplay = string.Format("Total Pending Amt. : {0:N2}", totalOfAllRates);
        }


        /// <summary>
        /// Sums taxable plus both taxes for each sales rate, adding cess and additional cess only
        /// when each setting is on. Example: 1000 + 90 + 90 with a cess of 10 and STSurcharge on
        /// gives 1190. No summary gives 0.
        /// </summary>
        private double computeTotalAmtToBeAdjusted()
        {
            double total = 0;
            if (SalesTaxSummary?.ItemGstDet == null)
                return total;

            foreach (var item in SalesTaxSummary.ItemGstDet)
            {
                double totalAmt = item.TaxableAmt + item.TaxAmt + item.TaxAmt1;
                if (CompSettings.STSurcharge) totalAmt += item.SchgAmt;
                if (CompSettings.SurchargeEnableAddCess) totalAmt += item.AddSchgAmt;
                total += totalAmt;
            }
            return total;
        }


        /// <summary>
        /// Sums AdvanceAmount over rows that have an amount or a reference. rowSN 0 takes every
        /// row. taxRate -1 ignores rates; any other value keeps only rows whose combined rate, and
        /// cess rates where the settings apply, match within equalNums tolerance.
        /// </summary>
        private double getTotalAdvanceAmt(int rowSN, double taxRate = -1, double schgRate = 0, double addSchgRate = 0)
        {
            double totalAmt = 0;

            foreach (var item in AdvanceRefItems)
            {
                // The loop stops at the first row with an SN above rowSN, so the row with SN equal
                // to rowSN is included and ascending SN order is assumed.
                if (rowSN > 0 && item.SN > rowSN)
                    break;

                double itemAmt = item.AdvanceAmount.HasValue ? (double)item.AdvanceAmount.Value : 0;

                if (itemAmt != 0 || !string.IsNullOrWhiteSpace(item.AdvRefNo))
                {
                    if (taxRate == -1)
                    {
                        totalAmt += itemAmt;
                    }
                    else
                    {
                        double itemTaxRate = item.GSTRate.HasValue ? (double)item.GSTRate.Value : 0;
                        double itemSchgRate = item.CessRate.HasValue ? (double)item.CessRate.Value : 0;
                        double itemAddSchgRate = item.AddCessRate.HasValue ? (double)item.AddCessRate.Value : 0;

                        // Additional cess is compared only when STSurcharge is also on. With
                        // STSurcharge off, only the combined rate has to match.
                        if (CompSettings.STSurcharge)
                        {
                            if (!CompSettings.SurchargeEnableAddCess)
                            {
                                if (equalNums(itemTaxRate, taxRate) && equalNums(itemSchgRate, schgRate))
                                    totalAmt += itemAmt;
                            }
                            else
                            {
                                if (equalNums(itemTaxRate, taxRate) && equalNums(itemSchgRate, schgRate) && equalNums(itemAddSchgRate, addSchgRate))
                                    totalAmt += itemAmt;
                            }
                        }
                        else
                        {
                            if (equalNums(itemTaxRate, taxRate))
                                totalAmt += itemAmt;
                        }
                    }
                }
            }

            return totalAmt;
        }


        /// <summary>
        /// Returns the full amount of the first sales rate whose combined rate, and cess rates
        /// where the settings apply, match. It returns a single entry, not a sum, and 0 when
        /// nothing matches. Callers treat 0 as "no invoice amount at this rate".
        /// </summary>
        private double findTaxPercentAmtInSalesTaxSummary(double taxPercent, double schgRate, double addSchgRate)
        {
            if (SalesTaxSummary?.ItemGstDet == null)
                return 0;

            foreach (var item in SalesTaxSummary.ItemGstDet)
            {
                double tP = item.TaxPercent + item.TaxPercent1;

                if (CompSettings.STSurcharge)
                {
                    if (!CompSettings.SurchargeEnableAddCess)
                    {
                        if (equalNums(tP, taxPercent) && equalNums(item.SchgPercent, schgRate))
                            return item.TaxableAmt + item.TaxAmt + item.TaxAmt1 + item.SchgAmt;
                    }
                    else
                    {
                        if (equalNums(tP, taxPercent) && equalNums(item.SchgPercent, schgRate) && equalNums(item.AddSchgPercent, addSchgRate))
                            return item.TaxableAmt + item.TaxAmt + item.TaxAmt1 + item.SchgAmt + item.AddSchgAmt;
                    }
                }
                else
                {
                    if (equalNums(tP, taxPercent))
                        return item.TaxableAmt + item.TaxAmt + item.TaxAmt1;
                }
            }
            return 0;
        }


        /// <summary>
        /// Adds up the computed taxable and tax amounts of non-blank rows at the given rates; the
        /// sales summary uses this as the adjusted amount per rate. AdvanceAmount itself is not
        /// read here.
        /// </summary>
        private double findTaxPercentAmtInGrid(double taxPercent, double schgRate, double addSchgRate)
        {
            double totalAmt = 0;

            foreach (var item in AdvanceRefItems)
            {
                if (isBlankEntry(item)) continue;

                double rowTax = item.GSTRate.HasValue ? (double)item.GSTRate.Value : 0;
                double rowSchg = item.CessRate.HasValue ? (double)item.CessRate.Value : 0;
                double rowAddSchg = item.AddCessRate.HasValue ? (double)item.AddCessRate.Value : 0;

                double taxable = item.TaxableAmount.HasValue ? (double)item.TaxableAmount.Value : 0;
                double tax1 = item.TaxAmt.HasValue ? (double)item.TaxAmt.Value : 0;
                double tax2 = item.TaxAmt1.HasValue ? (double)item.TaxAmt1.Value : 0;
                double cessAmt = item.CessAmt.HasValue ? (double)item.CessAmt.Value : 0;
                double addCessAmt = item.AddCessAmt.HasValue ? (double)item.AddCessAmt.Value : 0;

                if (CompSettings.STSurcharge)
                {
                    if (!CompSettings.SurchargeEnableAddCess)
                    {
                        if (equalNums(rowTax, taxPercent) && equalNums(rowSchg, schgRate))
                            totalAmt += taxable + tax1 + tax2 + cessAmt;
                    }
                    else
                    {
                        if (equalNums(rowTax, taxPercent) && equalNums(rowSchg, schgRate) && equalNums(rowAddSchg, addSchgRate))
                            totalAmt += taxable + tax1 + tax2 + cessAmt + addCessAmt;
                    }
                }
                else
                {
                    if (equalNums(rowTax, taxPercent))
                        totalAmt += taxable + tax1 + tax2;
                }
            }

            return totalAmt;
        }

        /// <summary>
        /// Returns true if any sales rate matches the given components, and also true when there is
        /// no sales summary at all. errMsg is filled before the checks but only matters when false
        /// is returned.
        /// </summary>
        private bool ifTaxRateMatchesWithSales(double taxRate, double taxRate1, double schgRate, double addSchgRate, out string errMsg)
        {
            errMsg = "Tax Percentage does not match with Current Invoice.";

            if (SalesTaxSummary?.ItemGstDet == null || SalesTaxSummary.ItemGstDet.Count == 0)
                return true;

            foreach (var item in SalesTaxSummary.ItemGstDet)
            {
                // Local rows must match both components, for example 9 and 9 against a 9+9 rate.
                // Central rows compare only the first component, because the second is always 0 on
                // that side.
                if (LocType == 0)
                {
                    if (CompSettings.STSurcharge)
                    {
                        if (CompSettings.SurchargeEnableAddCess)
                        {
                            if (equalNums(item.TaxPercent, taxRate) && equalNums(item.TaxPercent1, taxRate1) && equalNums(item.SchgPercent, schgRate) && equalNums(item.AddSchgPercent, addSchgRate))
                                return true;
                        }
                        else
                        {
                            if (equalNums(item.TaxPercent, taxRate) && equalNums(item.TaxPercent1, taxRate1) && equalNums(item.SchgPercent, schgRate))
                                return true;
                        }
                    }
                    else
                    {
                        if (equalNums(item.TaxPercent, taxRate) && equalNums(item.TaxPercent1, taxRate1))
                            return true;
                    }
                }
                else
                {
                    if (CompSettings.STSurcharge)
                    {
                        if (CompSettings.SurchargeEnableAddCess)
                        {
                            if (equalNums(item.TaxPercent, taxRate) && equalNums(item.SchgPercent, schgRate) && equalNums(item.AddSchgPercent, addSchgRate))
                                return true;
                        }
                        else
                        {
                            if (equalNums(item.TaxPercent, taxRate) && equalNums(item.SchgPercent, schgRate))
                                return true;
                        }
                    }
                    else
                    {
                        if (equalNums(item.TaxPercent, taxRate))
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Check if the reference list has been modified after saving.
        /// Requires OldGSTJVCol to be populated with stored items from Data Fetch.
        /// </summary>
        private bool checkIfAdvanceRefModified(out string errMsg)
        {
            errMsg = string.Empty;

            if (OldGSTJVCol == null || OldGSTJVCol.Count == 0)
                return false;

            var nowItems = convertGridToItemGSTDetList();

            var oldList = new List<ItemGstDetDTO>(OldGSTJVCol);
            var nowList = new List<ItemGstDetDTO>(nowItems);

            // Find common items (by ItemSrNo)
            // Track which RefNo values changed for already-adjusted vouchers
            var changedItems = new List<ItemGstDetDTO>();

            // Rows are paired by ItemSrNo, which convertGridToItemGSTDetList numbers from 1 over
            // non-blank rows only. Deleting a row shifts the numbers below it, so comparisons
            // follow position.
            for (int i = 0; i < oldList.Count; i++)
            {
                var oldItem = oldList[i];
                for (int j = 0; j < nowList.Count; j++)
                {
                    var newItem = nowList[j];
                    if (oldItem.ItemSrNo == newItem.ItemSrNo)
                    {
                        // Check if RefNo changed for this row
                        if (!string.Equals(oldItem.OrgVchNo?.Trim(), newItem.OrgVchNo?.Trim(), StringComparison.OrdinalIgnoreCase))
                        {
                            changedItems.Add(oldItem);
                        }
                        nowList.RemoveAt(j);
                        oldList.RemoveAt(i);
                        // The matched pair is removed from both lists. Decrementing i keeps the
                        // outer loop on the item that moved into the freed slot.
                        i--;
                        break;
                    }
                }
            }

            // Check if any changed items have previously-stored RefNo that is now adjusted against vouchers
            foreach (var changedItem in changedItems)
            {
                bool isAdjusted;
                if (CompSettings.ApplicableVATUAE)
                {
                    isAdjusted = _gstAdvanceService.ifVATAdvanceRefAdjusted(changedItem.OrgVchNo, PartyCode, NewRefVchType);
                }
                else
                {
                    isAdjusted = _gstAdvanceService.ifGSTAdvanceRefAdjusted(changedItem.OrgVchNo, PartyCode, NewRefVchType);
                }

                if (isAdjusted)
                {
                    errMsg = "Ref. No. '" + changedItem.OrgVchNo + "' cannot be modified as it has been already adjusted.";
                    return true; // Cannot save - RefNo cannot be changed
                }
            }

            return false;
        }

        /// <summary>
        /// The tolerance is 0.001, so 18.0004 equals 18 but 18.002 does not.
        /// </summary>
        private bool equalNums(double a, double b)
        {
            return Math.Abs(a - b) < 0.001;
        }


        /// <summary>
        /// RecType 60 uses the per-rate sales summary, 69 a single purchase line, and every other
        /// type, 56 and 67 included, the receipt summary built from the grid.
        /// </summary>
        private void updateTaxSummaryDisplay()
        {
            if (RecType == 60)
            {
                updateTaxSummaryInSales();
            }
            else if (RecType == 69)
            {
                updateTaxSummaryInPurc();
            }
            else
            {
                updateTaxSummaryInReceipt();
            }
        }


        /// <summary>
        /// For each sales rate, the amount to adjust is the invoice total at that rate, the
        /// adjusted amount is what the grid covers at that rate, and the rest is pending. Example:
        /// 1180 at 18% with grid rows worth 380 leaves 800.
        /// </summary>
        private void updateTaxSummaryInSales()
        {
            TaxSummaryItems.Clear();

            if (SalesTaxSummary?.ItemGstDet == null || SalesTaxSummary.ItemGstDet.Count == 0)
                return;

            double totalOfAllRates = 0;

            foreach (var summaryItem in SalesTaxSummary.ItemGstDet)
            {
                double taxPercent = summaryItem.TaxPercent + summaryItem.TaxPercent1;
                double amtAdjusted = findTaxPercentAmtInGrid(taxPercent, summaryItem.SchgPercent, summaryItem.AddSchgPercent);

                double totalAmt = summaryItem.TaxableAmt + summaryItem.TaxAmt + summaryItem.TaxAmt1;
                if (CompSettings.STSurcharge) totalAmt += summaryItem.SchgAmt;
                if (CompSettings.SurchargeEnableAddCess) totalAmt += summaryItem.AddSchgAmt;

                double pendingAmt = totalAmt - amtAdjusted;

                string taxRate = formatTaxRateString(summaryItem);
                TaxSummaryItems.Add(new TaxSummaryItem
                {
                    TaxRate = taxRate,
                    TaxableAmount = (decimal)summaryItem.TaxableAmt,
                    TaxAmt = (decimal)summaryItem.TaxAmt,
                    TaxAmt1 = (decimal)summaryItem.TaxAmt1,
                    TaxAmount = (decimal)(summaryItem.TaxAmt + summaryItem.TaxAmt1),
                    CessAmount = (decimal)summaryItem.SchgAmt,
                    AddCessAmount = (decimal)summaryItem.AddSchgAmt,
                    TotalAmount = (decimal)totalAmt,
                    AmtToBeAdjusted = (decimal)totalAmt,
                    AmtAdjusted = (decimal)amtAdjusted,
                    PendingAmt = (decimal)pendingAmt
                });

                totalOfAllRates += totalAmt;
            }

            // This display subtracts every row's amount, whatever its rate, from the total over
            // all rates. So it can differ from the per-rate pending sum when rows carry rates not
            // on the invoice.
            double currTotAdvAmt = getTotalAdvanceAmt(0);
            TotalPendingAmtDisplay = string.Format("Total Pending Amt. : {0:N2}", totalOfAllRates - currTotAdvAmt);

            if (TaxSummaryItems.Count > 0)
            {
                SummaryTaxRate = TaxSummaryItems[0].TaxRate;
                SummaryAmountToBeAdjusted = TaxSummaryItems.Sum(x => x.AmtToBeAdjusted);
                SummaryAmtAdjusted = TaxSummaryItems.Sum(x => x.AmtAdjusted);
                SummaryPendingAmt = TaxSummaryItems.Sum(x => x.PendingAmt);
            }
        }


        /// <summary>
        /// A single line of the absolute PartyAmount against every row's amount, for example 1000
        /// against 650 leaves 350. The line carries no rate text.
        /// </summary>
        private void updateTaxSummaryInPurc()
        {
            TaxSummaryItems.Clear();

            double amtAdjusted = getTotalAdvanceAmt(0);
            double partyAmt = Math.Abs(PartyAmount);

            TaxSummaryItems.Add(new TaxSummaryItem
            {
                TaxRate = "",
                AmtToBeAdjusted = (decimal)partyAmt,
                AmtAdjusted = (decimal)amtAdjusted,
                PendingAmt = (decimal)(partyAmt - amtAdjusted)
            });

            TotalPendingAmtDisplay = string.Format("Total Pending Amt. : {0:N2}", partyAmt - amtAdjusted);
            SummaryAmountToBeAdjusted = (decimal)partyAmt;
            SummaryAmtAdjusted = (decimal)amtAdjusted;
            SummaryPendingAmt = (decimal)(partyAmt - amtAdjusted);
        }


        /// <summary>
        /// Other types: the grid rows are grouped through the service and listed by rate. Every
        /// line repeats the same overall party amount, total and pending amount.
        /// </summary>
        private void updateTaxSummaryInReceipt()
        {
            TaxSummaryItems.Clear();

            decimal partyAmt = (decimal)Math.Abs(PartyAmount);
            decimal totalAdvanceAmt = TotalAdvanceAmount ?? 0;

            var itemGstDetCol = convertGridToItemGSTDetList();

            // With no non-blank rows, one placeholder line shows the whole party amount as
            // pending.
            if (itemGstDetCol.Count == 0)
            {
                string taxRate = SummaryTaxRate ?? (LocType == 0 ? "CGST+SGST" : "IGST");
                TaxSummaryItems.Add(new TaxSummaryItem
                {
                    TaxRate = taxRate,
                    AmtToBeAdjusted = partyAmt,
                    AmtAdjusted = 0,
                    PendingAmt = partyAmt
                });
                SummaryAmountToBeAdjusted = partyAmt;
                SummaryAmtAdjusted = 0;
                SummaryPendingAmt = partyAmt;
                return;
            }

            var vchGstSum = new VchGstSumDTO();
            vchGstSum.ItemGstDet = itemGstDetCol;

            // The grid rows are wrapped in a new VchGstSumDTO and passed through
            // summariseGSTItemDet with mode 1, the same call SetData makes on the sales summary.
            _gstAdvanceService.summariseGSTItemDet(vchGstSum, 1);

            foreach (var item in vchGstSum.ItemGstDet)
            {
                // Lines with zero taxable amount, for example rows with no rate, are not listed.
                if (item.TaxableAmt != 0)
                {
                    string taxRate = formatTaxRateString(item);
                    TaxSummaryItems.Add(new TaxSummaryItem
                    {
                        TaxRate = taxRate,
                        AmtToBeAdjusted = partyAmt,
                        AmtAdjusted = totalAdvanceAmt,
                        PendingAmt = partyAmt - totalAdvanceAmt,
                        TaxableAmount = (decimal)item.TaxableAmt,
                        TaxAmt = (decimal)item.TaxAmt,
                        TaxAmt1 = (decimal)item.TaxAmt1,
                        TaxAmount = (decimal)(item.TaxAmt + item.TaxAmt1),
                        CessAmount = (decimal)item.SchgAmt,
                        AddCessAmount = (decimal)item.AddSchgAmt,
                        TotalAmount = (decimal)(item.TaxableAmt + item.TaxAmt + item.TaxAmt1 + item.SchgAmt + item.AddSchgAmt)
                    });
                }
            }

            SummaryAmountToBeAdjusted = partyAmt;
            SummaryAmtAdjusted = totalAdvanceAmt;
            SummaryPendingAmt = partyAmt - totalAdvanceAmt;
        }


        /// <summary>
        /// Builds the rate label. Local rows give "9+9%", central "18%". A non-zero cess adds "+1"
        /// before the percent sign when its setting is on, as in "9+9+1%". Prices with tax on MRP
        /// get " (MRP)".
        /// </summary>
        private string formatTaxRateString(ItemGstDetDTO item)
        {
            string schgStr = "";
            if (CompSettings.STSurcharge && item.SchgPercent != 0)
                schgStr = "+" + formatNumWithoutZeros(item.SchgPercent);

            string addSchgStr = "";
            if (CompSettings.SurchargeEnableAddCess && item.AddSchgPercent != 0)
                addSchgStr = "+" + formatNumWithoutZeros(item.AddSchgPercent);

            string taxRate;
            if (LocType == 0)
            {
                taxRate = formatNumWithoutZeros(item.TaxPercent) + "+" +
                          formatNumWithoutZeros(item.TaxPercent1) + schgStr + addSchgStr + "%";
            }
            else
            {
                taxRate = formatNumWithoutZeros(item.TaxPercent) + schgStr + addSchgStr + "%";
            }

            if (item.TaxOnMRP)
                taxRate += " (MRP)";

            return taxRate;
        }

        private string formatNumWithoutZeros(double value)
        {
            // The "G" format drops trailing zeros, so 9.0 shows as "9" and 2.5 as "2.5", using the
            // current culture's decimal separator.
            return value.ToString("G");
        }


        /// <summary>
        /// Converts non-blank rows into DTOs for the service and the snapshot. Local rows store
        /// half the rate in each component, central rows the full rate and 0.
        /// </summary>
        private List<ItemGstDetDTO> convertGridToItemGSTDetList()
        {
            var result = new List<ItemGstDetDTO>();
            int itemSrNo = 1;

            foreach (var item in AdvanceRefItems)
            {
                if (!isBlankEntry(item))
                {
                    double taxRate1, taxRate2;
                    double gstRate = (double)(item.GSTRate ?? 0);

                    if (LocType == 0)
                    {
                        taxRate1 = gstRate / 2;  // CGST
                        taxRate2 = gstRate / 2;  // SGST
                    }
                    else
                    {
                        taxRate1 = gstRate;     // IGST
                        taxRate2 = 0;
                    }

                    // ItemSrNo counts only the rows kept here, so filled rows 1 and 3 become 1 and
                    // 2. A missing RefDate becomes DateTime.MinValue and missing amounts become 0.
                    result.Add(new ItemGstDetDTO
                    {
                        ItemSrNo = itemSrNo++,
                        OrgVchNo = item.AdvRefNo?.Trim(),
                        OrgVchDate = item.RefDate ?? DateTime.MinValue,
                        AdvanceAmt = (double)(item.AdvanceAmount ?? 0),
                        TaxPercent = taxRate1,
                        TaxPercent1 = taxRate2,
                        TaxableAmt = (double)(item.TaxableAmount ?? 0),
                        TaxAmt = (double)(item.TaxAmt ?? 0),
                        TaxAmt1 = (double)(item.TaxAmt1 ?? 0),
                        SchgPercent = (double)(item.CessRate ?? 0),
                        SchgAmt = (double)(item.CessAmt ?? 0),
                        AddSchgPercent = (double)(item.AddCessRate ?? 0),
                        AddSchgAmt = (double)(item.AddCessAmt ?? 0)
                    });
                }
            }

            return result;
        }

        public string Error => null;

        public string? this[string columnName]
        {
            get => null;
        }

        // -------------------------------------------------------------
        // Inner class for the ComboBox binding collection
        // -------------------------------------------------------------
        public class PendingRefDisplayItem
        {
            /// <summary>
            /// Stored trimmed by refreshAvailablePendingRefs, so the text before the first '|' in
            /// DisplayText equals the pending reference number.
            /// </summary>
            public string OrgVchNo { get; set; }
            public DateTime OrgVchDate { get; set; }
            public double AdvanceAmt { get; set; }
            public double TaxPercent { get; set; }
            public double TaxPercent1 { get; set; }
            public double SchgPercent { get; set; }
            public double AddSchgPercent { get; set; }

            /// <summary>
            /// Display text shown in the Ref. No. ComboBox dropdown.
            /// Format: "OrgVchNo  |  DD-MM-YYYY  |  12.34  |  20%"
            /// </summary>
            public string DisplayText
            {
                get
                {
                    // DateTime.MinValue, used when no date is known, shows as an empty date.
                    string dateStr = OrgVchDate > DateTime.MinValue
                        ? OrgVchDate.ToString("dd-MM-yyyy")
                        : "";

                    string taxRate;
                    // The two components are shown as one combined rate. Example: 9 and 9 with a
                    // cess of 1 and STSurcharge on gives "18+1%", and 1500 shows as "1,500.00" in
                    // a culture that groups with commas.
                    double totalTax = TaxPercent + TaxPercent1;
                    if (CompSettings.STSurcharge)
                        taxRate = $"{totalTax:G}+{SchgPercent:G}%";
                    else
                        taxRate = $"{totalTax:G}%";

                    // The additional cess is appended after the percent sign, so both settings on
                    // give text like "18+1%+0.5%".
                    if (CompSettings.SurchargeEnableAddCess)
                        taxRate += $"+{AddSchgPercent:G}%";

                    return $"{OrgVchNo}  |  {dateStr}  |  {AdvanceAmt:N2}  |  {taxRate}";
                }
            }
        }
    }
}
