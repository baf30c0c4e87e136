/*
 * Backs an opening-information entry screen. The user picks a party (or a warehouse for purchase
 * indents) and, outside the party op stock mode, an item, then edits a grid of opening rows for
 * that header. Moving down validates the header names, resolves them to codes, locks the header
 * and loads stored rows into a grid padded with blank rows; moving up clears the grid and the
 * captured lists. Cell edits arrive through updateGridData, which keeps Amount and Price in step
 * for calculateTotals. Saving collects the filled rows and passes them, with the rows captured at
 * load, to OpeningRefService or PartyOpStockService, then unlocks the header on success.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller.DTOs;
using Domain.Entities;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Computed properties such as ShowGrid, PartyDisplay and the column headers are raised by the
    /// setters of the fields they read, so writing a backing field directly leaves the view stale.
    /// </summary>
    public class frmOrderOpDetViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills name with the calling property's name, so setters call it with no
        /// argument; derived properties have to be named explicitly with nameof.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string name = "")
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>
        /// Fixed for the life of the instance; it picks the mode, the labels, the master types and
        /// the service rules used by every method below.
        /// </summary>
        private readonly int _vchType;
        /// <summary>
        /// Both codes stay 0 until a name is resolved; the SelectedParty and SelectedItem setters
        /// reset them to 0 so a changed name is looked up again on the next move down.
        /// </summary>
        private int _partyCode;
        private int _itemCode;
        private readonly OpeningRefService _service;

        // Party/Item Op Stock mode
        private readonly PartyOpStockService _partyOpStockService;
        /// <summary>
        /// True only for MATERIAL_RECEIPT and MATERIAL_ISSUE and set once in the constructor; in
        /// this mode no item header is used and _partyOpStockService exists, otherwise that field
        /// stays null.
        /// </summary>
        public bool IsPartyOpStockMode { get; private set; }
        public bool ShowItemField => !IsPartyOpStockMode;

        /// <summary>
        /// The hint texts double as placeholders: OnNavigateDown treats a selection equal to its
        /// hint, ignoring case, as empty.
        /// </summary>
        private const string PARTY_HINT = "Select Party";
        private const string MC_HINT = "Select Warehouse";
        private string _partyLabel;
        private string _partyHint;
        private string _selectedParty;
        private string _selectedItem;
        private bool _headerLocked;

        private string _qtyUnit1;
        private string _qtyUnit2;
        public int VchType => _vchType;
        /// <summary>
        /// Both flags are decided by OpeningRefService from the voucher type alone.
        /// </summary>
        public bool HidePriceColumns => OpeningRefService.HidePriceColumns(_vchType);
        public bool IsQtyNegative => OpeningRefService.IsQtyNegative(_vchType);
        /// <summary>
        /// Shown only outside the op stock mode and when the company MultiGodown setting is on; the
        /// same flag is passed to ValidateReferences at save.
        /// </summary>
        public bool ShowMCColumn => !IsPartyOpStockMode && Controller.Constants.CompSettings.MultiGodown;
        /// <summary>
        /// Reset and possibly set only in resolveItemUnits, which runs before HeaderLocked turns
        /// true; it raises no change notification of its own.
        /// </summary>
        public bool ShowAltQtyCol { get; private set; }
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string PartyLabel
        {
            get => _partyLabel;
            set { if (_partyLabel != value) { _partyLabel = value; onPropertyChanged(); } }
        }

        public string PartyHint
        {
            get => _partyHint;
            set { if (_partyHint != value) { _partyHint = value; onPropertyChanged(); } }
        }

        public string SelectedParty
        {
            get => _selectedParty;
            set
            {
                // Only a real change resets _partyCode; assigning the same text keeps a code
                // already resolved, and LoadForRow assigns the name before the code for this
                // reason.
                if (_selectedParty != value)
                {
                    _selectedParty = value;
                    _partyCode = 0;
                    onPropertyChanged();
                    onPropertyChanged(nameof(PartyDisplay));
                }
            }
        }

        public string SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    _itemCode = 0;
                    onPropertyChanged();
                    onPropertyChanged(nameof(ItemDisplay));
                }
            }
        }

        /// <summary>
        /// Fixed in the constructor; PartyMasterType is the master type used to resolve
        /// SelectedParty to a code.
        /// </summary>
        public int PartyRecType { get; private set; }
        public int PartyMasterType { get; private set; }
        public bool HeaderLocked
        {
            get => _headerLocked;
            // ShowGrid mirrors the lock, so the grid is visible only while the header is locked
            // and both notifications are raised together.
            set { if (_headerLocked != value) { _headerLocked = value; onPropertyChanged(); onPropertyChanged(nameof(ShowGrid)); } }
        }
        public bool ShowGrid => _headerLocked;
        /// <summary>
        /// Raised at the end of OnNavigateDown and LoadForRow after the grid is filled, including
        /// when LoadPartyOpStockEntries has fallen back to blank rows.
        /// </summary>
        public event Action GridDataLoaded;

        public string PartyDisplay
        {
            get
            {
                // The label follows the voucher type only, as PartyLabel does; a purchase indent
                // with SelectedParty "Main" shows "(Warehouse : Main)".
                string label = _vchType == VoucherConstants.PURCHASE_INDENT ? "Warehouse" : "Party";
                return "(" + label + " : " + SelectedParty + ")";
            }
        }
        public string ItemDisplay => "(Item : " + SelectedItem + ")";

        public string QtyUnit1
        {
            get => _qtyUnit1;
            set { if (_qtyUnit1 != value) { _qtyUnit1 = value; onPropertyChanged(); onPropertyChanged(nameof(QtyCol1Header)); } }
        }
        /// <summary>
        /// Rebuilt from the unit, so the constructor default "Nos." gives "Qty. (Nos.)"; the
        /// QtyUnit1 setter raises this header too.
        /// </summary>
        public string QtyCol1Header => $"Qty. ({QtyUnit1})";

        public string QtyUnit2
        {
            get => _qtyUnit2;
            set { if (_qtyUnit2 != value) { _qtyUnit2 = value; onPropertyChanged(); onPropertyChanged(nameof(QtyCol2Header)); } }
        }
        public string QtyCol2Header => $"Qty. ({QtyUnit2})";

        /// <summary>
        /// The three totals are written only by calculateTotals and reset to 0 by OnNavigateUp.
        /// </summary>
        private double _totalQty1;
        public double TotalQty1
        {
            get => _totalQty1;
            set { if (_totalQty1 != value) { _totalQty1 = value; onPropertyChanged(); } }
        }

        private double _totalQty2;
        public double TotalQty2
        {
            get => _totalQty2;
            set { if (_totalQty2 != value) { _totalQty2 = value; onPropertyChanged(); } }
        }

        private double _totalAmount;
        public double TotalAmount
        {
            get => _totalAmount;
            set { if (_totalAmount != value) { _totalAmount = value; onPropertyChanged(); } }
        }

        /// <summary>
        /// One row shape serves both modes; in op stock mode RefNo, WarehouseCode and RefCode carry
        /// item and entry data instead.
        /// </summary>
        public ObservableCollection<OrderOpDetGridRow> GridData { get; set; }
        /// <summary>
        /// The padded row count: the larger of _maxGridRows and the number of loaded rows.
        /// </summary>
        public int TotalGridRows { get; private set; }

        /// <summary>
        /// Taken from MasterService MaxOrder in the constructor, or 64 when that lookup throws.
        /// </summary>
        private int _maxGridRows;
        public const int VISIBLE_ROWS = 7;

        public ICommand SaveCommand { get; set; }
        public ICommand NavigateDownCommand { get; set; }
        public ICommand NavigateUpCommand { get; set; }

        // Captured at LoadExistingReferences so save can find and update existing refs.
        private System.Collections.Generic.List<OpeningRefDTO> _loadedRefs = new System.Collections.Generic.List<OpeningRefDTO>();
        // Captured at LoadPartyOpStockEntries so save can find and update existing entries.
        private System.Collections.Generic.List<Tran6Entity> _loadedTran6Entries = new System.Collections.Generic.List<Tran6Entity>();

        private const string DATE_FORMAT = "dd/MM/yyyy";
        /// <summary>
        /// Loaded dates are always shown with slashes, but typed dates are accepted as
        /// day-month-year with either slash or hyphen separators.
        /// </summary>
        private static readonly string[] DATE_FORMATS = new[] { "dd/MM/yyyy", "dd-MM-yyyy" };

        public frmOrderOpDetViewModel(int vchType, string customHeading = "")
        {
            _vchType = vchType;
            _partyCode = 0;
            _itemCode = 0;
            _qtyUnit1 = "Nos.";
            _qtyUnit2 = "Nos.";
            _totalQty1 = 0;
            _totalQty2 = 0;
            _totalAmount = 0;
            _headerLocked = false;

            // Computed before the services are created because only this mode gets a
            // PartyOpStockService.
            IsPartyOpStockMode = vchType == VoucherConstants.MATERIAL_RECEIPT
                              || vchType == VoucherConstants.MATERIAL_ISSUE;

            _service = new OpeningRefService();
            if (IsPartyOpStockMode) _partyOpStockService = new PartyOpStockService();

            // Any failure reading the grid size, including a null result from getMaxElmtInGrid,
            // falls back to 64 rows.
            try
            {
                MasterService ms = new MasterService();
                Controller.DTOs.MaxElmtInGridDTO maxElmt = ms.getMaxElmtInGrid();
                _maxGridRows = maxElmt.MaxOrder; // Opening Info uses MaxOrder grid row count
            }
            catch { _maxGridRows = 64; }

            // Purchase indents pick a warehouse instead of a party, so the label, the hint and the
            // master type used to resolve the header name all change with the voucher type.
            if (vchType == VoucherConstants.PURCHASE_INDENT)
            {
                PartyLabel = "Warehouse";
                PartyHint = MC_HINT;
                PartyRecType = 10;
                PartyMasterType = MasterConstants.MC_MAST;
            }
            else
            {
                PartyLabel = "Party";
                PartyHint = PARTY_HINT;
                PartyRecType = 104;
                PartyMasterType = MasterConstants.ACC_MAST; // Party type
            }

            GridData = new ObservableCollection<OrderOpDetGridRow>();

            // CanExecuteSave always returns true, so the save command is never disabled by this
            // class.
            SaveCommand = new RelayCommand(ExecuteSave, CanExecuteSave);
            NavigateDownCommand = new RelayCommand(OnNavigateDown);
            NavigateUpCommand = new RelayCommand(OnNavigateUp);

            // Map vchType to Opening Information title
            string heading = !string.IsNullOrEmpty(customHeading) ? customHeading : GetVoucherTypeName(vchType);

            // A non-empty customHeading overrides the GetVoucherTypeName text; the back command
            // goes through backCommandExecute so unsaved data prompts before leaving.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = $"Opening Information ({heading})",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute, null)
                }
            };
        }

        /// <summary>
        /// Does nothing while the header is already locked. A blank selection or one equal to its
        /// hint counts as empty, so a placeholder is never looked up as a master name.
        /// </summary>
        private void OnNavigateDown(object obj)
        {
            if (HeaderLocked) return;

            string hint    = _vchType == VoucherConstants.PURCHASE_INDENT ? MC_HINT   : PARTY_HINT;
            string itemHint = "Select Item";
            bool partyEmpty = string.IsNullOrWhiteSpace(SelectedParty) ||
                              string.Equals(SelectedParty, hint, StringComparison.OrdinalIgnoreCase);

            // The op stock mode needs only the party; it skips the item checks and the unit
            // resolution.
            if (IsPartyOpStockMode)
            {
                if (partyEmpty)
                {
                    PopupService.Instance.ShowWarning("Validation", $"Invalid {PartyLabel} Name.");
                    return;
                }

                // A code already set by LoadForRow or an earlier lookup is kept; only a 0 code
                // triggers a name lookup, and a lookup that still yields 0 stops before locking.
                if (_partyCode == 0)
                {
                    _partyCode = MasterHelper.MasterName2CodeIfExist(SelectedParty, PartyMasterType);
                }
                if (_partyCode == 0)
                {
                    PopupService.Instance.ShowWarning("Validation",
                        $"Could not resolve {PartyLabel} code. Please select from the list.");
                    return;
                }

                HeaderLocked = true;
                LoadPartyOpStockEntries();
                GridDataLoaded?.Invoke();
                return;
            }

            bool itemEmpty  = string.IsNullOrWhiteSpace(SelectedItem) ||
                              string.Equals(SelectedItem, itemHint, StringComparison.OrdinalIgnoreCase);

            // Checks are ordered so a missing party and item together get one combined message
            // instead of two.
            if (partyEmpty && itemEmpty)
            {
                PopupService.Instance.ShowWarning("Validation", $"Invalid {PartyLabel} and Item Name.");
                return;
            }
            if (partyEmpty)
            {
                PopupService.Instance.ShowWarning("Validation", $"Invalid {PartyLabel} Name.");
                return;
            }
            if (itemEmpty)
            {
                PopupService.Instance.ShowWarning("Validation", "Invalid Item Name.");
                return;
            }

            // Both names are looked up before either code is tested, so the party message wins
            // when both fail.
            if (_partyCode == 0)
            {
                _partyCode = MasterHelper.MasterName2CodeIfExist(SelectedParty, PartyMasterType);
            }
            if (_itemCode == 0)
            {
                _itemCode = MasterHelper.MasterName2CodeIfExist(SelectedItem, MasterConstants.ITEM_MAST);
            }

            if (_partyCode == 0)
            {
                PopupService.Instance.ShowWarning("Validation",
                    $"Could not resolve {PartyLabel} code. Please select from the list.");
                return;
            }
            if (_itemCode == 0)
            {
                PopupService.Instance.ShowWarning("Validation",
                    "Could not resolve Item code. Please select from the list.");
                return;
            }

            // Units come first so the quantity headers and ShowAltQtyCol are settled when the grid
            // appears, and the lock precedes the load so ShowGrid is true when GridDataLoaded
            // fires.
            resolveItemUnits(SelectedItem);
            HeaderLocked = true;
            LoadExistingReferences();
            GridDataLoaded?.Invoke();
        }

        /// <summary>
        /// Unlocks the header and discards the grid, the totals and both captured lists;
        /// SelectedParty, SelectedItem and their codes are kept, so a second move down reloads the
        /// same header without another lookup.
        /// </summary>
        private void OnNavigateUp(object obj)
        {
            if (!HeaderLocked) return;

            HeaderLocked = false;
            GridData.Clear();
            // Save passes these lists to the service along with the new rows, so they must be
            // emptied here to belong to the next header only.
            _loadedRefs.Clear();
            _loadedTran6Entries.Clear();
            TotalQty1 = 0;
            TotalQty2 = 0;
            TotalAmount = 0;
        }

        // Called by the view after a successful save to clear the selection rows.
        public void NavigateUpAfterSave() => OnNavigateUp(null);

        // Set when re-entering OrderOpDet for a specific row so the view can focus the correct Amt cell.
        public long PendingFocusRefCode { get; private set; }

        // Called directly from the view when opening OrderOpDet for a specific row.
        // Bypasses the DataContext lag by operating on explicitly-passed values.
        public void LoadForRow(int partyCode, int itemCode, long refCode)
        {
            // Every bad code or unknown name returns before any property changes, so a failed call
            // leaves the screen as it was.
            if (partyCode <= 0) return;

            string partyName = Controller.Helpers.MasterHelper.masterCode2NameIfExist(partyCode);
            if (string.IsNullOrEmpty(partyName)) return;

            string itemName = null;
            if (!IsPartyOpStockMode)
            {
                if (itemCode <= 0) return;
                itemName = Controller.Helpers.MasterHelper.masterCode2NameIfExist(itemCode);
                if (string.IsNullOrEmpty(itemName)) return;
            }

            // The name goes before the code because the SelectedParty and SelectedItem setters
            // reset the code to 0 when the text changes.
            SelectedParty = partyName;
            _partyCode    = partyCode;
            if (!IsPartyOpStockMode)
            {
                SelectedItem  = itemName;
                _itemCode     = itemCode;
            }
            // Never cleared in this class, so it keeps the last value across later loads.
            PendingFocusRefCode = refCode;

            // Unlike OnNavigateDown, no hint check or lock check runs here; HeaderLocked is set
            // even when already true, and the grid is reloaded for the new header.
            if (IsPartyOpStockMode)
            {
                HeaderLocked = true;
                LoadPartyOpStockEntries();
            }
            else
            {
                resolveItemUnits(SelectedItem);
                HeaderLocked = true;
                LoadExistingReferences();
            }
            GridDataLoaded?.Invoke();
        }

        /// <summary>
        /// Replaces the grid with the stored references for the current voucher type, item and
        /// party, keeping the returned list in _loadedRefs for save.
        /// </summary>
        private void LoadExistingReferences()
        {
            try
            {
                _loadedRefs = _service.LoadReferences(_vchType, _itemCode, _partyCode);
                GridData.Clear();
                for (int i = 0; i < _loadedRefs.Count; i++)
                {
                    OpeningRefDTO dto = _loadedRefs[i];
                    // Quantities and amount are shown as absolute values, so a stored -5 shows as
                    // 5.00; Price is shown as stored.
                    double q1 = Math.Abs(dto.Qty1);
                    double q2 = Math.Abs(dto.Qty2);
                    GridData.Add(new OrderOpDetGridRow
                    {
                        SN = (i + 1).ToString(),
                        RefNo = dto.RefNo,
                        Dated = dto.Date.HasValue ? dto.Date.Value.ToString(DATE_FORMAT) : "",
                        Warehouse = dto.WarehouseName,
                        WarehouseCode = dto.WarehouseCode,
                        Qty1 = q1.ToString("F2"),
                        Qty2 = q2.ToString("F2"),
                        Price = dto.Price.ToString("F2"),
                        Amount = Math.Abs(dto.Amount).ToString("F2"),
                        DueDate = dto.DueDate.HasValue ? dto.DueDate.Value.ToString(DATE_FORMAT) : "",
                        RefCode = dto.RefCode,
                        HasAdjustments = dto.HasAdjustments
                    });
                }

                // With _maxGridRows 64 and 3 stored refs, 61 blank rows are added for 64 in all;
                // with 70 refs none are added and TotalGridRows is 70.
                TotalGridRows = Math.Max(_maxGridRows, GridData.Count);
                int blanksToAdd = TotalGridRows - GridData.Count;
                for (int i = 0; i < blanksToAdd; i++)
                    AddEmptyRow();

                calculateTotals();
            }
            catch (Exception)
            {
                // On any load failure the grid becomes _maxGridRows blank rows with no message,
                // HeaderLocked stays true and _loadedRefs is not cleared here.
                GridData.Clear();
                TotalGridRows = _maxGridRows;
                for (int i = 0; i < TotalGridRows; i++)
                    AddEmptyRow();
            }
        }

        /// <summary>
        /// A blank row numbers itself from the current count, so adding it after the loaded rows
        /// continues their sequence; RefCode 0 means no stored record.
        /// </summary>
        private void AddEmptyRow()
        {
            GridData.Add(new OrderOpDetGridRow
            {
                SN = (GridData.Count + 1).ToString(),
                RefNo = "",
                Dated = "",
                Warehouse = "",
                Qty1 = "",
                Qty2 = "",
                Price = "",
                Amount = "",
                DueDate = "",
                RefCode = 0,
                HasAdjustments = false
            });
        }

        /// <summary>
        /// Op stock counterpart of LoadExistingReferences: loads the party's entries for the stock
        /// type derived from the voucher type and maps them onto the shared row shape.
        /// </summary>
        private void LoadPartyOpStockEntries()
        {
            try
            {
                int stockType = PartyOpStockService.GetStockType(_vchType);
                _loadedTran6Entries = _partyOpStockService.LoadByParty(_partyCode, stockType);

                GridData.Clear();
                for (int i = 0; i < _loadedTran6Entries.Count; i++)
                {
                    Tran6Entity entry = _loadedTran6Entries[i];
                    string itemName = MasterHelper.masterCode2NameIfExist(entry.MasterCode2);
                    // RefNo holds the item name, WarehouseCode the item code, Qty1 the stock (D1),
                    // Amount D3 and RefCode the entry's SrNo; updateGridData and
                    // collectPartyOpStockData read the fields the same way.
                    GridData.Add(new OrderOpDetGridRow
                    {
                        SN = (i + 1).ToString(),
                        RefNo = itemName,
                        Qty1 = entry.D1.ToString("F2"),
                        Amount = entry.D3.ToString("F2"),
                        WarehouseCode = entry.MasterCode2,
                        Dated = "",
                        Warehouse = "",
                        Qty2 = "",
                        Price = "",
                        DueDate = "",
                        RefCode = entry.SrNo,
                        HasAdjustments = false
                    });
                }

                TotalGridRows = Math.Max(_maxGridRows, GridData.Count);
                int blanksToAdd = TotalGridRows - GridData.Count;
                for (int i = 0; i < blanksToAdd; i++)
                    AddEmptyRow();

                calculateTotals();
            }
            catch (Exception ex)
            {
                // Unlike the reference load, a failure here clears the captured entries, unlocks
                // the header and reports the error, though the padded blank grid is still built.
                _loadedTran6Entries.Clear();
                GridData.Clear();
                TotalGridRows = _maxGridRows;
                for (int i = 0; i < TotalGridRows; i++)
                    AddEmptyRow();
                HeaderLocked = false;
                PopupService.Instance.ShowError("Load Error", "Error loading data: " + ex.Message);
            }
        }

        /// <summary>
        /// Column indexes mean different cells in the two modes; unknown columns and out-of-range
        /// rows are ignored. Totals are not recalculated here, so the caller has to call
        /// calculateTotals.
        /// </summary>
        public void updateGridData(int row, int col, string value)
        {
            if (row < 0 || row >= GridData.Count) return;
            OrderOpDetGridRow r = GridData[row];

            if (IsPartyOpStockMode)
            {
                switch (col)
                {
                    case 0: r.SN = value; break;
                    // A changed item name drops the stored item code so collectPartyOpStockData
                    // looks the name up again; the same text keeps the code.
                    case 1: if (r.RefNo != value) r.WarehouseCode = 0; r.RefNo = value; break; // Item Name
                    case 2: r.Qty1 = value; break;  // Stock — Amount is entered directly, no auto-calc
                    case 3: r.Amount = value; break;
                }
            }
            else
            {
                switch (col)
                {
                    case 0: r.SN = value; break;
                    case 1: r.RefNo = value; break;
                    case 2: r.Dated = value; break;
                    case 3: r.Warehouse = value; break;
                    // Qty and Price edits recompute Amount, while an Amount edit recomputes Price:
                    // qty 4 and price 2.5 give amount 10.00, then amount 12 gives price 3.00.
                    case 4: r.Qty1 = value; autoCalculateAmount(r); break;
                    case 5: r.Qty2 = value; break;
                    case 6: r.Price = value; autoCalculateAmount(r); break;
                    case 7: r.Amount = value; reverseCalculatePrice(r); break;
                    case 8: r.DueDate = value; break;
                }
            }
        }

        /// <summary>
        /// Leaves Amount untouched when either cell fails to parse, so a blank or partial entry
        /// does not wipe an amount already shown.
        /// </summary>
        private void autoCalculateAmount(OrderOpDetGridRow row)
        {
            double qty, price;
            if (double.TryParse(row.Qty1, System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture, out qty) &&
                double.TryParse(row.Price, System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture, out price))
            {
                double newAmount = Math.Round(qty * price, 2);
                row.Amount = newAmount.ToString("F2");
            }
        }

        /// <summary>
        /// Skipped when qty is 0 to avoid dividing by zero; the price is rounded to 2 places, so
        /// amount 10 over qty 3 gives 3.33.
        /// </summary>
        private void reverseCalculatePrice(OrderOpDetGridRow row)
        {
            double amount, qty;
            if (double.TryParse(row.Amount, System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture, out amount) &&
                double.TryParse(row.Qty1, System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture, out qty) && qty != 0)
            {
                double newPrice = Math.Round(amount / qty, 2);
                row.Price = newPrice.ToString("F2");
            }
        }

        /// <summary>
        /// Sums the parsed cells of every grid row; blank or unparseable cells add nothing. In op
        /// stock mode TotalAmount adds the Amount cells and TotalQty2 stays 0; otherwise each row
        /// adds Price times Qty1, so amount 10 with qty 3 adds 3.33 times 3, which is 9.99.
        /// </summary>
        public void calculateTotals()
        {
            double total1 = 0, total2 = 0, totalAmt = 0;
            foreach (var row in GridData)
            {
                double q1 = 0;
                if (double.TryParse(row.Qty1, System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out q1))
                    total1 += q1;

                if (IsPartyOpStockMode)
                {
                    double amt;
                    if (double.TryParse(row.Amount, System.Globalization.NumberStyles.Any,
                        System.Globalization.CultureInfo.InvariantCulture, out amt))
                        totalAmt += amt;
                }
                else
                {
                    double q2 = 0;
                    if (double.TryParse(row.Qty2, System.Globalization.NumberStyles.Any,
                        System.Globalization.CultureInfo.InvariantCulture, out q2))
                        total2 += q2;

                    double price = 0;
                    // A failed parse leaves price 0, so that row adds nothing to the amount total.
                    double.TryParse(row.Price, System.Globalization.NumberStyles.Any,
                        System.Globalization.CultureInfo.InvariantCulture, out price);
                    totalAmt += price * q1;
                }
            }
            TotalQty1 = total1;
            TotalQty2 = total2;
            TotalAmount = totalAmt;
        }

        /// <summary>
        /// A row with adjustments can be deleted only when the voucher type is not restricted; rows
        /// outside the grid can never be deleted.
        /// </summary>
        public bool CanDeleteRow(int row)
        {
            if (row < 0 || row >= GridData.Count) return false;
            if (!GridData[row].HasAdjustments) return true;
            if (!IsOrderRestricted()) return true;
            return false;
        }

        /// <summary>
        /// Rows outside the grid report as editable. A restricted row with adjustments allows only
        /// column 8, the Due Date of the reference layout.
        /// </summary>
        public bool CanEditCol(int row, int col)
        {
            if (row < 0 || row >= GridData.Count) return true;
            if (!GridData[row].HasAdjustments) return true;
            if (!IsOrderRestricted()) return true;
            return col == 8; // Due Date column
        }

        /// <summary>
        /// Sale and purchase orders follow their company settings; every other voucher type counts
        /// as restricted, so its adjusted rows stay locked.
        /// </summary>
        private bool IsOrderRestricted()
        {
            if (_vchType == VoucherConstants.SALE_ORDER)
                return Controller.Constants.CompSettings.RestrictSaleOrderModification;
            if (_vchType == VoucherConstants.PURCHASE_ORDER)
                return Controller.Constants.CompSettings.RestrictPurcOrderModification;
            return true;
        }

        // Validation message set by collectGridData / collectPartyOpStockData when they return null.
        private string _collectError;

        private void ExecuteSave(object obj)
        {
            // Saving is refused when the beginning financial year differs from the current one;
            // the check runs before either mode's save.
            if (Controller.Constants.CompSettings.BegFY != Controller.Constants.CompSettings.CurFY)
            {
                PopupService.Instance.ShowWarning("Can't Change !", CommonFnc.getCantChangeOpDetMsg());
                return;
            }

            if (IsPartyOpStockMode)
            {
                executePartyOpStockSave();
                return;
            }

            string error = "";
            var rows = collectGridData();

            if (rows == null)
            {
                PopupService.Instance.ShowWarning("Validation Error", _collectError);
                return;
            }
            // An empty grid with nothing stored needs no service call. If rows were stored but the
            // grid is now empty, the empty list still goes to the service along with _loadedRefs.
            if (rows.Count == 0 && _loadedRefs.Count == 0)
            {
                // Empty grid, empty DB → nothing to save → release party/item lock.
                NavigateUpAfterSave();
                return;
            }
            // Validation covers the whole set for this header, and the visible warehouse and
            // alternate quantity columns are passed as flags.
            if (!_service.ValidateReferences(rows, _vchType, _itemCode, _partyCode, ref error,
                                             ShowMCColumn, ShowAltQtyCol))
            {
                PopupService.Instance.ShowWarning("Validation Error", error);
                return;
            }

            // The service gets both the rows captured at load and the new rows. On success the
            // header unlocks and the grid clears; on failure the edited grid stays so the user can
            // retry.
            bool saved = _service.SaveReferences(_vchType, _itemCode, _partyCode, _loadedRefs, rows, ref error);
            if (saved)
            {
                PopupService.Instance.ShowSuccess("Opening Information", "Data saved successfully.");
                NavigateUpAfterSave();
            }
            else
            {
                PopupService.Instance.ShowError("Save Error", "Error saving data: " + error);
            }
        }

        /// <summary>
        /// Same flow as the reference save, using PartyOpStockService and _loadedTran6Entries; the
        /// stock type is derived from the voucher type exactly as at load.
        /// </summary>
        private void executePartyOpStockSave()
        {
            string error = "";
            int stockType = PartyOpStockService.GetStockType(_vchType);
            var rows = collectPartyOpStockData();

            if (rows == null)
            {
                PopupService.Instance.ShowWarning("Validation Error", _collectError);
                return;
            }

            if (rows.Count == 0 && _loadedTran6Entries.Count == 0)
            {
                NavigateUpAfterSave();
                return;
            }

            if (!_partyOpStockService.ValidateEntries(rows, ref error))
            {
                PopupService.Instance.ShowWarning("Validation Error", error);
                return;
            }

            bool saved = _partyOpStockService.SaveEntries(_partyCode, stockType, _loadedTran6Entries, rows, ref error);
            if (saved)
            {
                PopupService.Instance.ShowSuccess("Opening Information", "Data saved successfully.");
                NavigateUpAfterSave();
            }
            else
            {
                PopupService.Instance.ShowError("Save Error", "Error saving data: " + error);
            }
        }

        /// <summary>
        /// A first pass from the bottom up allows trailing blank rows but rejects any blank row
        /// above a filled one; a second pass builds the entries in grid order for the current
        /// party.
        /// </summary>
        private System.Collections.Generic.List<Tran6Entity> collectPartyOpStockData()
        {
            var result = new System.Collections.Generic.List<Tran6Entity>();
            _collectError = null;
            int stockType = PartyOpStockService.GetStockType(_vchType);

            bool started = false;
            // With rows 1 and 3 filled and row 2 blank, row 3 sets started, then row 2 gives "Row
            // No. - 2 is blank.".
            for (int i = GridData.Count - 1; i >= 0; i--)
            {
                var row = GridData[i];
                bool rowEmpty =
                    string.IsNullOrWhiteSpace(row.RefNo) &&
                    string.IsNullOrWhiteSpace(row.Qty1) &&
                    string.IsNullOrWhiteSpace(row.Amount);

                if (rowEmpty)
                {
                    if (started)
                    {
                        _collectError = $"Row No. - {i + 1} is blank.";
                        return null;
                    }
                    continue;
                }
                started = true;
            }

            for (int i = 0; i < GridData.Count; i++)
            {
                var row = GridData[i];
                bool rowEmpty =
                    string.IsNullOrWhiteSpace(row.RefNo) &&
                    string.IsNullOrWhiteSpace(row.Qty1) &&
                    string.IsNullOrWhiteSpace(row.Amount);

                if (rowEmpty) continue;

                string itemName = row.RefNo?.Trim() ?? "";
                // WarehouseCode carries the item code in this mode; when it is 0 the name is
                // looked up, and one unresolved name fails the whole collection.
                int itemCode = row.WarehouseCode;
                if (itemCode <= 0 && !string.IsNullOrWhiteSpace(itemName))
                {
                    itemCode = MasterHelper.MasterName2CodeIfExist(itemName, MasterConstants.ITEM_MAST);
                }
                if (itemCode <= 0)
                {
                    _collectError = $"Invalid Item Name at S.No. {i + 1}";
                    return null;
                }

                // An unparseable quantity or amount becomes 0 here with no error.
                double.TryParse(row.Qty1, System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double qty);
                double.TryParse(row.Amount, System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double amount);

                // In this mode the alternate quantity D2 is always a copy of the stock quantity
                // D1.
                double altQty = qty;

                // The gap check leaves the filled rows as an unbroken run from the top, so the
                // 1-based SrNo equals each entry's order.
                result.Add(new Tran6Entity
                {
                    MasterCode1 = _partyCode,
                    MasterCode2 = itemCode,
                    StockType = (short)stockType,
                    SrNo = i + 1,
                    D1 = qty,
                    D2 = altQty,
                    D3 = amount
                });
            }

            return result;
        }

        private bool CanExecuteSave(object obj) => true;

        /// <summary>
        /// Validates grid rows and converts non-empty rows into OpeningRefDTO list.
        /// Returns null if there is an error, with _collectError set to the reason.
        /// </summary>
        private System.Collections.Generic.List<OpeningRefDTO> collectGridData()
        {
            // A row is blank only when RefNo, Dated, DueDate and Qty1 are all whitespace; a row
            // holding just a price, warehouse or Qty2 counts as blank and those values are
            // dropped.
            var rows = new System.Collections.Generic.List<OpeningRefDTO>();
            _collectError = null;

            // Walk bottom-up; if no non-empty row has been seen yet AND the row is blank,
            // skip it (trailing blanks are fine — grid is padded with blank rows).
            bool started = false;
            for (int i = GridData.Count - 1; i >= 0; i--)
            {
                var row = GridData[i];
                double.TryParse(row.Qty1, System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double qtyBlank);
                bool blank =
                    string.IsNullOrWhiteSpace(row.RefNo) &&
                    string.IsNullOrWhiteSpace(row.Dated) &&
                    string.IsNullOrWhiteSpace(row.DueDate) &&
                    string.IsNullOrWhiteSpace(row.Qty1);

                if (blank)
                {
                    if (started)
                    {
                        _collectError = $"Row No. - {i + 1} is blank.";
                        return null;
                    }
                    continue; // keep scanning up
                }
                started = true;
            }

            // Second pass in grid order; after the gap check the filled rows start at the top, so
            // SrNo follows their order.
            for (int i = 0; i < GridData.Count; i++)
            {
                var row = GridData[i];
                double.TryParse(row.Qty1, System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double qty1);
                double.TryParse(row.Qty2, System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double qty2);
                double.TryParse(row.Price, System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double price);

                bool rowEmpty =
                    string.IsNullOrWhiteSpace(row.RefNo) &&
                    string.IsNullOrWhiteSpace(row.Dated) &&
                    string.IsNullOrWhiteSpace(row.DueDate) &&
                    string.IsNullOrWhiteSpace(row.Qty1);

                if (rowEmpty) continue;

                // The financial year start is used for any date that is empty or fails both
                // formats, so a row with only a ref. no. is saved with both dates at that start.
                DateTime fyStart = CommonFnc.getFinancialYearStartDate();
                DateTime? date = null;
                if (DateTime.TryParseExact(row.Dated, DATE_FORMATS,
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedDate))
                    date = parsedDate;
                else
                    date = fyStart;

                // DueDate: unparseable → FY-start fallback.
                DateTime? dueDate = null;
                if (DateTime.TryParseExact(row.DueDate, DATE_FORMATS,
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedDueDate))
                    dueDate = parsedDueDate;
                else
                    dueDate = fyStart;

                // Amount is recomputed from Qty1 times Price, rounded to 2 places, instead of
                // being read from the Amount cell; a hand-typed 10 over qty 3 comes back as 9.99
                // through the 3.33 price.
                rows.Add(new OpeningRefDTO
                {
                    RefCode = row.RefCode,
                    SrNo = (short)(i + 1),   // 1-based serial = position in full grid
                    RefNo = row.RefNo?.Trim() ?? "",
                    Date = date,
                    DueDate = dueDate,
                    Qty1 = qty1,
                    Qty2 = qty2,
                    Price = price,
                    Amount = Math.Round(qty1 * price, 2),
                    WarehouseCode = row.WarehouseCode,
                    WarehouseName = row.Warehouse ?? ""
                });
            }

            return rows;
        }

        /// <summary>
        /// Any resolved header counts as unsaved even with an untouched grid, as does a row with a
        /// ref. no. (the item name in op stock mode); other cells are not checked.
        /// </summary>
        public bool HasUnsavedData()
        {
            if (!string.IsNullOrWhiteSpace(SelectedParty) && _partyCode > 0) return true;
            if (!string.IsNullOrWhiteSpace(SelectedItem) && _itemCode > 0) return true;

            if (GridData != null)
            {
                if (GridData.Any(r => !string.IsNullOrWhiteSpace(r.RefNo))) return true;
            }
            return false;
        }

        private void backCommandExecute(object obj)
        {
            // The confirmation appears only when HasUnsavedData is true; declining it keeps the
            // screen open.
            if (HasUnsavedData())
            {
                if (!PopupService.Instance.ToQuitRec("Do you want to quit?", "Confirmation"))
                    return;
            }
            NavigationService.Instance.GoBack();
        }

        /// <summary>
        /// ShowAltQtyCol is reset first so an earlier item's setting does not carry over; the unit
        /// names are not reset, so an earlier unit stays when the new item has none.
        /// </summary>
        private void resolveItemUnits(string itemName)
        {
            ShowAltQtyCol = false;
            if (string.IsNullOrWhiteSpace(itemName) || _itemCode == 0) return;
            try
            {
                var master = new MasterService();
                // Units are read by code but the item record by name, so both rely on SelectedItem
                // and _itemCode naming the same item.
                var (unit1, unit2) = master.getItemUnitNames(_itemCode);
                if (!string.IsNullOrWhiteSpace(unit1)) QtyUnit1 = unit1;

                // Show alt qty column when company has AltUnit enabled
                // AND this item requires an alternate unit.
                var itemSvc = new ItemService();
                var item = itemSvc.getItemByName(itemName);
                // The second unit is shown only when both the company AlternateUnit setting and
                // the item's AltUnitReq flag are on.
                if (item != null && Controller.Constants.CompSettings.AlternateUnit && item.AltUnitReq)
                {
                    ShowAltQtyCol = true;
                    if (!string.IsNullOrWhiteSpace(unit2)) QtyUnit2 = unit2;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns the default date for new rows: first day of the current financial year.
        /// </summary>
        public string GetDefaultDate()
        {
            // Uses DATE_FORMAT, so the text parses back through DATE_FORMATS in collectGridData.
            return CommonFnc.getFinancialYearStartDate().ToString(DATE_FORMAT);
        }

        /// <summary>
        /// Validates qty 1 on row departure: if the row has a ref.no.
        /// but qty 1 is 0 or blank, return false so the caller can re-open the cell.
        /// </summary>
        public bool ValidateQtyColumn(int row, int col)
        {
            // Column 4 is Qty1 in the reference layout; other columns and rows outside the grid
            // always pass. A blank or unparseable Qty1 parses to 0 and fails.
            if (row < 0 || row >= GridData.Count) return true;
            if (col == 4)
            {
                var r = GridData[row];
                if (!string.IsNullOrWhiteSpace(r.RefNo))
                {
                    double.TryParse(r.Qty1, System.Globalization.NumberStyles.Any,
                        System.Globalization.CultureInfo.InvariantCulture, out double qty);
                    if (qty == 0) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Resolves mc_code from the warehouse master name when the Warehouse cell loses focus.
        /// Uses MasterType 33 for voucher type 31, otherwise 11.
        /// </summary>
        public void ResolveMCCode(int row, string mcName)
        {
            if (row < 0 || row >= GridData.Count) return;
            int mcType = _vchType == VoucherConstants.PURCHASE_INDENT ? 33 : 11;
            // An unknown name stores 0, which the row keeps until another name resolves.
            GridData[row].WarehouseCode = MasterHelper.MasterName2CodeIfExist(mcName, mcType);
        }

        /// <summary>
        /// Checks whether the ref. no. in the given row is a duplicate.
        /// Searches the grid itself and also the DB.
        /// </summary>
        public bool IsRefNoDuplicate(int row)
        {
            // Only rows with a ref. no. are checked; the grid comparison trims and ignores case,
            // so "ab1 " in one row matches "AB1" in another.
            if (row < 0 || row >= GridData.Count) return false;
            string refNo = GridData[row].RefNo;
            if (string.IsNullOrWhiteSpace(refNo)) return false;

            // Check within the grid itself first
            for (int i = 0; i < GridData.Count; i++)
            {
                if (i == row) continue;
                if (string.Equals(GridData[i].RefNo?.Trim(), refNo.Trim(),
                    StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            // Check in DB — if a record with same refno exists for the same voucher type.
            int recType = OpeningRefService.GetRecType(_vchType);
            // The database check runs only when the service maps the voucher type to a positive
            // record type, and it excludes the row's own stored code so an existing reference does
            // not match itself.
            if (recType > 0)
            {
                int excludeCode = GridData[row].RefCode > 0 ? GridData[row].RefCode : 0;
                if (_service.CheckRefNoExists(recType, _itemCode, _partyCode,
                    refNo.Trim(), excludeCode)) return true;
            }

            return false;
        }

        /// <summary>
        /// Gives the top bar heading when no custom heading is passed; unlisted voucher types fall
        /// back to "Opening Information".
        /// </summary>
        private string GetVoucherTypeName(int vchType)
        {
            switch (vchType)
            {
                case VoucherConstants.SALE_ORDER: return "Pending Sales Orders";
                case VoucherConstants.PURCHASE_ORDER: return "Pending Purchase Orders";
                case VoucherConstants.SALE_QUOTATION: return "Pending Sales Quotations";
                case VoucherConstants.PURCHASE_QUOTATION: return "Pending Purchase Quotations";
                case VoucherConstants.SALE:  return "Pending Challan - Sales";
                case VoucherConstants.PURCHASE:  return "Pending Challan - Purchase";
                case VoucherConstants.SALE_RETURN:  return "Pending Challan - Sales Return";
                case VoucherConstants.PURCHASE_RETURN: return "Pending Challan - Purchase Return";
                case VoucherConstants.PURCHASE_INDENT: return "Purchase Indent";
                case VoucherConstants.MATERIAL_ISSUE: return "Material Returnable";
                case VoucherConstants.MATERIAL_RECEIPT:  return "Material Receivable";
                default:  return "Opening Information";
            }
        }

        /// <summary>
        /// Always null; nothing in this class reports errors through it.
        /// </summary>
        public string Error => null;
    }
}
