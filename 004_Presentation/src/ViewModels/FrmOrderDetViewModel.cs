/*
 * Backs a dialog that splits one item's quantity across order, challan or quotation references,
 * either by entering new reference numbers or by adjusting against references still pending. The
 * third constructor copies quantities, unit names and prices from a RefInputData, fetches pending
 * references through VchHelper into a formatted combo-box list, and turns any existing references
 * into grid rows. The view drives editing through onGridTextChanged as cell text changes and
 * onColEntryDone when a cell is left; both keep row values consistent and recompute the totals and
 * the on-account remainder. OkCommand raises BeforeOk, runs validateAndSave over the rows, and on
 * success sets EntryDone and raises RequestClose. getReferences turns the rows back into
 * ReferenceDTO objects for the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Controller.DTOs;
using Controller.Constants;
using Controller.Helpers;
using Controller.Registry;
using Controller.Interfaces;
using Controller.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for FrmOrderDet - To Update Order, Challan, Quotation Reference and Adjustments.
    /// </summary>
    public class FrmOrderDetViewModel : INotifyPropertyChanged
    {
        #region Private Fields
        /// <summary>
        /// Method codes stored on each row. METHOD_NEWREF rows carry a number that validRefNo
        /// requires to be unused. METHOD_ADJUSTMENT rows must match a pending reference. initNewRow
        /// picks between them from NewRefOnly.
        /// </summary>
        private const int METHOD_ADJUSTMENT = 2;
        private const int METHOD_NEWREF = 1;
        /// <summary>
        /// Tolerance behind ifZero, equalNums, divideNum and validQty. Values closer than 0.0001
        /// count as equal, so a quantity of 0.00005 is treated as zero.
        /// </summary>
        private const double ZERO_VAL = 0.0001;

        /// <summary>
        /// Record-type codes compared with RecType from the input data. INPUT_MODE_MODIFY is
        /// compared with InputMode in validRefNo so that a voucher being modified may keep its own
        /// reference number.
        /// </summary>
        private const int REC_CHALLAN = 3;
        private const int REC_ORDER = 4;
        private const int REC_QUOTATION = 5;
        private const int INPUT_MODE_MODIFY = 2;

        /// <summary>
        /// Holds the quantities (Value1 in the main unit, Value2 in the alt unit), the unit names,
        /// the master and voucher codes and the voucher date. It stays null when the first two
        /// constructors are used, so every read after construction either returns early or goes
        /// through null-conditional access.
        /// </summary>
        private RefInputData _inputData;
        private int _recType;
        private int _vchType;
        private bool _newRefOnly;
        /// <summary>
        /// Unit prices are the absolute value of TotalAmt divided by Value1 (main) or Value2 (alt).
        /// For example, TotalAmt -500 over Value1 10 gives 50. divideNum yields 0 when the quantity
        /// is below ZERO_VAL.
        /// </summary>
        private double _price;
        private double _altPrice;
        /// <summary>
        /// Set to true only by okExecute, after validation passes. Set to false by cancelExecute.
        /// </summary>
        private bool _entryDone;
        private string _errorMessage;

        private string _itemName = string.Empty;
        private string _qty = string.Empty;
        private string _altQty = string.Empty;
        /// <summary>
        /// Both totals show "0.00" until updateTotal formats them. The alt total becomes empty when
        /// alt units are not required.
        /// </summary>
        private string _totalQtyAlt = "0.00";
        private string _totalQtyMain = "0.00";
        private string _onAccountText = string.Empty;
        private bool _showOnAccount;

        /// <summary>
        /// Grid rows are edited in place by the handlers below. _pendingRefs holds the fetched
        /// DTOs, and _pendingRefsList holds the display strings that populatePendingRefList builds
        /// from them.
        /// </summary>
        private ObservableCollection<OrderReferenceItem> _orderReferences = new ObservableCollection<OrderReferenceItem>();
        private ObservableCollection<string> _pendingRefsList = new ObservableCollection<string>();
        private List<ReferenceDTO> _pendingRefs = new List<ReferenceDTO>();
        /// <summary>
        /// This initializer runs on every construction and calls loadMaxOrderRows, which resolves
        /// the master service each time.
        /// </summary>
        private int _maxRowInGrid = loadMaxOrderRows();
        #endregion

        #region Properties for View Binding

        // Labels
        public string ItemLabel { get; set; } = "Item :";
        public string QtyLabel { get; set; } = "Qty. :";
        public string AltQtyLabel { get; set; } = "Alt. Qty. :";
        
        // Item Name
        public string ItemName
        {
            get => _itemName;
            set
            {
                // Raises PropertyChanged only when the text actually changes. The second
                // constructor writes the backing fields directly, which raises no notification.
                if (_itemName != value)
                {
                    _itemName = value;
                    onPropertyChanged();
                }
            }
        }

        // Qty/Alt. Qty display
        public string Qty
        {
            get => _qty;
            set
            {
                if (_qty != value)
                {
                    _qty = value;
                    onPropertyChanged();
                }
            }
        }

        public string AltQty
        {
            get => _altQty;
            set
            {
                if (_altQty != value)
                {
                    _altQty = value;
                    onPropertyChanged();
                }
            }
        }

        // Total Qty displays
        public string TotalQtyAlt
        {
            get => _totalQtyAlt;
            set
            {
                if (_totalQtyAlt != value)
                {
                    _totalQtyAlt = value;
                    onPropertyChanged();
                }
            }
        }

        public string TotalQtyMain
        {
            get => _totalQtyMain;
            set
            {
                if (_totalQtyMain != value)
                {
                    _totalQtyMain = value;
                    onPropertyChanged();
                }
            }
        }

        // On Account display
        public string OnAccountText
        {
            get => _onAccountText;
            set
            {
                if (_onAccountText != value)
                {
                    _onAccountText = value;
                    onPropertyChanged();
                }
            }
        }

        // Ref Input Grid
        public ObservableCollection<OrderReferenceItem> OrderReferences
        {
            get => _orderReferences;
            set
            {
                // Only replacing the whole collection reaches this setter and recalculates totals.
                // Edits to rows inside the existing collection rely on UpdateTotal or on the grid
                // handlers instead.
                if (_orderReferences != value)
                {
                    _orderReferences = value;
                    onPropertyChanged();
                    updateTotal();
                }
            }
        }

        // Pending Refs List (for combobox)
        public ObservableCollection<string> PendingRefsList
        {
            get => _pendingRefsList;
            set
            {
                if (_pendingRefsList != value)
                {
                    _pendingRefsList = value;
                    onPropertyChanged();
                }
            }
        }

        // New Ref Only mode
        public bool NewRefOnly
        {
            get => _newRefOnly;
            // Read by getFormTitle, initNewRow and validateAndSave. The setter raises no
            // notification, and the top-menu title built during construction keeps its old text.
            set => _newRefOnly = value;
        }

        // Record Type
        public int RecType
        {
            get => _recType;
            set => _recType = value;
        }

        // Entry completed
        public bool EntryDone => _entryDone;

        // Alt Unit visibility check
        public bool AltUnitRequired
        {
            get
            {
                // Alt units count only when the input asks for them and the two unit names differ
                // after trimming, ignoring case. For example, "Pcs" and "PCS " turn the alt column
                // off. setInputControls applies the same rule to ShowAltQty.
                bool altUnitRequired = _inputData?.AltCurUnitReq ?? false;
                if (altUnitRequired)
                {
                    // Check if same unit
                    string mainName = _inputData?.MainCurUnitName?.Trim();
                    string altName = _inputData?.AltCurUnitName?.Trim();
                    if (string.Equals(mainName, altName, StringComparison.OrdinalIgnoreCase))
                    {
                        altUnitRequired = false;
                    }
                }
                return altUnitRequired;
            }
        }

        // Unit Names
        public string MainUnitName => _inputData?.MainCurUnitName?.Trim() ?? "";
        /// <summary>
        /// Both names are trimmed. With no input data they are empty strings.
        /// </summary>
        public string AltUnitName => _inputData?.AltCurUnitName?.Trim() ?? "";

        // Due Date visibility (not visible for Quotation)
        public bool ShowDueDate => _recType != REC_QUOTATION;

        // Form title based on mode
        public string FormTitle => getFormTitle();

        // Max rows
        public int MaxRowInGrid => _maxRowInGrid;

        // Has pending references
        public bool HasPendingRefs => _pendingRefs != null && _pendingRefs.Count > 0;
        #endregion

        #region New Properties for Bindings
        /// <summary>
        /// Starts true, so the alt column is shown until setInputControls decides otherwise. Only
        /// the third constructor calls setInputControls.
        /// </summary>
        private bool _showAltQty = true;
        public bool ShowAltQty
        {
            get => _showAltQty;
            set
            {
                if (_showAltQty != value)
                {
                    _showAltQty = value;
                    onPropertyChanged();
                }
            }
        }

        public bool ShowOnAccount
        {
            get => _showOnAccount;
            set
            {
                if (_showOnAccount != value)
                {
                    _showOnAccount = value;
                    onPropertyChanged();
                }
            }
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        #endregion

        #region Commands
        public ICommand OkCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Builds a dialog with no input data: commands and menu only, and an empty grid.
        /// </summary>
        public FrmOrderDetViewModel()
        {
            initializeCommands();
            initializeTopMenu();
        }

        /// <summary>
        /// Takes the quantities as ready-made display strings and loads rows through
        /// loadReferences. Without RefInputData no pending references are fetched, and totals
        /// compare against zero, so any non-zero row shows an on-account figure.
        /// </summary>
        public FrmOrderDetViewModel(string itemName, string qty, string altQty, List<ReferenceDTO> references)
        {
            _itemName = itemName ?? string.Empty;
            _qty = qty ?? string.Empty;
            _altQty = altQty ?? string.Empty;

            initializeCommands();
            initializeTopMenu();
            loadReferences(references);
        }

        public FrmOrderDetViewModel(RefInputData inputData, int vchType, bool newRefOnly)
        {
            _inputData = inputData;
            _vchType = vchType;
            _newRefOnly = newRefOnly;
            _recType = inputData.RecType;
            // Prices are fixed here from the input totals. getReferences stamps them on every row,
            // whatever price a row was loaded with.
            _price = Math.Abs(divideNum(inputData.TotalAmt, inputData.Value1));
            _altPrice = Math.Abs(divideNum(inputData.TotalAmt, inputData.Value2));

            initializeCommands();
            initializeTopMenu();
            // setInputControls fills the item and quantity labels. Pending references are fetched
            // before the grid is filled, but with currentRow 0 the existing rows do not filter the
            // combo list yet.
            setInputControls();

            // Always populate pending refs for combo-box suggestions (even in New Ref Only mode)
            UpdatePendingRefs();

            // Load existing references if any
            if (inputData.References != null && inputData.References.Count > 0)
            {
                // Unlike loadReferences, this path shows absolute quantities and can fill a lone
                // zero-quantity reference with the whole input quantity.
                col2GridUDT(inputData.References);
            }

            // col2GridUDT does not recalculate, so totals are computed here. With an empty grid,
            // the whole Value1 shows as on account.
            updateTotal();
        }
        #endregion

        #region Pending Refs Management
        /// <summary>
        /// Refresh pending references and combo-box list.
        /// </summary>
        private void UpdatePendingRefs()
        {
            // Needs the input data for codes and dates. Without it, the pending list stays empty.
            if (_inputData == null) return;

            try
            {
                // dirctn is passed to VchHelper.getPendingRefs as 1 or 2. It is chosen from the
                // voucher type for quotations, orders and challans, and from the sign of Value1
                // for any other record type. For example, an order on a SALE voucher gets 1, while
                // a challan on a SALE voucher gets 2.
                int dirctn;
                bool isPlace = false;

                // Determine direction
                if (_recType == REC_QUOTATION)
                {
                    // isPlace also selects which of the two quotation settings limits the date
                    // below.
                    isPlace = (_vchType == VoucherConstants.SALE || _vchType == VoucherConstants.SALE_ORDER || _vchType == VoucherConstants.MATERIAL_ISSUE || _vchType == VoucherConstants.PURCHASE_RETURN);
                    dirctn = isPlace ? 1 : 2;
                }
                else if (_recType == REC_ORDER)
                {
                    dirctn = (_vchType == VoucherConstants.SALE || _vchType == VoucherConstants.MATERIAL_ISSUE || _vchType == VoucherConstants.PURCHASE_RETURN) ? 1 : 2;
                }
                else if (_recType == REC_CHALLAN)
                {
                    dirctn = (_vchType == VoucherConstants.SALE || _vchType == VoucherConstants.PURCHASE_RETURN || _vchType == VoucherConstants.MATERIAL_RECEIPT) ? 2 : 1;
                }
                else
                {
                    dirctn = _inputData.Value1 < -0.000000001 ? 1 : 2;
                }

                // Stays null unless the CompSettings flag matching this record type is set; then
                // VchDate is passed as upToDate.
                DateTime? upToDate = null;
                if ((_recType == REC_QUOTATION && ((isPlace && CompSettings.ShowSaleQtnRefsTillVchDate) || (!isPlace && CompSettings.ShowPurcQtnRefsTillVchDate)))
                    || (_recType == REC_ORDER && CompSettings.ShowOrderRefsTillVchDate)
                    || (_recType == REC_CHALLAN && CompSettings.ShowChallanRefsTillVchDate))
                {
                    upToDate = _inputData.VchDate;
                }

                // tmpMasterCode2 goes into the mainCode position and tmpMasterCode1 into the
                // altCode position. validRefNo passes the same two codes to NewRefExist in the
                // opposite order.
                long mainCode = _inputData.tmpMasterCode2;
                long altCode = _inputData.tmpMasterCode1;

                _pendingRefs = VchHelper.getPendingRefs(
                    _recType,
                    dirctn,
                    mainCode,
                    altCode,
                    _inputData.tmpVchCode,              // voucherCode
                    upToDate,
                    0L,
                    _inputData.tmpBranchCode);

                // Special filter for challan
                if (_recType == REC_CHALLAN && _pendingRefs != null)
                {
                    // For challans, keeps only the references that VchHelper.ValidChallanRefData
                    // accepts for this voucher type.
                    _pendingRefs = _pendingRefs.Where(r => VchHelper.ValidChallanRefData(_vchType, r)).ToList();
                }

                // With currentRow 0 no grid row is consulted, so every usable pending reference is
                // listed.
                populatePendingRefList(0);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Populate PendingRefsList for combobox - returns formatted strings "RefNo  Balance  DueDate"
        /// </summary>
        public void populatePendingRefList(int currentRow)
        {
            // Cleared first, so a null pending list leaves the combo empty rather than stale.
            PendingRefsList.Clear();

            if (_pendingRefs == null) return;

            foreach (var refItem in _pendingRefs)
            {
                // Skips references with no number, and those whose balance is within 1e-9 of zero.
                if (string.IsNullOrEmpty(refItem.RefNo) || Math.Abs(refItem.tmpBalance1) <= 0.000000001)
                    continue;

                // Check if already used in current rows before current row
                bool alreadyUsed = false;
                // Only adjustment rows above currentRow exclude a reference. The row being edited
                // therefore still sees its own choice, and rows below it do not hide anything.
                for (int i = 0; i < currentRow && i < _orderReferences.Count; i++)
                {
                    if (_orderReferences[i].Method == METHOD_ADJUSTMENT)
                    {
                        if (string.Equals(_orderReferences[i].RefNo?.Trim(), refItem.RefNo?.Trim(), StringComparison.OrdinalIgnoreCase))
                        {
                            alreadyUsed = true;
                            break;
                        }
                    }
                }

                if (!alreadyUsed)
                {
                    // RefNo is padded to 25 characters and the absolute balance is right-aligned
                    // in 16. For example, "SO/12" with balance 7.5 and QtyDecimal 2 gives "SO/12",
                    // 20 spaces, 12 spaces, then "7.50". extractRefNoFromListItem relies on that
                    // 25-character width. A DueDate of MinValue leaves the text after "Due on "
                    // empty.
                    string listItem;
                    if (_recType == REC_QUOTATION)
                    {
                        // Quotation - no due date
                        listItem = refItem.RefNo.PadRight(25) +
                            formatNum(Math.Abs(refItem.tmpBalance1), CompSettings.QtyDecimal).PadLeft(16);
                    }
                    else
                    {
                        // Order/Challan - with due date
                        listItem = refItem.RefNo.PadRight(25) +
                            formatNum(Math.Abs(refItem.tmpBalance1), CompSettings.QtyDecimal).PadLeft(16) +
                            ", Due on " + (refItem.DueDate != DateTime.MinValue ? refItem.DueDate.ToString("dd-MM-yyyy") : "");
                    }
                    PendingRefsList.Add(listItem);
                }
            }
        }
        #endregion

        #region Initialization Methods
        private void initializeCommands()
        {
            OkCommand = new RelayCommand(okExecute);
            CancelCommand = new RelayCommand(cancelExecute);
        }

        private void initializeTopMenu()
        {
            // The title is computed once here from NewRefOnly and RecType. The back arrow runs the
            // same handler as Cancel.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = getFormTitle(),
                    UsedForListing = false,
                    StarSource      = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource     = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource    = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(cancelExecute)
                }
            };
        }

        private string getFormTitle()
        {
            // Any record type other than the three known ones falls back to the order wording in
            // both modes.
            if (_newRefOnly)
            {
                if (_recType == REC_ORDER) return "Order Ref. No. & Due Date";
                if (_recType == REC_QUOTATION) return "Quotation Ref. No.";
                if (_recType == REC_CHALLAN) return "Challan Ref. No. & Due Date";
                return "Order Ref. No. & Due Date";
            }
            else
            {
                if (_recType == REC_ORDER) return "Adjustment Against Orders";
                if (_recType == REC_QUOTATION) return "Adjustment Against Quotations";
                if (_recType == REC_CHALLAN) return "Adjustment Against Challans";
                return "Adjustment Against Orders";
            }
        }

        private void setInputControls()
        {
            // Only the third constructor calls this, after _inputData is set.
            if (_inputData == null) return;

            ItemName = _inputData.MasterName1?.Trim() ?? string.Empty;

            // Check if alt unit required
            bool altUnitReq = _inputData.AltCurUnitReq;
            // Same alt-unit rule as AltUnitRequired: identical unit names after trimming, ignoring
            // case, switch the alt display off.
            if (altUnitReq)
            {
                string mainName = _inputData.MainCurUnitName?.Trim();
                string altName = _inputData.AltCurUnitName?.Trim();
                if (string.Equals(mainName, altName, StringComparison.OrdinalIgnoreCase))
                {
                    altUnitReq = false;
                }
            }

            // Format Qty display
            string qtyDisplay = formatNum(Math.Abs(_inputData.Value1), CompSettings.QtyDecimal) + " " + _inputData.MainCurUnitName?.Trim();
            // With alt units the label reads, for example, "12.00 Pcs   ( 3.00 Box )" for Value1
            // -12, Value2 3 and QtyDecimal 2. Both quantities are shown as absolute values.
            if (altUnitReq)
            {
                qtyDisplay += "   ( " + formatNum(Math.Abs(_inputData.Value2), CompSettings.QtyDecimal) + " " + _inputData.AltCurUnitName?.Trim() + " )";
            }
            
            Qty = qtyDisplay;
            ShowAltQty = altUnitReq;
        }
        #endregion

        #region Reference Grid Management
        /// <summary>
        /// Load references from ReferenceDTO list.
        /// </summary>
        public void loadReferences(List<ReferenceDTO> references)
        {
            // Rebuilds the grid from DTOs, keeping the signs of Value1 and Value2 as given and
            // numbering rows from 1. It recalculates totals afterwards, which col2GridUDT leaves
            // to its caller.
            _orderReferences.Clear();

            if (references == null || references.Count == 0) return;

            int srNo = 1;
            foreach (var r in references)
            {
                var item = new OrderReferenceItem
                {
                    SrNo = srNo++,
                    RefNo = r.No ?? string.Empty,
                    Qty = r.Value1,
                    AltQty = r.Value2,
                    DueDate = r.DueDate,
                    VchCode = r.tmpRefCode,
                    VchType = r.VchType,
                    Method = r.Method,
                    tmpRefCode = r.tmpRefCode,
                    tmpMCCode = r.tmpMCCode,
                    MainTranPrice = r.MainTranPrice,
                    AltTranPrice = r.AltTranPrice,
                    NewRefPrice = r.NewRefPrice,
                    Date = r.Date
                };
                _orderReferences.Add(item);
            }

            updateTotal();
        }

        /// <summary>
        /// Get references as ReferenceDTO list from the grid.
        /// </summary>
        public List<ReferenceDTO> getReferences()
        {
            // Walks the rows from last to first, so the result is in reverse grid order. Trailing
            // rows that are blank or have zero quantity are dropped until the first real row;
            // after that, only blank rows are skipped. For example, rows [A 5, B 0, C 3, D 0]
            // yield [C, B, A].
            var references = new List<ReferenceDTO>();
            bool firstNonBlankedFound = false;

            foreach (var item in _orderReferences.Reverse())
            {
                if (blankEntry(item)) continue;
                if (!firstNonBlankedFound && ifZero(item.Qty)) continue;

                firstNonBlankedFound = true;

                var refDto = new ReferenceDTO
                {
                    SrNo = item.SrNo,
                    No = item.RefNo,
                    Value1 = item.Qty,
                    Value2 = item.AltQty,
                    DueDate = item.DueDate,
                    Date = _inputData?.VchDate ?? DateTime.Today,
                    Method = item.Method,
                    tmpRefCode = item.tmpRefCode,
                    tmpMCCode = (int)item.tmpMCCode,
                    MainTranPrice = Math.Round(_price, CompSettings.CurDecimal),
                    AltTranPrice = Math.Round(_altPrice, CompSettings.CurDecimal),
                    VchType = item.VchType
                };

                // New Ref Price and Amount
                if (item.Method == METHOD_NEWREF)
                {
                    refDto.NewRefAmount = Math.Round(Math.Abs(_price) * item.Qty, CompSettings.CurDecimal);
                }
                else if (!ifZero(item.NewRefPrice))
                {
                    refDto.NewRefAmount = Math.Round(Math.Abs(item.NewRefPrice) * item.Qty, CompSettings.CurDecimal);
                }

                // Without alt units, the alt quantity mirrors the main quantity.
                if (_inputData?.AltCurUnitReq != true)
                {
                    refDto.Value2 = refDto.Value1;
                }

                // For adjustment, get new ref price from pending refs
                if (refDto.Method == METHOD_ADJUSTMENT && refDto.tmpRefCode == 0 && !string.IsNullOrWhiteSpace(refDto.No))
                {
                    var pendingRef = _pendingRefs?.FirstOrDefault(r => 
                        string.Equals(r.RefNo?.Trim(), refDto.No?.Trim(), StringComparison.OrdinalIgnoreCase));
                    if (pendingRef != null)
                    {
                        refDto.tmpRefCode = pendingRef.tmpRefCode;
                        refDto.tmpMCCode = pendingRef.tmpMCCode;
                        refDto.NewRefPrice = pendingRef.NewRefPrice;
                        refDto.NewRefAmount = Math.Round(Math.Abs(pendingRef.NewRefPrice) * refDto.Value1, CompSettings.CurDecimal);
                    }
                }

                //For cancellation we need negative quantity in Value2
                if (refDto.Value1 < -0.000000001)
                {
                    // For example, Value1 -4 with Value2 2 becomes Value2 -2. A Value2 that is
                    // already negative stays negative.
                    refDto.Value2 = -Math.Abs(refDto.Value2);
                }

                refDto.ItemSrNo = 0;

                references.Add(refDto);
            }

            return references;
        }

        /// <summary>
        /// Validate and save the reference grid data.
        /// </summary>
        public bool validateAndSave(out string errorMessage)
        {
            errorMessage = string.Empty;
            bool entryExists = false;

            // Walks the rows from last to first using the same trailing rule as getReferences. A
            // blank row found above the last real row stops validation with its 1-based position.
            // For example, rows [A 5, blank, C 3] fail with "Row No. - 2 is blank.". A
            // zero-quantity, non-blank row above a real row is validated and rejected.
            for (int i = _orderReferences.Count - 1; i >= 0; i--)
            {
                var item = _orderReferences[i];

                if (blankEntry(item) || (!entryExists && ifZero(item.Qty)))
                {
                    if (entryExists && blankEntry(item))
                    {
                        errorMessage = string.Format("Row No. - {0} is blank.", i + 1);
                        return false;
                    }
                    continue;
                }

                entryExists = true;
                // Each row's Date is overwritten with the voucher date before validation. When
                // input data exists, the date check in validReference therefore always passes.
                if (_inputData != null) item.Date = _inputData.VchDate;

                // Validate reference
                if (!validReference(i, out errorMessage))
                    return false;

                // Validate quantity
                if (!validQty(i, Math.Abs(item.Qty), out errorMessage))
                    return false;
            }

            // Check total quantities
            double totalQty, totalAltQty;
            // Totals are signed sums over every row, including the skipped trailing ones.
            calculateTotalPBQty(out totalQty, out totalAltQty);

            bool altReq = _inputData?.AltCurUnitReq ?? false;

            // In new-reference-only mode the totals must equal the input quantities within
            // ZERO_VAL; the alt total is checked only when alt units apply. Otherwise the totals
            // may fall short but must not exceed, compared after rounding to QtyDecimal. For
            // example, with Value1 10 and QtyDecimal 2, a total of 10.004 passes and 10.006 fails.
            if (_newRefOnly)
            {
                bool mainMismatch = !equalNums(Math.Abs(totalQty), Math.Abs(_inputData?.Value1 ?? 0));
                bool altMismatch = altReq && !equalNums(Math.Abs(totalAltQty), Math.Abs(_inputData?.Value2 ?? 0));

                if (mainMismatch || altMismatch)
                {
                    errorMessage = "Total Qty. adjusted is not equal to the quantity to be adjusted.";
                    return false;
                }
            }
            else
            {
                double roundedMainVal1 = Math.Abs(Math.Round(_inputData?.Value1 ?? 0, CompSettings.QtyDecimal));
                bool mainMismatch = Math.Abs(Math.Round(totalQty, CompSettings.QtyDecimal)) > roundedMainVal1;
                bool altMismatch = false;
                
                if (altReq)
                {
                    double roundedAltVal2 = Math.Abs(Math.Round(_inputData?.Value2 ?? 0, CompSettings.QtyDecimal));
                    altMismatch = Math.Abs(Math.Round(totalAltQty, CompSettings.QtyDecimal)) > roundedAltVal2;
                }

                if (mainMismatch || altMismatch)
                {
                    errorMessage = "Total Qty. adjusted is more than the quantity to be adjusted.";
                    return false;
                }
            }

            // Save succeeded
            return true;
        }

        /// <summary>
        /// Create a new reference row with defaults.
        /// </summary>
        public OrderReferenceItem initNewRow(int rowNo)
        {
            // The date defaults to the voucher date, or to today without input data. The method
            // follows the dialog mode.
            return new OrderReferenceItem
            {
                SrNo = rowNo,
                RefNo = string.Empty,
                Qty = 0,
                AltQty = 0,
                DueDate = DateTime.MinValue,
                Date = _inputData?.VchDate ?? DateTime.Today,
                Method = _newRefOnly ? METHOD_NEWREF : METHOD_ADJUSTMENT
            };
        }

        /// <summary>
        /// Called when a cell editing is done in grid.
        /// </summary>
        public void onColEntryDone(int rowIndex, int colIndex)
        {
            // Out-of-range rows are ignored. Column 1 is the ref number, 3 the quantity, 4 the
            // price, 5 the amount and 6 the alt quantity; other columns do nothing here.
            if (rowIndex < 0 || rowIndex >= _orderReferences.Count) return;

            var item = _orderReferences[rowIndex];

            switch (colIndex)
            {
                case 1: // Ref No
                    handleRefNoEntryDone(rowIndex, item);
                    updateTotal();
                    break;
                case 3: // Qty
                    // The alt quantity is derived only while it is still zero. onGridTextChanged
                    // zeroes it whenever the main quantity changes, so a changed quantity gets a
                    // fresh alt value.
                    if (_inputData?.AltCurUnitReq == true && ifZero(item.AltQty))
                    {
                        updateAltQty(rowIndex);
                    }
                    updateTotal();
                    break;
                case 4: // New Ref Price
                    // Amount equals quantity times price, keeping the sign of the quantity.
                    item.NewRefAmount = item.Qty * item.NewRefPrice;
                    updateTotal();
                    break;
                case 5: // New Ref Amount
                    updateTotal();
                    break;
                case 6: // Alt. Qty
                    updateTotal();
                    break;
            }
        }

        /// <summary>
        /// Called when text in grid cell changes.
        /// </summary>
        public void onGridTextChanged(int rowIndex, int colIndex, string contents)
        {
            if (rowIndex < 0 || rowIndex >= _orderReferences.Count) return;

            var item = _orderReferences[rowIndex];

            // Column indices match onColEntryDone, plus 0 for the serial number, 2 for the date
            // and 7 for the due date.
            switch (colIndex)
            {
                case 0: // Sr.No.
                    // Text that does not parse gives serial number 0.
                    int.TryParse(contents, out int srNo);
                    item.SrNo = srNo;
                    break;
                case 1: // Ref No
                    // Accepts either a bare number or a whole combo-list line and keeps only the
                    // number part.
                    string refNoToSet = extractRefNoFromListItem(contents);
                    if (item.Method == METHOD_ADJUSTMENT)
                    {
                        // Switching an adjustment row to a different reference clears its
                        // quantities and due date. handleRefNoEntryDone can then refill them from
                        // the new reference.
                        if (!string.Equals(item.RefNo?.Trim(), refNoToSet?.Trim(), StringComparison.OrdinalIgnoreCase))
                        {
                            item.Qty = 0;
                            item.AltQty = 0;
                            item.DueDate = DateTime.MinValue;
                        }
                    }
                    item.RefNo = refNoToSet;
                    break;
                case 2: // Date
                    if (DateTime.TryParse(contents, out DateTime vDate))
                        item.Date = vDate;
                    else
                        item.Date = DateTime.MinValue;
                    break;
                case 3: // Qty
                    double existingQty = item.Qty;
                    // Text that does not parse counts as 0. The sign of the stored quantity
                    // follows Value1, so on a negative input an entered 5 is stored as -5.
                    double.TryParse(contents, out double enteredQty);
                    
                    if (_inputData?.Value1 < -0.000000001)
                        item.Qty = -Math.Abs(enteredQty);
                    else
                        item.Qty = Math.Abs(enteredQty);

                    if (_inputData?.AltCurUnitReq == true)
                    {
                        // With alt units, a changed main quantity resets the alt quantity to zero,
                        // so onColEntryDone recomputes it. Without alt units, the alt quantity
                        // simply copies the main one.
                        if (!equalNums(Math.Abs(existingQty), Math.Abs(item.Qty)))
                            item.AltQty = 0;
                    }
                    else
                    {
                        item.AltQty = item.Qty;
                    }

                    item.NewRefAmount = item.Qty * item.NewRefPrice;
                    updateTotal();
                    break;
                case 4: // New Ref Price
                    double.TryParse(contents, out double enteredPrice);
                    // The price is stored as an absolute value. The amount then takes its sign
                    // from the quantity.
                    item.NewRefPrice = Math.Abs(enteredPrice);
                    item.NewRefAmount = item.Qty * item.NewRefPrice;
                    updateTotal();
                    break;
                case 5: // New Ref Amount
                    double.TryParse(contents, out double enteredAmount);
                    item.NewRefAmount = Math.Abs(enteredAmount);
                    updateTotal();
                    break;
                case 6: // Alt. Qty
                    double.TryParse(contents, out double enteredAltQty);
                    // The alt quantity takes the same sign rule as the main quantity.
                    if (_inputData?.Value1 < -0.000000001)
                        item.AltQty = -Math.Abs(enteredAltQty);
                    else
                        item.AltQty = Math.Abs(enteredAltQty);
                    updateTotal();
                    break;
                case 7: // Due Date
                    // Text that does not parse as a date clears the due date to MinValue.
                    // validReference rejects that for new non-quotation references.
                    if (DateTime.TryParse(contents, out DateTime dueDate))
                        item.DueDate = dueDate;
                    else
                        item.DueDate = DateTime.MinValue;
                    break;
            }
        }

        /// <summary>
        /// Convert ReferenceDTO list to grid items.
        /// </summary>
        private void col2GridUDT(List<ReferenceDTO> references)
        {
            // Rows show absolute quantities. The caller recalculates totals afterwards.
            _orderReferences.Clear();

            int srNo = 1;
            foreach (var r in references)
            {
                double qty = Math.Abs(r.Value1);
                double altQty = Math.Abs(r.Value2);

                // Special handling for single reference with zero qty
                if (Math.Abs(qty) < ZERO_VAL && _inputData != null && references.Count == 1)
                {
                    qty = Math.Abs(_inputData.Value1);
                    altQty = Math.Abs(_inputData.Value2);
                }

                var item = new OrderReferenceItem
                {
                    SrNo = srNo++,
                    RefNo = r.No ?? string.Empty,
                    Qty = qty,
                    AltQty = altQty,
                    DueDate = r.DueDate,
                    Method = r.Method,
                    tmpRefCode = r.tmpRefCode,
                    tmpMCCode = r.tmpMCCode,
                    MainTranPrice = r.MainTranPrice,
                    AltTranPrice = r.AltTranPrice,
                    NewRefPrice = r.NewRefPrice,
                    Date = r.Date,
                    VchCode = r.tmpRefCode,
                    VchType = r.VchType
                };

                _orderReferences.Add(item);
            }
        }

        /// <summary>
        /// Handle Ref No entry done in grid.
        /// </summary>
        private void handleRefNoEntryDone(int rowIndex, OrderReferenceItem item)
        {
            // Find the ref in pending refs
            if (item.Method == METHOD_ADJUSTMENT)
            {
                var refItem = findItemInPendingRefs(item.RefNo);
                if (refItem != null)
                {
                    item.tmpRefCode = refItem.tmpRefCode;
                    item.tmpMCCode = refItem.tmpMCCode;
                    item.NewRefPrice = refItem.NewRefPrice;
                    if (_recType != REC_QUOTATION && item.DueDate == DateTime.MinValue)
                        item.DueDate = refItem.DueDate;
                }
                else
                {
                    item.tmpRefCode = 0;
                    item.DueDate = DateTime.MinValue;
                }
            }
            else if (_recType != REC_QUOTATION && item.DueDate == DateTime.MinValue)
            {
                // A new reference with no due date defaults to the voucher date, or to today
                // without input data.
                item.DueDate = _inputData?.VchDate ?? DateTime.Today;
            }

            // Set default qty if zero
            if (ifZero(item.Qty))
            {
                double totalQty, totalAltQty;
                calculateTotalPBQty(out totalQty, out totalAltQty);
                double balToFill = 0;

                if (Math.Abs(totalQty) < Math.Abs(_inputData?.Value1 ?? 0))
                {
                    balToFill = (_inputData?.Value1 ?? 0) - totalQty;
                }

                if (item.Method == METHOD_ADJUSTMENT)
                {
                    var refItem = findItemInPendingRefs(item.RefNo);
                    if (refItem != null && (Math.Abs(balToFill) > Math.Abs(refItem.tmpBalance1)))
                    {
                        balToFill = Math.Abs(refItem.tmpBalance1);
                    }
                }

                if (_inputData?.Value1 < -0.000000001)
                    item.Qty = -Math.Abs(balToFill);
                else
                    item.Qty = Math.Abs(balToFill);

                // Without alt units, the alt quantity mirrors the filled main quantity.
                if (_inputData?.AltCurUnitReq != true)
                {
                    item.AltQty = item.Qty;
                }
            }
        }

        /// <summary>
        /// Update Alt Qty based on Qty.
        /// </summary>
        private void updateAltQty(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= _orderReferences.Count) return;

            var item = _orderReferences[rowIndex];

            double totalQty, totalAltQty;
            calculateTotalPBQty(out totalQty, out totalAltQty);

            // While part of the main quantity is still unassigned, the alt quantity is derived as
            // quantity times ConFactor. Once the main quantity is used up, the row takes the
            // remaining alt balance instead. For example, Value1 10, ConFactor 0.5 and a row of 4
            // give an alt quantity of 2.
            double balMainQty = (_inputData?.Value1 ?? 0) - totalQty;

            if (!ifZero(balMainQty))
            {
                if (ifZero(item.AltQty))
                {
                    double altQty = item.Qty * (_inputData?.ConFactor ?? 1);
                    item.AltQty = Math.Abs(altQty);
                }
            }
            else
            {
                double balAltQty = (_inputData?.Value2 ?? 0) - totalAltQty;
                item.AltQty = Math.Abs(balAltQty);
            }
        }

        /// <summary>
        /// Calculate total quantities from all reference items.
        /// </summary>
        private void calculateTotalPBQty(out double totalQty, out double totalAltQty)
        {
            // Signed sums over every row. Blank rows add zero, and negative cancellation rows
            // reduce the total.
            totalQty = 0;
            totalAltQty = 0;

            foreach (var item in _orderReferences)
            {
                totalQty += item.Qty;
                totalAltQty += item.AltQty;
            }
        }

        /// <summary>
        /// Update total display labels.
        /// </summary>
        public void UpdateTotal()
        {
            // Public entry point for the view after edits that bypass the grid handlers.
            updateTotal();
        }

        private void updateTotal()
        {
            double totalQty, totalAltQty;
            calculateTotalPBQty(out totalQty, out totalAltQty);

            TotalQtyMain = formatNum(Math.Abs(totalQty), CompSettings.QtyDecimal);

            if (_inputData?.AltCurUnitReq == true)
            {
                TotalQtyAlt = formatNum(Math.Abs(totalAltQty), CompSettings.QtyDecimal);
            }
            else
            {
                TotalQtyAlt = string.Empty;
            }

            // Check for On Account
            if (!equalNums(totalQty, (_inputData?.Value1 ?? 0)))
            {
                double onAccountValue = (_inputData?.Value1 < -ZERO_VAL) ? 
                    (totalQty - (_inputData?.Value1 ?? 0)) : 
                    ((_inputData?.Value1 ?? 0) - totalQty);
                OnAccountText = "( On Account : " + formatNum(onAccountValue, CompSettings.QtyDecimal) + " " + _inputData?.MainCurUnitName + " )";
                ShowOnAccount = true;
            }
            else
            {
                OnAccountText = string.Empty;
                ShowOnAccount = false;
            }
        }

        /// <summary>
        /// Check if total qty is adjusted.
        /// </summary>
        public bool checkForTotalQtyAdjusted()
        {
            double totalQty, totalAltQty;
            calculateTotalPBQty(out totalQty, out totalAltQty);
            // Compares signed totals, so rows must carry the same sign as Value1 to match.
            return equalNums(totalQty, _inputData?.Value1 ?? 0);
        }

        /// <summary>
        /// Check if this is the last entry in the grid.
        /// </summary>
        public bool lastEntry(int rowIndex)
        {
            // True when there is no next row or the next row is blank.
            if (rowIndex + 1 >= _orderReferences.Count) return true;
            return blankEntry(_orderReferences[rowIndex + 1]);
        }
        #endregion

        #region Helper Methods
        private bool blankEntry(OrderReferenceItem item)
        {
            // A row counts as blank when it has no number, no due date and a zero quantity. A row
            // holding only an alt quantity or a price is still blank.
            if (item == null) return true;
            return string.IsNullOrWhiteSpace(item.RefNo) && 
                   item.DueDate == DateTime.MinValue && 
                   ifZero(item.Qty);
        }

        private ReferenceDTO findItemInPendingRefs(string refNo)
        {
            // Matches pending references by trimmed number, ignoring case. Either a bare number or
            // a combo-list line may be passed in.
            if (_pendingRefs == null || string.IsNullOrEmpty(refNo)) return null;
            
            // Extract just the RefNo from the list item (before padding)
            string searchRefNo = extractRefNoFromListItem(refNo);
            
            return _pendingRefs.FirstOrDefault(r => 
                string.Equals(r.RefNo?.Trim(), searchRefNo?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public string extractRefNoFromListItem(string listItem)
        {
            // Text longer than 25 characters is treated as a combo line and cut to its padded
            // number field. For example, "SO/12" followed by padding and the balance yields
            // "SO/12". Shorter text is only trimmed.
            if (string.IsNullOrEmpty(listItem)) return listItem;
            // List items are: RefNo + Qty + Due date
            // RefNo is first 25 characters, padded
            if (listItem.Length > 25)
            {
                return listItem.Substring(0, 25).Trim();
            }
            return listItem.Trim();
        }

        private string getRefStr()
        {
            // Used in error messages. Unknown record types get the generic "Ref.".
            if (_recType == REC_ORDER) return "Order Ref.";
            if (_recType == REC_CHALLAN) return "Challan Ref.";
            if (_recType == REC_QUOTATION) return "Quotation Ref.";
            return "Ref.";
        }

        private bool validRefNo(string refNo, int rowIndex, out string errorMessage)
        {
            errorMessage = string.Empty;

            // A new number must be non-blank and must not appear on any other grid row, whatever
            // that row's method.
            if (string.IsNullOrWhiteSpace(refNo))
            {
                errorMessage = "Blank Ref No.";
                return false;
            }

            // Check duplicate in current grid
            for (int j = 0; j < _orderReferences.Count; j++)
            {
                if (j == rowIndex) continue;
                
                if (string.Equals(_orderReferences[j].RefNo?.Trim(), refNo?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    errorMessage = "This Ref. No. already exists.";
                    return false;
                }
            }

            // Check if ref exists in database
            try
            {
                long vchCode;
                int vchType;
                DateTime vchDate;
                string vchNo;

                // Asks the invoice repository whether the number already exists. In modify mode, a
                // match on the voucher being edited is accepted.
                var billRefService = new BillReferenceService(ServiceRegistry.Resolve<IInvoiceRepository>());
                bool exists = billRefService.NewRefExist(
                    _recType,
                    _inputData?.tmpMasterCode1 ?? 0,
                    _inputData?.tmpMasterCode2 ?? 0,
                    refNo.Trim(),
                    out vchCode,
                    out vchType,
                    out vchDate,
                    out vchNo);

                if (exists && !(_inputData?.InputMode == INPUT_MODE_MODIFY && vchCode == (_inputData?.tmpVchCode ?? 0)))
                {
                    // A positive voucher code names the voucher that holds the number; otherwise
                    // the match is reported as an opening reference.
                    if (vchCode > 0)
                    {
                        string vchTypeName = CommonFnc.vchType2FullName(vchType, 0, false);
                        errorMessage = string.Format(
                            "This {0} No. already exists in {1} Voucher, Vch No.- {2}, Date- {3:dd-MM-yyyy}",
                            getRefStr(), vchTypeName, vchNo?.Trim(), vchDate);
                    }
                    else
                    {
                        errorMessage = "This " + getRefStr() + " No. already exists in opening reference.";
                    }
                    return false;
                }
            }
            catch (Exception)
            {
                // If check fails, allow to proceed
            }

            return true;
        }

        private bool validQty(int rowIndex, double qty, out string errorMessage)
        {
            errorMessage = string.Empty;

            // Rejects quantities at or below ZERO_VAL, reporting the 1-based grid position.
            if (qty <= ZERO_VAL)
            {
                errorMessage = string.Format("Qty. is zero. ( S.No. - {0} )", rowIndex + 1);
                return false;
            }

            // Check against pending ref
            if (rowIndex < _orderReferences.Count)
            {
                var item = _orderReferences[rowIndex];
                if (item.Method == METHOD_ADJUSTMENT)
                {
                    var refItem = findItemInPendingRefs(item.RefNo);
                    // Adjustments may not exceed the pending balance by more than ZERO_VAL. For
                    // example, a balance of 3 allows 3.00005 but rejects 3.001.
                    if (refItem != null && (Math.Abs(qty) - Math.Abs(refItem.tmpBalance1)) > ZERO_VAL)
                    {
                        errorMessage = string.Format("Qty. adjusted is more than the qty. available. ( S.No. - {0} )", rowIndex + 1);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Validate a reference entry.
        /// </summary>
        public bool validReference(int rowIndex, out string errorMessage)
        {
            errorMessage = string.Empty;

            // Out-of-range and blank rows pass, so callers decide how blanks are handled.
            if (rowIndex < 0 || rowIndex >= _orderReferences.Count) return true;

            var item = _orderReferences[rowIndex];

            if (blankEntry(item)) return true;

            // Messages quote the row's own SrNo, whereas validQty and the blank-row check quote
            // the grid position.
            string suffix = string.Format("( S.No. : {0} ).", item.SrNo);

            if (item.Method == METHOD_NEWREF)
            {
                if (!validRefNo(item.RefNo, rowIndex, out errorMessage))
                {
                    errorMessage += " " + suffix;
                    return false;
                }
            }
            else if (item.Method == METHOD_ADJUSTMENT)
            {
                if (string.IsNullOrWhiteSpace(item.RefNo))
                {
                    errorMessage = "Adjustment against blank Ref. No. " + suffix;
                    return false;
                }
                if (item.tmpRefCode == 0)
                {
                    errorMessage = "Adjustment against invalid " + getRefStr() + " No. " + suffix;
                    return false;
                }
            }

            // Checks run in order, and only the first failure is reported.
            if (item.Date == DateTime.MinValue)
            {
                errorMessage = "Invalid Date " + suffix;
                return false;
            }

            if (ifZero(item.Qty))
            {
                errorMessage = "Invalid Value " + suffix;
                return false;
            }

            // Only new order or challan references need a due date, and it must not fall before
            // the row date.
            if (item.Method == METHOD_NEWREF && _recType != REC_QUOTATION)
            {
                if (item.DueDate == DateTime.MinValue)
                {
                    errorMessage = "Invalid DueDate " + suffix;
                    return false;
                }
                if (item.Date > item.DueDate)
                {
                    errorMessage = "Due Date should be greater than Date " + suffix;
                    return false;
                }
            }

            return true;
        }

        private double divideNum(double numerator, double denominator)
        {
            // Divisors within ZERO_VAL of zero give 0 instead of infinity.
            if (Math.Abs(denominator) < ZERO_VAL) return 0;
            return numerator / denominator;
        }

        private string formatNum(double value, int decimals)
        {
            // Uses the "N" format with the current culture. For example, 1234.5 with 2 decimals
            // gives "1,234.50" under an English culture.
            return value.ToString("N" + decimals);
        }

        private bool equalNums(double val1, double val2)
        {
            return Math.Abs(val1 - val2) < ZERO_VAL;
        }

        private bool ifZero(double value)
        {
            return Math.Abs(value) < ZERO_VAL;
        }

        /// <summary>
        /// Maximum rows in the order/reference grid — read from the master service's MaxElmtInGrid.MaxOrder,
        /// falls back to 64 if not configured.
        /// </summary>
        private static int loadMaxOrderRows()
        {
            try
            {
                var svc = ServiceRegistry.Resolve<IMasterServiceRepository>();
                var maxEl = svc.getMaxElmtInGrid();
                // A MaxOrder of zero or below also falls back to 64, as does any exception while
                // resolving or reading the service.
                return maxEl.MaxOrder > 0 ? maxEl.MaxOrder : 64;
            }
            catch { return 64; }
        }
        #endregion

        #region Action Handlers
        private void okExecute(object obj)
        {
            // Complete any pending combobox edit before validating
            BeforeOk?.Invoke(this, EventArgs.Empty);

            // Validate and save the grid
            string errorMsg;
            bool isValid = validateAndSave(out errorMsg);

            if (isValid)
            {
                _entryDone = true;
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                // Show error message via PopupService
                PopupService.Instance.ShowWarning("Validation Error", errorMsg, null);
            }
        }

        private void cancelExecute(object obj)
        {
            // Closing through Cancel or the back arrow leaves EntryDone false, even if a later OK
            // had been valid.
            _entryDone = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Event Handling
        public event EventHandler RequestClose;
        public event EventHandler BeforeOk;
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters pass nothing.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
