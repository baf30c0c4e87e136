/*
 * Runs a WPF screen that either clears or FIFO auto-adjusts references. The reference kind (1 to
 * 5) and the mode flag are fixed by the constructor, which also fills the option lists, labels and
 * defaults for that kind. Visibility properties combine the kind, the mode and the current range
 * texts to decide which pickers the view shows, and the range setters raise change notifications
 * for the name pickers that depend on them. ProceedCommand checks the visible fields, and
 * executeAction then turns the range texts into master codes and range numbers. Clearing order,
 * quotation or challan references goes through getRefDetails, which caches pending rows in
 * _tempRefDataCol, and then saveRec, which writes a cancelling row for each one; every other
 * combination calls the reference engine after a Yes/No confirmation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Controller;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.Registry;
using Controller.Services;
using Controller.Helpers;
using Domain.Entity;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ClearBillRefViewModel - Clear / Auto Adjust references.
    /// 
    /// Modes depending on reftype:
    ///   Bill References     (reftype=1) - Clear/Auto Adjust Bill-wise References
    ///   Batch References    (reftype=2) - Clear/Auto Adjust Batch-wise References
    ///   Challan References  (reftype=3) - Clear Pending Challan References
    ///   Order References    (reftype=4) - Clear/Auto Adjust Order/Pending References
    ///   Quotation References(reftype=5) - Clear Pending Quotation References
    /// 
    /// UI: Title bar, Batch-wise reference or reference type flags, A/c range,
    ///     WH range, Item range, Start Date, Clearing Date, Remarks,
    ///     Proceed / Quit buttons.
    /// Static screen — no list page.
    /// </summary>
    public class ClearBillRefViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Reference kind from the constructor. It never changes afterwards, and every visibility
        /// rule and every branch in executeAction tests it.
        /// </summary>
        private readonly int _refType;
        /// <summary>
        /// Voucher-type code passed to the pending-reference query, the order auto-adjust engine
        /// and saveUserLog. It starts as the constructor argument, but for kinds 3, 4 and 5 the
        /// SelectedOrderType setter overwrites it. For example, "Purchase Order" with kind 4 gives
        /// 13.
        /// </summary>
        private int _orderType;
        /// <summary>
        /// Transaction code that only the challan kind sets: 3 for Sale/Purchase and 4 for the two
        /// returns. It stays 0 for other kinds, and it is passed to getPendingOrderRefCol and read
        /// by saveUserLog.
        /// </summary>
        private int _tranType;
        /// <summary>
        /// Branch code passed to every clear call and to the bill-reference adjust calls. Nothing
        /// in this class assigns it after this initialiser.
        /// </summary>
        private long _branchCode = 0;

        /// <summary>
        /// Guard against running twice: onProceed returns at once while this is true. It is set
        /// only after the user confirms and is reset in a finally block. It raises no notification,
        /// so the view cannot see it; IsWorking is the bound counterpart.
        /// </summary>
        private bool _working = false;
        /// <summary>
        /// saveRec sets this to true when it starts, and its loop stops if it is false. After
        /// saveRec returns, executeAction reads it to choose between the success, "no pending" and
        /// "aborted" messages.
        /// </summary>
        private bool _processing = false;   // True while a run is in progress
        // Backs IsWorking (busy indicator).
        private bool _isWorking;

        // Holds the pending references between getRefDetails() and saveRec()
        private List<ReferenceDTO> _tempRefDataCol;

        /// <summary>
        /// Cut-off date for the pending-reference query when clearing kinds 3, 4 and 5. onProceed
        /// rejects a ClearingDate earlier than this date.
        /// </summary>
        private DateTime _asonDate;
        /// <summary>
        /// Date stamped onto every cancelling row that saveRec writes.
        /// </summary>
        private DateTime _clearingDate;
        /// <summary>
        /// The Selected* fields hold the exact display text picked in a combo box. executeAction
        /// works on substrings such as "All", "Group", "One" and "Single", so option texts added in
        /// the constructor must still contain the word the checks look for.
        /// </summary>
        private string _selectedAccRange = "";
        private string _selectedName = "";
        /// <summary>
        /// Defaults to true. Every auto-adjust call receives it as retainOpRefs, including order
        /// adjustment, even though the checkbox is shown only for bill and batch.
        /// </summary>
        private bool _retainOpBals = true;
        /// <summary>
        /// Defaults to true. Its only use is as the vchTillDate argument of order auto-adjustment.
        /// </summary>
        private bool _vchTillDate = true;
        private string _remarks = "";
        private string _selectedOrderType = "";
        private string _selectedMCRange = "";
        private string _selectedItemRange = "";
        private string _selectedMCName = "";
        private string _selectedItemName = "";

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised with a ten-second estimate just before saveRec or the engine calls begin.
        /// CompleteProgressRequested is always raised in the matching finally block, so each start
        /// is paired with a completion even when an exception occurs.
        /// </summary>
        public event Action<TimeSpan> StartProgressRequested;
        public event Action CompleteProgressRequested;

        /// <summary>
        /// Holds a single title-bar entry built by the constructor. Its back command calls
        /// executeBack.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopBarMenu { get; set; }

        /// <summary>
        /// Assigns the field and raises PropertyChanged only when the value really changes, and
        /// returns whether it did. Setters use that result to notify dependent properties only on a
        /// real change. Equals handles null on either side.
        /// </summary>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value)) return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }

        /// <summary>
        /// Used to notify computed properties such as IsNameVisible, which have no setter of their
        /// own.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        // ── BusyIndicator ──────────────────────────────────────────
        public bool IsWorking { get => _isWorking; set => this.Set(ref _isWorking, value); }

        // ── Mode Properties ────────────────────────────────
        public bool IsAutoAdjust { get; }
        /// <summary>Inverse of IsAutoAdjust — True = Clear References</summary>
        public bool ClearRef => !IsAutoAdjust;

        public DateTime AsonDate { get => _asonDate; set => this.Set(ref _asonDate, value); }
        public DateTime ClearingDate { get => _clearingDate; set => this.Set(ref _clearingDate, value); }

        public bool IsDateRangeVisible => _refType == 4 && ClearRef || _refType == 5 || _refType == 3;            // True if (clear && orders) OR quotations OR challans

        // ── Account / Name ──
        public string SelectedAccRange { get => _selectedAccRange; set { if (Set(ref _selectedAccRange, value)) OnPropertyChanged(nameof(IsNameVisible)); } }
        public string SelectedName { get => _selectedName; set => this.Set(ref _selectedName, value); }
        /// <summary>
        /// True when the account range text contains "Group" or "One", compared without regard to
        /// case. For example, "Group of Accounts" and "One Item" give true, and "All Accounts"
        /// gives false. The SelectedAccRange setter raises the notification for this property.
        /// </summary>
        public bool IsNameVisible
        {
            get
            {
                if (string.IsNullOrEmpty(SelectedAccRange)) return false;
                return SelectedAccRange.IndexOf("Group", StringComparison.OrdinalIgnoreCase) >= 0
                    || SelectedAccRange.IndexOf("One", StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }

        // ── Auto Adjust mode: retain opening refs ──
        public bool RetainOpBals { get => _retainOpBals; set => this.Set(ref _retainOpBals, value); }
        /// <summary>
        /// Shown only for bill and batch auto-adjustment. The value itself is read on every
        /// auto-adjust path.
        /// </summary>
        public bool IsRetainOpBalsVisible => IsAutoAdjust && (_refType == 1 || _refType == 2);

        // ── Invisible checkboxes ──
        public bool IsCheck1Visible => false;    // chkCheck1 - Invisible

        // ── Order reference: clear till date ──
        public bool VchTillDate { get => _vchTillDate; set => this.Set(ref _vchTillDate, value); }
        /// <summary>
        /// Shown only when auto-adjusting order references, which is the only path that passes
        /// VchTillDate on.
        /// </summary>
        public bool IsVchTillDateVisible => IsAutoAdjust && _refType == 4;

        // ── Remarks ──
        public string Remarks { get => _remarks; set => this.Set(ref _remarks, value); }
        // Remarks are only used when clearing pending order / quotation / challan references.
        public bool IsRemarksVisible => ClearRef && (_refType == 4 || _refType == 5 || _refType == 3);
        /// <summary>
        /// Shows NoteText, but only on the batch-reference screen.
        /// </summary>
        public bool IsNoteVisible => _refType == 2;

        /// <summary>Batch-wise reference note (reftype=2)</summary>
        public string NoteText => "( This utility will change the current batch numbers, New batch numbers will be created according to the voucher number. )";

        // ── Order: order type dropdown ──

        public bool IsOrderTypeVisible => _refType == 4 || _refType == 5 || _refType == 3;

        /// <summary>
        /// Filled by the constructor: order, quotation or challan choices for kinds 4, 5 and 3, and
        /// an empty list for bill and batch.
        /// </summary>
        public ObservableCollection<string> OrderTypeList { get; set; }

        /// <summary>
        /// Maps the chosen text to voucher and transaction codes. For challans, the two "Return"
        /// tests must come before the plain "Purchase" and "Sale" tests, because those words also
        /// appear in the return texts. Reordering them would turn "Sale Return" into 11/3 instead
        /// of 3/4. For kinds 4 and 5, any text without "Purchase" gives the sale code. An empty
        /// value, or the same value set again, leaves the codes unchanged.
        /// </summary>
        public string SelectedOrderType { get => _selectedOrderType; set { if (Set(ref _selectedOrderType, value)) { if (string.IsNullOrEmpty(value)) return; if (_refType == 4) { if (value.IndexOf("Purchase", StringComparison.OrdinalIgnoreCase) >= 0) _orderType = 13; else _orderType = 12; } else if (_refType == 5) { if (value.IndexOf("Purchase", StringComparison.OrdinalIgnoreCase) >= 0) _orderType = 27; else _orderType = 26; } else if (_refType == 3) { if (value.IndexOf("Purchase Return", StringComparison.OrdinalIgnoreCase) >= 0) { _orderType = 10; _tranType = 4; } else if (value.IndexOf("Sale Return", StringComparison.OrdinalIgnoreCase) >= 0) { _orderType = 3; _tranType = 4; } else if (value.IndexOf("Purchase", StringComparison.OrdinalIgnoreCase) >= 0) { _orderType = 4; _tranType = 3; } else if (value.IndexOf("Sale", StringComparison.OrdinalIgnoreCase) >= 0) { _orderType = 11; _tranType = 3; } } } } }

        // ── MC (Multi-Godown) range ──
        public bool IsMCRangeVisible
        {
            get
            {
                // The WH picker is always shown for batch references with multi-godown. Without
                // multi-godown, it is hidden in every mode.
                if (!Controller.Constants.CompSettings.MultiGodown) return false;
                if (_refType == 2) return true; // Always visible for batch
                if (_refType == 4 && !IsAutoAdjust) return true; // Visible for Clear
                if (_refType == 5) return true; // Always visible for quotation
                if (_refType == 3) return true; // Always visible for challan
                return false;
            }
        }

        /// <summary>
        /// Options differ by kind and mode. Order, quotation and challan use "One WH"; batch
        /// clearing uses "Single WH"; the rest also offer "Group of WH". executeAction tests
        /// exactly the word each list uses for a single warehouse.
        /// </summary>
        public ObservableCollection<string> MCRangeList { get; set; }

        /// <summary>
        /// Raises a notification for IsMCNameVisible only when the range text really changes.
        /// </summary>
        public string SelectedMCRange { get => _selectedMCRange; set { if (Set(ref _selectedMCRange, value)) OnPropertyChanged(nameof(IsMCNameVisible)); } }

        /// <summary>
        /// Requires the warehouse picker to be visible, then a range containing "Group", "Single"
        /// or "One". For example, "All WH" gives false and "Single WH" gives true.
        /// </summary>
        public bool IsMCNameVisible
        {
            get
            {
                if (!IsMCRangeVisible) return false;
                if (string.IsNullOrEmpty(SelectedMCRange)) return false;
                return SelectedMCRange.IndexOf("Group", StringComparison.OrdinalIgnoreCase) >= 0
                    || SelectedMCRange.IndexOf("Single", StringComparison.OrdinalIgnoreCase) >= 0
                    || SelectedMCRange.IndexOf("One", StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }

        /// <summary>
        /// The name is resolved to a warehouse or warehouse-group code in executeAction. An unknown
        /// name gives code 0 and stops the run.
        /// </summary>
        public string SelectedMCName { get => _selectedMCName; set => this.Set(ref _selectedMCName, value); }

        // ── Item Ranges ──

        public bool IsItemRangeVisible => (_refType == 4 && !IsAutoAdjust) || _refType == 5 || _refType == 3;

        /// <summary>
        /// The same three options for every kind. They only matter when IsItemRangeVisible is true.
        /// </summary>
        public ObservableCollection<string> ItemRangeList { get; set; }

        /// <summary>
        /// Raises a notification for IsItemNameVisible only when the item range text really
        /// changes.
        /// </summary>
        public string SelectedItemRange { get => _selectedItemRange; set { if (Set(ref _selectedItemRange, value)) OnPropertyChanged(nameof(IsItemNameVisible)); } }

        /// <summary>
        /// False whenever the item picker itself is hidden. Otherwise, "Group" or "One" in the
        /// range text asks for an item or item-group name.
        /// </summary>
        public bool IsItemNameVisible
        {
            get
            {
                if (!IsItemRangeVisible || string.IsNullOrEmpty(SelectedItemRange)) return false;
                return SelectedItemRange.IndexOf("Group", StringComparison.OrdinalIgnoreCase) >= 0
                    || SelectedItemRange.IndexOf("One", StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }

        /// <summary>
        /// Created empty by the constructor. The selected item name is resolved against the item or
        /// item-group masters, depending on the range.
        /// </summary>
        public ObservableCollection<string> ItemNameList { get; set; }

        public string SelectedItemName { get => _selectedItemName; set => this.Set(ref _selectedItemName, value); }

        /// <summary>
        /// For batch references, the constructor fills this with item choices, and executeAction
        /// then resolves the name as an item or item group.
        /// </summary>
        public ObservableCollection<string> AccRangeList { get; set; }

        /// <summary>
        /// Created empty by the constructor. SelectedName is resolved against the account or item
        /// masters, depending on the kind.
        /// </summary>
        public ObservableCollection<string> NameList { get; set; }

        // ── Commands ──

        public ICommand ProceedCommand { get; }
        /// <summary>
        /// ProceedCommand runs onProceed. QuitCommand goes back the same way as the title-bar back
        /// button.
        /// </summary>
        public ICommand QuitCommand { get; }

        // ── Label properties ──

        public string RemarksLabel { get; set; } = "Remarks";
        /// <summary>
        /// Labels and hints are plain properties that raise no change notification. The constructor
        /// overrides some of them, such as AccRangeLabel for batch and the date labels for pending
        /// references, before the view can bind. The "Select" hints also act as placeholder values
        /// that onProceed treats as no choice.
        /// </summary>
        public string OrderTypeLabel { get; set; } = "Type";
        public string OrderTypeHint { get; set; } = "Select";
        public string MCRangeLabel { get; set; } = "WH Range";
        public string MCRangeHint { get; set; } = "Select";
        public string MCNameLabel { get; set; } = "WH Name";
        public string MCNameHint { get; set; } = "Select";
        public string ItemRangeLabel { get; set; } = "Item Range";
        public string ItemRangeHint { get; set; } = "Select";
        public string ItemNameLabel { get; set; } = "Item Name";
        public string ItemNameHint { get; set; } = "Select";
        /// <summary>
        /// Renamed to "Clear Pending References" and "Set Clearing Date As" when clearing order
        /// references, and for the quotation and challan kinds.
        /// </summary>
        public string AsonDateLabel { get; set; } = "Start Date";
        public string ClearingDateLabel { get; set; } = "End Date";
        public string AccRangeLabel { get; set; } = "Acc Range";
        public string NameLabel { get; set; } = "Name";
        public string ProceedButtonText { get; set; } = "Proceed";
        public string QuitButtonText { get; set; } = "Quit";

        // ── Hint texts ──

        public string AsonDateHint { get; set; } = "dd/mm/yyyy";
        public string ClearingDateHint { get; set; } = "dd/mm/yyyy";
        public string AccRangeHint { get; set; } = "Select";
        public string NameHint { get; set; } = "Select";

        /// <summary>
        /// Constructor.
        /// reftype: 1=Bill, 2=Batch, 3=Challan, 4=Order, 5=Quotation
        /// isAutoAdjust: true=Auto Adjust, false=Clear
        /// </summary>
        public ClearBillRefViewModel(int reftype, bool isAutoAdjust = false, int orderType = 0)
        {
            // These three are assigned first because the visibility properties read them later in
            // this constructor, for example IsMCRangeVisible when the defaults are picked.
            _refType = reftype;
            _orderType = orderType;
            IsAutoAdjust = isAutoAdjust;

            // Kind 4 in clear mode, for example, gives "Clear Pending Reference (Order)".
            string heading = (isAutoAdjust ? "Auto Adjust " : "Clear ") + getHeadingFromReftype(reftype);
            TopBarMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel  { TitleText = heading, UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    BackCommand = new RelayCommand(executeBack),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png") }
            };

            // ── A/C Range options ──
            if (reftype == 2)
            {
                // Batch references filter by item, so the account-range picker is relabelled and
                // lists item ranges.
                AccRangeList = new ObservableCollection<string> { "All Items", "Group of Items", "One Item" };
                AccRangeLabel = "Item Range";
            }
            else
                AccRangeList = new ObservableCollection<string> { "All Accounts", "Group of Accounts", "One Account" };

            NameList = new ObservableCollection<string>();

            // ── Order Type ──
            if (reftype == 4)
            {
                OrderTypeLabel = "Reference Type";
                OrderTypeList = new ObservableCollection<string> { "Sale Order", "Purchase Order" };
            }
            else if (reftype == 5)
            {
                OrderTypeLabel = "Reference Type";
                OrderTypeList = new ObservableCollection<string> { "Sale Quotation", "Purchase Quotation" };
            }
            else if (reftype == 3)
            {
                OrderTypeLabel = "Reference Type";
                OrderTypeList = new ObservableCollection<string> { "Sale", "Purchase", "Sale Return", "Purchase Return" };
            }
            else
            {
                OrderTypeList = new ObservableCollection<string>();
            }
            // The first option is picked through the setter so that _orderType and _tranType match
            // the shown choice before Proceed can run. For kind 3 this selects "Sale", which sets
            // 11 and 3 and replaces the constructor's orderType argument.
            if (OrderTypeList.Count > 0) SelectedOrderType = OrderTypeList[0];

            // ── MC Ranges ──
            if (reftype == 4 || reftype == 5 || reftype == 3)
                MCRangeList = new ObservableCollection<string> { "All WH", "One WH" };
            else if (reftype == 2 && !isAutoAdjust)
                MCRangeList = new ObservableCollection<string> { "All WH", "Single WH" };
            else
                MCRangeList = new ObservableCollection<string> { "All WH", "Group of WH", "Single WH" };

            // ── Item Ranges ──
            ItemRangeList = new ObservableCollection<string> { "All Items", "Group of Items", "One Item" };
            ItemNameList = new ObservableCollection<string>();

            // ── Defaults ──
            SelectedAccRange = AccRangeList.Count > 0 ? AccRangeList[0] : "";
            // The warehouse range gets a default only when its picker is visible. Otherwise it
            // stays "", which matches neither "All" nor "One" in executeAction, so mcRange keeps 3
            // and mcCode keeps 0 for kinds 3 to 5.
            if (IsMCRangeVisible) SelectedMCRange = MCRangeList.Count > 0 ? MCRangeList[0] : "";
            // The item range gets a default only when its picker is shown. An empty text later
            // matches no test and leaves itemRange at 3.
            if (IsItemRangeVisible) SelectedItemRange = ItemRangeList.Count > 0 ? ItemRangeList[0] : "";

            // ── Date defaults are VOUCHER dates, not today: Start Date defaults to
            // the user's last voucher, and End (clearing) Date defaults to the same,
            // falling back to the start of the current financial year. ──
            if ((_refType == 4 && ClearRef) || _refType == 5 || _refType == 3)
            {
                // A missing last voucher date, or one outside the current financial year, falls
                // back to CompSettings.CurFY.
                var lastDate = OtherServices.getLastVchDate();
                var rangeDate = (lastDate.HasValue && CommonFunctions.ValidDateInCurFY(lastDate.Value))
                    ? lastDate.Value
                    : CompSettings.CurFY;
                AsonDate = rangeDate;            // Start Date default → last voucher
                ClearingDate = rangeDate;        // End ("Set Clearing Date As") default → last voucher too

                AsonDateLabel = "Clear Pending References";
                ClearingDateLabel = "Set Clearing Date As";
            }

            // Starts with no name chosen, so a "Group" or "One" range fails validation until a
            // name is picked.
            SelectedName = "";

            ProceedCommand = new RelayCommand(onProceed);
            QuitCommand = new RelayCommand(onQuit);
        }

        // ── onProceed() ────────────────────────────────────────────
        /// <summary>
        /// Validates the selected fields, then runs executeAction() which maps the
        /// selections to codes, asks for confirmation and clears or auto-adjusts references.
        /// </summary>
        private void onProceed(object obj)
        {
            // Shared heading for every field-validation popup below.
            const string invalidDataHeading = "Invalid Data !!";
            // Ignores Proceed while a run is active, so a double click cannot start a second pass.
            if (_working) return;
            // ── Early field validation: highlight missing fields before any processing ──

            if (IsOrderTypeVisible)
            {
                // A blank value, the literal "Select", or the current hint text all count as no
                // selection, compared without regard to case.
                if (string.IsNullOrWhiteSpace(SelectedOrderType) ||
                    string.Equals(SelectedOrderType, "Select", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(SelectedOrderType, OrderTypeHint, StringComparison.OrdinalIgnoreCase))
                {
                    PopupService.Instance.FieldInvalidMsg("Please select reference type.", invalidDataHeading);
                    return;
                }
            }

            // The date checks run in the same modes that show the date fields: clearing order
            // references, and the quotation and challan kinds.
            if (_refType == 4 && ClearRef || _refType == 5 || _refType == 3)
            {
                // Returns a ready-made message through msg when the clearing date lies outside the
                // current financial year.
                var valid = CommonFunctions.ValidDateInCurFY(ClearingDate, "Clearing Date", out var msg);

                if (!valid)
                {
                    PopupService.Instance.FieldInvalidMsg(msg, invalidDataHeading);
                    return;
                }

                // Equal dates pass. A clearing date one day before the start date is rejected.
                if (ClearingDate < AsonDate)
                {
                    PopupService.Instance.ShowError("Invalid Date !", "Clearing Date must be greater than or equal to Clear pending references upto Date !", null);
                    return;
                }
            }

            // An item name is required only when the item picker is shown and its range asks for a
            // group or a single item.
            if (IsItemRangeVisible && IsItemNameVisible)
            {
                if (string.IsNullOrWhiteSpace(SelectedItemName) ||
                    string.Equals(SelectedItemName, "Select", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(SelectedItemName, ItemNameHint, StringComparison.OrdinalIgnoreCase))
                {
                    PopupService.Instance.FieldInvalidMsg("Please select item name.", invalidDataHeading);
                    return;
                }
            }

            // The account range is checked in every mode, even when all the fields above it were
            // valid.
            if (string.IsNullOrWhiteSpace(SelectedAccRange) ||
                string.Equals(SelectedAccRange, "Select", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(SelectedAccRange, AccRangeHint, StringComparison.OrdinalIgnoreCase))
            {
                PopupService.Instance.FieldInvalidMsg("Please select account range.", invalidDataHeading);
                return;
            }

            // A name is required whenever the account range text contains "Group" or "One".
            if (IsNameVisible)
            {
                if (string.IsNullOrWhiteSpace(SelectedName) ||
                    string.Equals(SelectedName, "Select", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(SelectedName, NameHint, StringComparison.OrdinalIgnoreCase))
                {
                    PopupService.Instance.FieldInvalidMsg("Please select name.", invalidDataHeading);
                    return;
                }
            }

            // A warehouse name is needed only when the warehouse picker is shown and its range
            // asks for a group or a single warehouse.
            if (IsMCNameVisible)
            {
                if (string.IsNullOrWhiteSpace(SelectedMCName) ||
                    string.Equals(SelectedMCName, "Select", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(SelectedMCName, MCNameHint, StringComparison.OrdinalIgnoreCase))
                {
                    PopupService.Instance.FieldInvalidMsg("Please select WH name.", invalidDataHeading);
                    return;
                }
            }

            // Reached only when every visible field has a real choice. Master-name lookups happen
            // later, in executeAction.
            executeAction();
        }

        private void executeAction()
        {                  
            // Master types used for name lookups: account / account group, item / item group
            int getmaster;
            // getmaster2 is the group master type for a "Group" range and getmaster the single one
            // for "One". getmaster also names the master in the confirmation header.
            int getmaster2;
            if (_refType == 1) { getmaster = 2; getmaster2 = 1; }         // BillRef: 2 = account, 1 = account group
            else if (_refType == 2) { getmaster = 6; getmaster2 = 5; }    // BatchRef: 6 = item, 5 = item group
            else { getmaster = 2; getmaster2 = 1; }

            // Range numbers follow one convention throughout: 1 = one, 2 = group, 3 = all. A code
            // of 0 means no code, which is why the lookups below treat 0 as "name not found".
            long mastCode = 0;
            long itemCode = 0;
            string itemName = "All";
            long mcCode = 0;
            int mcRange = 3;
            // Becomes null, an ArrayList with one code, or the collection getallmc returns. Every
            // consumer enumerates it as IEnumerable and converts each entry with Convert.ToInt64.
            dynamic mcCodes = null;

            int itemRange = 3;
            dynamic itemCodes = null;
            
            long accCode = 0;
            int accRange = 3;

            // ── Validate Bill Ref grouping restriction ──
            var isValid = true;
            // With reference grouping on, bill references are blocked before any lookup, whether
            // the mode is clear or auto-adjust.
            if (_refType == 1 && CompSettings.BillByBillRefGroup)
            {
                PopupService.Instance.FieldInvalidMsg("Can not Auto Adjust the Bill References as Reference Grouping is enabled.", "Invalid Data !!");
                isValid = false;
            }

            // Derived from the account range text: 0 = All, 1 = Group, 2 = One. It drives the bill
            // and batch lookups, the engine calls and the confirmation header.
            int rangeIndex = getRangeIndex();

            // ── Account Filter Code ──
            if (isValid && (_refType == 1 || _refType == 2))
            {
                // For batch, a group name is resolved as an item group (5) and a single name as an
                // item (6); for bill references, as an account group (1) and an account (2).
                if (rangeIndex == 1 || rangeIndex == 2)
                {
                    if (rangeIndex == 1) // Group
                        mastCode = MasterHelper.MasterName2CodeIfExist(SelectedName?.Trim(), getmaster2);
                    else
                        mastCode = MasterHelper.MasterName2CodeIfExist(SelectedName?.Trim(), getmaster);

                    if (mastCode == 0)
                    {
                        isValid = false;
                        PopupService.Instance.FieldInvalidMsg("Invalid Master Name.", "Invalid Data !!");
                    }
                }
            }

            // ── Storage Filter & Order Type Filter & Item Filter ──
            if (isValid && (_refType == 4 || _refType == 5 || _refType == 3)) // REFTYPE_ORDERREF
            {
                // 1) Store (Warehouse)
                var mcRangeText = SelectedMCRange ?? "";
                // "All" is tested first. "One WH" resolves the name when multi-godown is on, and
                // otherwise uses 201 directly. Text matching neither test leaves mcRange 3 and
                // mcCode 0.
                if (mcRangeText.IndexOf("All", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    mcRange = 3;
                    itemName = "All";
                }
                else if (mcRangeText.IndexOf("One", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    if (CompSettings.MultiGodown)
                        mcCode = MasterHelper.MasterName2CodeIfExist(SelectedMCName?.Trim(), MasterConstants.MC_MAST);
                    else
                        mcCode = 201; // Main Store

                    if (mcCode == 0) { isValid = false; }
                    else
                    {
                        mcRange = 1; // Single MC 
                        // itemName is reused here to hold the warehouse display name.
                        itemName = (string)BusyObj.ms.MasterCode2NameIfExist(mcCode);
                    }
                }

                // 2) Account Filter Code
                if (isValid)
                {
                    // For pending references, account names are resolved directly against the
                    // account-group and account masters, with accRange set to 3, 2 or 1.
                    var accRangeText = SelectedAccRange ?? "";
                    if (accRangeText.IndexOf("All", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        accRange = 3;
                    }
                    else if (accRangeText.IndexOf("Group", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        accCode = MasterHelper.MasterName2CodeIfExist(SelectedName?.Trim(), MasterConstants.AGRP_MAST); // Account Group
                        if (accCode == 0) { isValid = false; PopupService.Instance.FieldInvalidMsg("Invalid Account Group Name.", "Invalid Data !!"); }
                        else { accRange = 2; } // Group of Accounts
                    }
                    else if (accRangeText.IndexOf("One", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        accCode = MasterHelper.MasterName2CodeIfExist(SelectedName?.Trim(), MasterConstants.ACC_MAST); // Account Name
                        if (accCode == 0) { isValid = false; PopupService.Instance.FieldInvalidMsg("Invalid Account Name.", "Invalid Data !!"); }
                        else { accRange = 1; } // One Account
                    }
                }

                // 3) Item Filter Code
                if (isValid)
                {
                    // itemCode holds either an item-group code or an item code, and itemRange
                    // tells the repository which one it is.
                    var itemRangeText = SelectedItemRange ?? "";
                    if (itemRangeText.IndexOf("All", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        itemRange = 3;
                    }
                    else if (itemRangeText.IndexOf("Group", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        var itemGrpCode = MasterHelper.MasterName2CodeIfExist(SelectedItemName?.Trim(), MasterConstants.IGRP_MAST);
                        if (itemGrpCode == 0) { isValid = false; PopupService.Instance.FieldInvalidMsg("Invalid Item Group Name.", "Invalid Data !!"); }
                        else { itemRange = 2; itemCode = itemGrpCode; }
                    }
                    else if (itemRangeText.IndexOf("One", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        var itemCodeTmp = MasterHelper.MasterName2CodeIfExist(SelectedItemName?.Trim(), MasterConstants.ITEM_MAST);
                        if (itemCodeTmp == 0) { isValid = false; PopupService.Instance.FieldInvalidMsg("Invalid Item Name.", "Invalid Data !!"); }
                        else { itemRange = 1; itemCode = itemCodeTmp; }
                    }
                }
            }

            // ── Multi-godown filter for Batch-wise ──
            if (isValid && _refType == 2)
            {
                // In clear mode, batch collects its warehouse codes into mcCodes, so that the
                // clearing loop later runs once per warehouse.
                if (ClearRef)
                {
                    if (CompSettings.MultiGodown)
                    {
                        var mcRangeText = SelectedMCRange ?? "";
                        if (mcRangeText.IndexOf("All", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            // getallmc(0, false) supplies every warehouse code for the "All"
                            // choice.
                            mcCodes = BusyObj.ms.getallmc(0, false);
                            mcRange = 3;
                            itemName = "All";
                        }
                        else if (mcRangeText.IndexOf("Single", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                 mcRangeText.IndexOf("One", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            mcCode = MasterHelper.MasterName2CodeIfExist(SelectedMCName?.Trim(), MasterConstants.MC_MAST);
                            if (mcCode == 0) { isValid = false; PopupService.Instance.FieldInvalidMsg("Invalid WH Name.", "Invalid Data !!"); }
                            else
                            {
                                // A single warehouse is still wrapped in a collection, so the
                                // later loops enumerate mcCodes the same way in every case.
                                mcCodes = new System.Collections.ArrayList(); mcCodes.Add(mcCode);
                                mcRange = 1; itemName = (string)BusyObj.ms.MasterCode2NameIfExist(mcCode);
                            }
                        }
                    }
                    else
                    {
                        // Without multi-godown, clearing always works on code 201, labelled "Main
                        // Store".
                        mcCode = 201;
                        mcCodes = new System.Collections.ArrayList(); mcCodes.Add(mcCode);
                        mcRange = 1; itemName = "Main Store";
                    }
                }
                else // Auto adjust
                {
                    // Auto-adjust also accepts a warehouse group. Text matching none of the three
                    // words marks the run invalid.
                    if (CompSettings.MultiGodown)
                    {
                        var mcRangeText = SelectedMCRange ?? "";
                        if (mcRangeText.IndexOf("All", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            mcCodes = BusyObj.ms.getallmc(0, false);
                            mcRange = 3;
                            itemName = "All";
                        }
                        else if (mcRangeText.IndexOf("Group", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            // The group code is passed to getallmc to fetch the warehouses under
                            // it, and the display text becomes the group name followed by "
                            // Group".
                            var mcGrp = MasterHelper.MasterName2CodeIfExist(SelectedMCName?.Trim(), MasterConstants.MCGRP_MAST);
                            if (mcGrp == 0) { PopupService.Instance.FieldInvalidMsg("Invalid WH Group Name.", "Invalid Data !!"); isValid = false; }
                            else { mcCodes = BusyObj.ms.getallmc(mcGrp, false); mcRange = 2; itemName = SelectedMCName?.Trim() + " Group"; }
                        }
                        else if (mcRangeText.IndexOf("Single", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            mcCode = MasterHelper.MasterName2CodeIfExist(SelectedMCName?.Trim(), MasterConstants.MC_MAST);
                            if (mcCode == 0) { PopupService.Instance.FieldInvalidMsg("Invalid WH Name.", "Invalid Data !!"); isValid = false; }
                            else
                            {
                                mcCodes = new System.Collections.ArrayList(); mcCodes.Add(mcCode);
                                mcRange = 1; itemName = SelectedMCName?.Trim();
                            }
                        }
                        else { isValid = false; } // No WH range selected
                    }
                    else
                    {
                        // Without multi-godown, auto-adjust also uses the single code 201.
                        mcCode = 201;
                        mcCodes = new System.Collections.ArrayList(); mcCodes.Add(mcCode);
                        mcRange = 1; itemName = "Main Store";
                    }
                }
            }

            // ── Order References auto adjust works on all item codes ──
            if (isValid && _refType == 4 && IsAutoAdjust)
            {
                // Order auto-adjust takes every item code from GetAllMasterCode(ITEM_MAST, 0),
                // whatever the item picker shows, and AdjustAllOrderRef enumerates this
                // collection.
                itemCodes = BusyObj.os.GetAllMasterCode(MasterConstants.ITEM_MAST, 0);
                itemRange = 3;
            }

            // Any failed lookup ends the run here. No progress has been started and no flags have
            // been set.
            if (!isValid) return;

            // ── Execute ──
            if(_refType == 4 || _refType == 5 || _refType == 3) // REFTYPE_ORDERREF
            {
                // Clearing order, quotation or challan references has its own flow: fetch,
                // confirm, then save. It returns before the generic confirmation below.
                if (ClearRef)
                {
                    // AsonDate is the cut-off for pending rows, and the results land in
                    // _tempRefDataCol for saveRec.
                    getRefDetails(accCode, itemCode, accRange, itemRange, mcCode, mcRange, AsonDate);

                    // With nothing pending, the user is told so and no confirmation is asked.
                    if (_tempRefDataCol == null || _tempRefDataCol.Count == 0)
                    {
                        PopupService.Instance.ShowInfo("Clear Pending References !", "No pending references found !!");
                    }
                    else
                    {
                        // The message is built from three parts. With warehouse "W1", account "A1"
                        // and all items, it reads "for W1 , A1 and All Items upto" followed by the
                        // date.
                        var store = mcRange == 3 ? "All WH" : SelectedMCName?.Trim() ?? "";
                        var customer = " , ";
                        if (accRange == 3) customer += "All Accounts";
                        else customer += SelectedName?.Trim();
                        var item = " and ";
                        if (itemRange == 3) item += "All Items";
                        else item += SelectedItemName?.Trim();

                        var message = $"You have chosen to Clear Pending References for {store}{customer}{item} upto {AsonDate:dd/MM/yyyy} Continue ?";

                        // Answering No returns before any flag is set, so nothing is saved.
                        if (!PopupService.Instance.AskYesNo(message, "Clear Pending References !"))
                            return;

                        _working = true;
                        IsWorking = true;

                        StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));
                        try
                        {
                            // anySaved is false when every pending row had a zero amount. In that
                            // case the "No pending references found" message is shown.
                            var anySaved = saveRec(ClearingDate);

                            // The user log is written only when at least one cancelling row was
                            // saved.
                            if (anySaved && _processing)
                            {
                                PopupService.Instance.ShowSuccess("References Cleared !", "References Cleared successfully.");
                                saveUserLog();
                            }
                            else if (!anySaved && _processing)
                                PopupService.Instance.ShowInfo("Clear Pending References !", "No pending references found !!");
                            else if (!_processing)
                                PopupService.Instance.ShowInfo("Clear Pending References !", "Process Aborted!!");
                        }
                        catch (Exception ex)
                        {
                            // An exception from saveRec becomes an error popup. The finally block
                            // still resets the busy state.
                            PopupService.Instance.ShowError("Error", ex.Message);
                        }
                        finally
                        {
                            CompleteProgressRequested?.Invoke();
                            _working = false;
                            IsWorking = false;
                        }
                    }
                    // The clear flow for these kinds always ends here, confirmed or not.
                    return;
                }
            }

            // ── Execute ──
            string confirmMsg = "";
            // The confirmation text depends on the kind. There is no case for kinds 3 or 5, so in
            // their auto-adjust mode confirmMsg stays empty.
            switch (_refType)
            {
                case 1: // REFTYPE_BILLREF
                    if (ClearRef) confirmMsg = "You have chosen to delete all the Bill-wise References for the Account(s) mentioned above.\nWould you like to continue ?";
                    else confirmMsg = "You have chosen to Auto Adjust all the Bill-wise References (on FIFO basis) for the Account(s) mentioned above.\nContinue ?";
                    break;
                case 2: // REFTYPE_BATCHREF
                    // itemName carries the warehouse text chosen earlier, such as "All" or a
                    // warehouse name.
                    if (ClearRef) confirmMsg = "You have chosen to delete all the Batch-wise References for the Item(s) mentioned above, ( WH : " + itemName + " ). Would you like to continue ?";
                    else confirmMsg = "You have chosen to Auto Adjust all the Batch-wise References(on FIFO basis) for the Item(s) mentioned above, ( WH : " + itemName + " ). Continue ?";
                    break;
                case 4: // REFTYPE_ORDERREF
                    // The voucher type's full name, for the order code chosen through
                    // SelectedOrderType.
                    string refTypeText = (string)BusyObj.os.VchType2FullName(_orderType);
                    confirmMsg = "You have chosen to Auto Adjust all the " + refTypeText + " References (on FIFO basis) for the Account(s) mentioned above.\nContinue ?";
                    break;
            }
            string header = "";
            // The master type name for getmaster. The "All" header adds an "s" to it, as in "Clear
            // References for All " followed by that name and "s".
            string rangeValue = (string)BusyObj.os.MasterType2Name(getmaster);
            if (ClearRef)
            {
                switch (rangeIndex)
                {
                    case 0: header = "Clear References for All " + rangeValue + "s"; break;
                    case 1: header = "Clear References for Group " + SelectedName?.Trim(); break;
                    case 2: header = "Clear References for " + SelectedName?.Trim(); break;
                }
            }
            else
            {
                switch (rangeIndex)
                {
                    case 0: header = "Adjust References for All " + rangeValue + "s"; break;
                    case 1: header = "Adjust References for Group " + SelectedName?.Trim(); break;
                    case 2: header = "Adjust References for " + SelectedName?.Trim(); break;
                }
            }

            // No / Yes buttons; 2 = Yes
            int confirm = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, header, confirmMsg, "No", "Yes", false);
            // Only the Yes button (result 2) continues. No, or any other result, ends without
            // touching references.
            if (confirm == 2)
            {
                _working = true;
                IsWorking = true;

                StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));
                try
                { 
                    if (ClearRef)
                    {
                        // In the batch branch, cleared is combined with &= across every item and
                        // warehouse pair. One failed call marks the whole run as failed, but the
                        // loops keep going.
                        bool cleared = true;
                        if (_refType == 2) // REFTYPE_BATCHREF
                        {
                            // Batch clearing walks the items returned by getItemsForAutoAdjust and
                            // skips those whose Auto flag is off. A group range keeps items for
                            // which IfChild holds; a single range keeps only the item whose code
                            // equals mastCode.
                            var listAdj = new MasterService().getItemsForAutoAdjust();
                            var mcCodeList = new List<long>();

                            // When no warehouse collection was built, the single mcCode is used
                            // instead.
                            if (mcCodes != null)
                            {
                                foreach (var item in (System.Collections.IEnumerable)mcCodes)
                                    mcCodeList.Add(Convert.ToInt64(item));
                            }
                            else
                                mcCodeList.Add(mcCode);

                            foreach (var refCol in listAdj)
                            {
                                if (refCol.Auto)
                                {
                                    if (rangeIndex == 1)
                                    {
                                        if (!CommonFnc.IfChild(refCol.Code, mastCode)) continue;
                                    }
                                    else if (rangeIndex == 2 && refCol.Code != mastCode)
                                    {
                                        continue;
                                    }

                                    foreach (var mc in mcCodeList)
                                    {
                                        // One clear call per item and warehouse. Three items and
                                        // two warehouses, for example, make six calls.
                                        cleared &= succeeded(BusyObj.cPWE.ClearMastRef(refCol.Code, mc, _refType, 0, _branchCode));
                                    }
                                }
                            }
                        }
                        else if (rangeIndex == 2) // One
                        {
                            // In clear mode only bill references reach these three branches: batch
                            // takes the branch above, and kinds 3 to 5 already returned. mcCode is
                            // still 0 here.
                            cleared = succeeded(BusyObj.cPWE.ClearMastRef(mastCode, mcCode, _refType, 0, _branchCode));
                        }
                        else if (rangeIndex == 1) // Group
                        {
                            cleared = succeeded(BusyObj.cPWE.ClearGrpRefs(mastCode, _refType, mcCode, true, _branchCode));
                        }
                        else // All
                        {
                            cleared = succeeded(BusyObj.cPWE.ClearAllRef(mcCode, _refType, _branchCode));
                        }

                        // A single popup reports the combined result of all clear calls.
                        if (cleared) PopupService.Instance.ShowSuccess("References Cleared !", "References cleared successfully.");
                        else PopupService.Instance.ShowError("Could Not Clear", "The references could not be cleared.");
                    }
                    else // Auto Adjust
                    {
                        // allOk is the RetainOpBals choice, passed to the engine as retainOpRefs.
                        bool allOk = RetainOpBals;
                        string errMsg = "";
                        // isSuccess stays false unless one of the blocks below runs. The failure
                        // popup then shows errMsg as the engine left it.
                        bool isSuccess = false;

                        if (_refType == 1) // REFTYPE_BILLREF
                        {
                            switch (rangeIndex)
                            {
                                // Bill ranges map to 3 = all, 2 = group, 1 = one. The group and
                                // single names are looked up again here to get their codes.
                                case 0: isSuccess = AdjustAllAccRef(ref errMsg, 3, 0L, true, allOk, _branchCode); break;
                                case 1: isSuccess = AdjustAllAccRef(ref errMsg, 2, MasterHelper.MasterName2CodeIfExist(SelectedName?.Trim(), MasterConstants.AGRP_MAST), true, allOk, _branchCode); break;
                                case 2: isSuccess = AdjustAllAccRef(ref errMsg, 1, MasterHelper.MasterName2CodeIfExist(SelectedName?.Trim(), MasterConstants.ACC_MAST), true, allOk, _branchCode); break;
                            }
                        }

                        if (_refType == 2) // REFTYPE_BATCHREF
                        {
                            switch (rangeIndex)
                            {
                                // Batch passes the warehouse collection and mcRange built earlier,
                                // together with the item or item-group code in mastCode.
                                case 0: isSuccess = AdjustAllItemRef(ref errMsg, mcCodes, 3, mcRange, 0, true, allOk); break;
                                case 1: isSuccess = AdjustAllItemRef(ref errMsg, mcCodes, 2, mcRange, mastCode, true, allOk); break;
                                case 2: isSuccess = AdjustAllItemRef(ref errMsg, mcCodes, 1, mcRange, mastCode, true, allOk); break;
                            }
                        }

                        if (_refType == 4) // REFTYPE_ORDERREF
                        {
                            // VchTillDate is read once and passed to every order adjust call.
                            var vchTillDt = VchTillDate;
                            switch (rangeIndex)
                            {
                                // itemCodes holds the full item-code collection gathered before
                                // the confirmation.
                                case 0: isSuccess = AdjustAllOrderRef(ref errMsg, itemCodes, 3, _orderType, 0, true, allOk, vchTillDt); break;
                                case 1: isSuccess = AdjustAllOrderRef(ref errMsg, itemCodes, 2, _orderType, MasterHelper.MasterName2CodeIfExist(SelectedName?.Trim(), MasterConstants.AGRP_MAST), true, allOk, vchTillDt); break;
                                case 2: isSuccess = AdjustAllOrderRef(ref errMsg, itemCodes, 1, _orderType, MasterHelper.MasterName2CodeIfExist(SelectedName?.Trim(), MasterConstants.ACC_MAST), true, allOk, vchTillDt); break;
                            }
                        }

                        // One popup covers the result of the whole range.
                        if (isSuccess)
                            PopupService.Instance.ShowSuccess("References Adjusted !", "References Auto Adjusted successfully.");
                        else
                            PopupService.Instance.ShowError("Could Not Adjust", errMsg);
                    }

                    // Save User Log Details
                    if (ClearRef)
                    {
                        // A user-log entry follows the clear or adjust step whether it succeeded
                        // or not, because it sits after both outcomes inside the try. The entry is
                        // chosen by kind and mode.
                        if (_refType == 1) BusyObj.os.SaveUtilitesUserLog("M02-04-02-01-01", "", "", 3);
                        else BusyObj.os.SaveUtilitesUserLog("M02-04-02-01-02", "", "", 3);
                    }
                    else
                    {
                        if (_refType == 1) BusyObj.os.SaveUtilitesUserLog("M02-04-02-02-01", "", "", 3);
                        else if (_refType == 2) BusyObj.os.SaveUtilitesUserLog("M02-04-02-02-02", "", "", 3);
                        else BusyObj.os.SaveUtilitesUserLog("M02-04-02-02-03", "", "", 3);
                    }
                }
                catch (Exception ex)
                {
                    // An exception from the engine or the log call becomes an error popup.
                    PopupService.Instance.ShowError("Error", ex.Message);
                }
                finally
                {
                    // The progress overlay is closed and both busy flags are reset, whatever
                    // happened above.
                    CompleteProgressRequested?.Invoke();
                    _working = false;
                    IsWorking = false;
                }
            }
        }

        /// <summary>What the engine's clearing returned: true when it reports success.</summary>
        private static bool succeeded(object result)
        {
            // A null result, or one that Convert.ToBoolean cannot convert, counts as failure. For
            // example, a boolean true passes and a numeric 0 fails.
            try { return result != null && Convert.ToBoolean(result); }
            catch { return false; }
        }

        private void getRefDetails(long accCode, long itemCode, int accRange, int itemRange, long mcCode, int mcRange, DateTime asonDate)
        {
            // The repository is resolved from ServiceRegistry on every call.
            var repo = ServiceRegistry.Resolve<IInvoiceRepository>();
            // The repository takes the account or item group itself (a group code selects what is under it).
            _tempRefDataCol = repo.getPendingOrderRefCol(asonDate, 0, _orderType, accCode, itemCode, _refType, _tranType, 0L, 0, 0);
            // The warehouse filter runs in memory, and only for a single warehouse. For example,
            // rows with tmpMCCode 5 and 7 and mcCode 5 keep only the first. An "All" range keeps
            // every row.
            if (mcRange == 1) _tempRefDataCol = _tempRefDataCol.Where(r => r.tmpMCCode == mcCode).ToList();
        }

        private bool saveRec(DateTime clearDate)
        {
            var anySaved = false;
            // Marks the run as active. The loop below stops as soon as this becomes false.
            _processing = true;

            // With nothing cached, it returns false, which the caller reports as "No pending
            // references found".
            if (_tempRefDataCol == null || _tempRefDataCol.Count == 0)
            {
                _processing = true;
                return false;
            }

            var repo = ServiceRegistry.Resolve<IInvoiceRepository>();

            for (int i = 0; i < _tempRefDataCol.Count; i++)
            {
                // Checked before each row, so a cleared flag stops the run between rows. Rows
                // already saved are left as they are.
                if (!_processing) break;

                var temp = _tempRefDataCol[i];
                // Rows in _tempRefDataCol are changed in place: the clearing date and the remarks
                // are written onto each row before it is saved.
                temp.Date = clearDate;
                temp.RefNarration = _remarks ?? "";

                // The pending amount is captured before Value1 is overwritten. Every later zero
                // check uses this captured value.
                double tempRefAmount = temp.Value1;
                long tmpRefCode = temp.tmpRefCode;
                double tmpValue1 = 0;
                double tmpValue2 = 0;

                // Returns whether a cancel row already exists for this reference, and fills
                // tmpValue1 and tmpValue2 with its amounts through ref.
                if (!repo.ifCancelRefExist(tmpRefCode, ref tmpValue1, ref tmpValue2))
                {
                    // A zero pending amount writes no row. It also does not change anySaved, which is
                    // the value that makes the caller report "No pending references found".
                    if (tempRefAmount != 0)
                    {
                        // With no earlier cancel row, Value1 becomes CommonFnc.negative of the
                        // pending amount. Value2 is treated the same way only when alternate units
                        // are on.
                        temp.Value1 = CommonFnc.negative(tempRefAmount);
                        if (CompSettings.AlternateUnit)
                        {
                            temp.Value2 = CommonFnc.negative(temp.Value2);
                        }
                        temp.tmpRefCode = tmpRefCode;

                        anySaved = true;
                        repo.saveCanceledRef(temp);
                    }
                }
                else
                {
                    if (tempRefAmount != 0)
                    {
                        // With an existing cancel row, sale-side types add its amount after
                        // negating the pending amount, while purchase-side types negate the
                        // pending amount plus the negated existing amount. A type in neither list
                        // keeps Value1 as fetched, but is still saved.
                        if (temp.VchType == VoucherConstants.SALE_ORDER || temp.VchType == VoucherConstants.SALE_QUOTATION || temp.VchType == VoucherConstants.MATERIAL_ISSUE || temp.VchType == VoucherConstants.SALE || temp.VchType == VoucherConstants.PURCHASE_RETURN)
                        {
                            temp.Value1 = CommonFnc.negative(tempRefAmount) + tmpValue1;
                            if (CompSettings.AlternateUnit)
                                temp.Value2 = CommonFnc.negative(temp.Value2) + tmpValue2;
                        }
                        else if (temp.VchType == VoucherConstants.PURCHASE_ORDER || temp.VchType == VoucherConstants.PURCHASE_QUOTATION || temp.VchType == VoucherConstants.MATERIAL_RECEIPT || temp.VchType == VoucherConstants.PURCHASE || temp.VchType == VoucherConstants.SALE_RETURN || temp.VchType == VoucherConstants.PURCHASE_INDENT)
                        {
                            temp.Value1 = CommonFnc.negative(tempRefAmount + CommonFnc.negative(tmpValue1));
                            if (CompSettings.AlternateUnit)
                                temp.Value2 = CommonFnc.negative(temp.Value2 + CommonFnc.negative(tmpValue2));
                        }

                        temp.tmpRefCode = tmpRefCode;
                        anySaved = true;
                        repo.saveCanceledRef(temp);
                    }
                }

                // anySaved stays true once any row has been saved. Only rows saved in this pass,
                // that is rows with a non-zero pending amount, are queued for sync.
                if (anySaved && tempRefAmount != 0 && CompSettings.EnableCloudSync)
                {
                    try
                    {
                        // Queue the cancelled reference row for cloud sync as a JSON payload.
                        string jsonPayload = buildClearOrAutoAdjRefJson(temp);
                        string refVchNo = "";
                        // refVchNo is filled through ref, but it is not read afterwards.
                        CommonFnc.SaveVchMastDataForCloudSync(
                            12,
                            _refType,
                            0L,
                            2,
                            false,
                            jsonPayload,
                            ref refVchNo,
                            2,
                            (string)BusyObj.os.VchType2FullName(temp.VchType),
                            true);
                    }
                    catch { }
                }
            }
            // True when at least one cancelling row was written during the pass.
            return anySaved;
        }

        /// <summary>
        /// Build the JSON payload for the cloud sync of a cleared reference.
        /// Every column from the DTO is emitted.
        /// </summary>
        private static string buildClearOrAutoAdjRefJson(ReferenceDTO d)
        {
            // Fixed key names in a fixed order. A blank No becomes "Ref. Cleared"; dates go
            // through formatVB6Date and amounts through numToken. Value3 carries MainTranPrice and
            // ItemMRP carries MRP, and Vchcode is the constant -1300.
            var jo = new Newtonsoft.Json.Linq.JObject
            {
                ["tmpRefCode"] = d.tmpRefCode,
                ["Vchcode"] = -1300,
                ["tmpMasterCode1"] = d.tmpMasterCode1,
                ["tmpMasterCode2"] = d.tmpMasterCode2,
                ["tmpMCCode"] = d.tmpMCCode,
                ["tmpExeCode"] = d.tmpExeCode,
                ["tmpRecType"] = d.tmpRecType,
                ["Method"] = d.Method,
                ["No"] = string.IsNullOrWhiteSpace(d.No) ? "Ref. Cleared" : d.No,
                ["SrNo"] = d.SrNo,
                ["RefDate"] = formatVB6Date(d.Date),
                ["DueDate"] = formatVB6Date(d.DueDate),
                ["Value1"] = numToken(d.Value1),
                ["Value2"] = numToken(d.Value2),
                ["Value3"] = numToken(d.MainTranPrice),
                ["Vchtype"] = d.VchType,
                ["Brokercode"] = d.BrokerCode,
                ["ItemSrNo"] = d.ItemSrNo,
                ["MfgDate"] = formatVB6Date(d.MfgDate),
                ["AltTranPrice"] = numToken(d.AltTranPrice),
                ["SalePrice"] = numToken(d.SalePrice),
                ["ItemMRP"] = numToken(d.MRP),
                ["TranType"] = d.TranType,
                ["NewRefAmount"] = numToken(d.NewRefAmount),
                ["NewRefVchType"] = d.NewRefVchType,
                ["tmpRefGrpCode"] = d.tmpRefGrpCode,
                ["ApprovalStatus"] = d.ApprovalStatus,
                ["RefNarration"] = d.RefNarration ?? "",
                ["tmpBranchCode"] = d.tmpBranchCode,
            };
            // Serialised as a single line with no indentation.
            return Newtonsoft.Json.JsonConvert.SerializeObject(jo, Newtonsoft.Json.Formatting.None);
        }

        /// <summary>VB6 1899-12-30 is the zero-date sentinel — substitute it for DateTime.MinValue.</summary>
        private static readonly DateTime VB6_DATE_ZERO = new DateTime(1899, 12, 30);

        /// <summary>
        /// Always month/day/year in the invariant culture. An unset date (DateTime.MinValue) is
        /// written as 12/30/1899 instead of year 1.
        /// </summary>
        private static string formatVB6Date(DateTime d)
            => (d == DateTime.MinValue ? VB6_DATE_ZERO : d).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Numeric columns: whole values within the long range are emitted as integers,
        /// everything else as a double.
        /// </summary>
        private static Newtonsoft.Json.Linq.JToken numToken(double v)
        {
            // Whole finite values become integer tokens; for example, 250.0 becomes 250. 12.5, NaN
            // and infinities stay as doubles.
            if (!double.IsNaN(v) && !double.IsInfinity(v) &&
                v == Math.Floor(v) && v >= long.MinValue && v <= long.MaxValue)
                return (long)v;
            return v;
        }

        // ── saveUserLog() ──────────────────────────────────────────────
        /// <summary>
        /// Saves user activity log for clear/auto-adjust references.
        /// Maps reference type and order type to utility log codes.
        /// </summary>
        private void saveUserLog()
        {
            // Called only after a successful save in the pending-reference clear flow. The entry
            // is chosen from the _orderType and _tranType that SelectedOrderType set; any other
            // combination writes nothing.
            if (_refType == 4)       // Order reference
            {
                if (_orderType == 12)       // Sale Order     
                    BusyObj.os.SaveUtilitesUserLog("M02-04-02-01-03-01", "", "", 3);
                else if (_orderType == 13)  // Purchase Order
                    BusyObj.os.SaveUtilitesUserLog("M02-04-02-01-03-02", "", "", 3);
            }
            else if (_refType == 5)     // Quotation reference
            {
                if (_orderType == 26)       // Sale Quotation    
                    BusyObj.os.SaveUtilitesUserLog("M02-04-02-01-04-01", "", "", 3);
                else if (_orderType == 27)  // Purchase Quotation
                    BusyObj.os.SaveUtilitesUserLog("M02-04-02-01-04-02", "", "", 3);
            }
            else if (_refType == 3)     // Pending challan reference
            {
                if (_orderType == 11 && _tranType == 3)  // Sale Invoice    
                    BusyObj.os.SaveUtilitesUserLog("M02-04-02-01-05-01", "", "", 3);
                else if (_orderType == 4 && _tranType == 3)  // Purchase Invoice
                    BusyObj.os.SaveUtilitesUserLog("M02-04-02-01-05-02", "", "", 3);
                else if (_orderType == 3 && _tranType == 4)  // Sale Return    
                    BusyObj.os.SaveUtilitesUserLog("M02-04-02-01-05-03", "", "", 3);
                else if (_orderType == 10 && _tranType == 4)  // Purchase Return
                    BusyObj.os.SaveUtilitesUserLog("M02-04-02-01-05-04", "", "", 3);
            }
        }

        // ── AdjustAllAccRef() ──────────────────────────────────────────
        /// <summary>
        /// Core auto-adjust FIFO for Bill References (AccRef).
        /// Adjusts debit/credit references per account range (all/group/one).
        /// </summary>
        private bool AdjustAllAccRef(ref string errMsg, int accRange, long mastCode = 0, bool raiseEvent = false, bool retainOpRefs = false, long branchCode = 0)
        {
            var allAdjusted = true;
            var service = new MasterService();
            // Refreshes the shared static CommonFnc.g_Agrps account-group list before group
            // membership is tested. AdjustAllOrderRef replaces the same list.
            CommonFnc.g_Agrps = service.updateGrpList(1); // AcGrp = 1
            var mastCodes = new List<long>();

            // A single account is adjusted directly, without checking its Auto flag.
            if (accRange == 1) // One Account
            {
                mastCodes.Add(mastCode);
            }
            else
            {
                // Only accounts whose Auto flag is on are kept. A group range keeps those under
                // mastCode according to IfChildInGrpCol; the "all" range keeps those whose group
                // passes IfBillByBillApplicableInGrpcol.
                var dr = service.getAccountsForAutoAdjust(branchCode);
                foreach (var item in dr)
                {
                    var Auto = item.Auto;
                    var Code = item.Code;
                    var GrpCode = item.GrpCode;

                    if (Auto)
                    {
                        if (accRange == 2) // Group of Accounts
                        {
                            if (CommonFnc.IfChildInGrpCol(GrpCode, mastCode, CommonFnc.g_Agrps))
                            {
                                mastCodes.Add(Code);
                            }
                        }
                        else // All Accounts
                        {
                            if (CommonFnc.IfBillByBillApplicableInGrpcol(GrpCode, CommonFnc.g_Agrps))
                            {
                                mastCodes.Add(Code);
                            }
                        }
                    }
                }
            }

            if (allAdjusted)
            {
                // Stops at the first account the engine rejects, with errMsg holding the engine's
                // text. Accounts already processed are not revisited.
                for (int i = 0; i < mastCodes.Count; i++)
                {
                    if (!BusyObj.cRefAutoAdjust.AutoAdjustAccRef(ref errMsg, mastCodes[i], branchCode, raiseEvent, retainOpRefs))
                    {
                        allAdjusted = false;
                        break;
                    }
                }
            }

            return allAdjusted;
        }

        // ── AdjustAllItemRef() ─────────────────────────────────────────
        /// <summary>
        /// Core auto-adjust FIFO for Batch References (ItemRef).
        /// Adjusts batch-wise references per warehouse and item range.
        /// </summary>
        private bool AdjustAllItemRef(ref string errMsg, dynamic mcCodes, int itemRange, int mcRange, long itemCode = 0, bool raiseEvent = false, bool retainOpRefs = false)
        {
            var allAdjusted = true;
            var itemCodes = new List<long>();
            var wareHouseCodes = new List<long>();

            // A null collection leaves the warehouse list empty, in which case no engine call is
            // made and the result is true.
            if (mcCodes != null)
            {
                foreach (var item in (System.Collections.IEnumerable)mcCodes)
                    wareHouseCodes.Add(Convert.ToInt64(item));
            }

            // A single item is adjusted directly, without checking its Auto flag.
            if (itemRange == 1) // One Item
            {
                itemCodes.Add(itemCode);
            }
            else
            {
                var itemsSvc = new MasterService();
                var dr = itemsSvc.getItemsForAutoAdjust();
                // Only items whose Auto flag is on are kept. For a group range, IfChild must hold
                // between the item and the group code.
                foreach (var item in dr)
                {
                    var Auto = item.Auto;
                    var ItemCode = item.Code;

                    if (Auto)
                    {
                        if (itemRange == 2) // Group of Items
                        {
                            if (CommonFnc.IfChild(ItemCode, itemCode))
                            {
                                itemCodes.Add(ItemCode);
                            }
                        }
                        else // All Items
                        {
                            itemCodes.Add(ItemCode);
                        }
                    }
                }
            }

            if (allAdjusted)
            {
                // Runs every item against every warehouse; for example, two items and three
                // warehouses make up to six calls. A failure breaks the inner loop, and the check
                // at the top of the outer loop then stops it too.
                for (int i = 0; i < itemCodes.Count; i++)
                {
                    if (!allAdjusted) break;

                    for (int j = 0; j < wareHouseCodes.Count; j++)
                    {
                        if (!BusyObj.cRefAutoAdjust.AutoAdjustItemRef(ref errMsg, itemCodes[i], wareHouseCodes[j], raiseEvent, retainOpRefs))
                        {
                            allAdjusted = false;
                            break;
                        }
                    }
                }
            }

            return allAdjusted;
        }

        // ── AdjustAllOrderRef() ────────────────────────────────────────
        /// <summary>
        /// Core auto-adjust FIFO for Order references.
        /// Adjusts Sale/Purchase Order references per item code, account, and voucher-till-date filter.
        /// </summary>
        private bool AdjustAllOrderRef(ref string errMsg, dynamic itemCodes, int accRange, int orderType, 
                                       long accCode = 0, bool raiseEvent = false, bool retainOpRefs = false, bool vchTillDate = false)
        {
            var allAdjusted = true;
            var service = new MasterService();
            // Refreshes the shared account-group list used by IfChildInGrpCol below.
            CommonFnc.g_Agrps = service.updateGrpList(1);

            var mastCodes = new List<long>();
            var wareHouseCodes = new List<long>();

            // Each entry of itemCodes is converted to a long and collected into wareHouseCodes.
            // Each one is then passed as the second argument of AutoAdjustOrderRef.
            if (itemCodes != null)
            {
                foreach (var item in (System.Collections.IEnumerable)itemCodes)
                    wareHouseCodes.Add(Convert.ToInt64(item));
            }

            if (accRange == 1) // One Account
            {
                mastCodes.Add(accCode);
            }
            else
            {
                // Unlike bill adjustment, accounts are taken here without any Auto flag filter.
                var dr = service.getAccountsForOrderAutoAdjust();
                foreach (var item in dr)
                {
                    var Code = item.Code;
                    var GrpCode = item.GrpCode;

                    if (accRange == 2) // Group of Accounts
                    {
                        if (CommonFnc.IfChildInGrpCol(GrpCode, accCode, CommonFnc.g_Agrps))
                        {
                            mastCodes.Add(Code);
                        }
                    }
                    else // All Accounts
                    {
                        mastCodes.Add(Code);
                    }
                }
            }

            // Every account is paired with every collected code, and the first failure stops both
            // loops.
            for (int i = 0; i < mastCodes.Count; i++)
            {
                if (!allAdjusted) break;

                for (int j = 0; j < wareHouseCodes.Count; j++)
                {
                    if (!BusyObj.cRefAutoAdjust.AutoAdjustOrderRef(ref errMsg, mastCodes[i], wareHouseCodes[j], orderType, raiseEvent, retainOpRefs, vchTillDate))
                    {
                        allAdjusted = false;
                        break;
                    }
                }
            }

            return allAdjusted;
        }

        /// <summary>
        /// Determines which range is selected based on the account range text.
        /// 0 = All, 1 = Group, 2 = One.
        /// </summary>
        private int getRangeIndex()
        {
            // An empty text counts as "All". "Group" is tested before "One"; for example, "Group
            // of Accounts" gives 1, "One Account" gives 2 and "All Items" gives 0.
            if (string.IsNullOrEmpty(SelectedAccRange)) return 0;

            if (SelectedAccRange.IndexOf("Group", StringComparison.OrdinalIgnoreCase) >= 0)
                return 1;
            if (SelectedAccRange.IndexOf("One", StringComparison.OrdinalIgnoreCase) >= 0)
                return 2;

            return 0;
        }

        /// <summary>
        /// Quit and the title-bar back button share one handler.
        /// </summary>
        private void onQuit(object obj) => executeBack(obj);

        private void executeBack(object obj)
        {
            // Goes back only when the command parameter is a DependencyObject hosted in a
            // navigation service that can go back. Otherwise nothing happens.
            if (obj is DependencyObject dep)
            {
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(dep);
                if (nav != null && nav.CanGoBack)
                    nav.GoBack();
            }
        }

        /// <summary>
        /// Unknown kinds return "", so the title becomes just "Clear " or "Auto Adjust ".
        /// </summary>
        private string getHeadingFromReftype(int reftype)
        {
            switch (reftype)
            {
                case 1: return "Bill References";
                case 2: return "Batch References";
                case 4: return "Pending Reference (Order)";
                case 5: return "Pending Reference (Quotation)";
                case 3: return "Pending Reference (Challan)";
                default: return "";
            }
        }
    }
}
