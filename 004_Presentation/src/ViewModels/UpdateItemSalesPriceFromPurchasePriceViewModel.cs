/*
 * Lets the user re-price a set of voucher items by deriving each new sales price from a purchase
 * price, then optionally writes those prices to the item master. setData builds the grid rows and
 * restores the header from a semicolon-separated silent config string. Header edits then push the
 * basis, mode and value into every item's tmpItemMast and the matching row. m_ItemData and rows
 * are paired by position, while m_ColData is the caller's list that getData returns. Update All,
 * cell edits and sorting recompute prices; Ok or F2 confirms, calls ItemService, stores the header
 * back as the config string and raises RequestClose.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Updates item sales prices from purchase prices: a header with the
    /// purchase price basis, value type, value, round-off mode and round-off-to
    /// above a grid of items (Item Name, Group, MRP, Unit, List Price, Buying
    /// Price, Value, Current Sales Price, New Sales Price).
    /// </summary>
    public class UpdateItemSalesPriceFromPurchasePriceViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// PropertyChanged is raised by every bindable setter through onPropertyChanged.
        /// RequestClose is raised both on quit and at the end of action, after the config string is
        /// built.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;
        public event Action? RequestClose;
        /// <summary>Fired when the bound Items list should be refreshed in the grid.</summary>
        public event Action? GridRefreshRequested;

        private void onPropertyChanged(string name)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>
        /// Reset to false at the start of action and on quit. It becomes true only when at least
        /// one grid item has a non-zero SalesPrice.
        /// </summary>
        public bool EntryDone { get; private set; }

        /// <summary>
        /// Column indexes handled by the edit handlers. With Item Name as column 1 they follow the
        /// grid order Item Name, Group, MRP, Unit, List Price, Buying Price, Value, Current Sales
        /// Price, New Sales Price. Only these five columns are written back; any other index is
        /// ignored by the switch.
        /// </summary>
        private const int COL_ITEM_NAME = 1;
        private const int COL_ITEM_GROUP = 2;
        private const int COL_UNIT = 4;
        private const int COL_VALUE = 7;
        private const int COL_NEW_SALE_PRICE = 9;

        /// <summary>
        /// True while loadData fills the header, so the basis, mode and value setters skip their
        /// validate handlers and do not re-price the items once per field. loadData applies the
        /// loaded values itself in one pass. The round-off setter does not check this flag.
        /// </summary>
        private bool _loadingHeader;

        /// <summary>
        /// Every calcPriceToUpdateSPFromPP call receives m_VchData.
        /// </summary>
        private Controller.DTOs.InvoiceDTO m_VchData;
        /// <summary>
        /// m_ColData is the caller's list, returned by getData and pruned when a row is deleted.
        /// </summary>
        private List<ItemDetail> m_ColData = new List<ItemDetail>();
        /// <summary>
        /// m_ItemData is the list behind the grid, position-aligned with rows. It is a separate
        /// List over the same ItemDetail objects as m_ColData, so an edit to an item shows in both
        /// lists, but adding or removing an entry affects only one.
        /// </summary>
        private List<ItemDetail> m_ItemData = new List<ItemDetail>();
        /// <summary>
        /// Snapshot taken at Update All; updateItemsInGrid searches it by SrNo.
        /// </summary>
        private List<ItemDetail> m_ItemsInGridCol = new List<ItemDetail>();
        private SilentConfigDTO m_SilentConfig = new SilentConfigDTO();

        /// <summary>
        /// Set by grdItem_click; both false means the grid is still in caller order. Update All
        /// checks these flags and sorts m_ColData the same way, so it lines up with rows by
        /// position.
        /// </summary>
        private bool m_SortAscnd;
        private bool m_SortDscnd;

        /// <summary>A row of the items grid.</summary>
        public class SPFromPPRow
        {
            public string ItemName { get; set; }
            public string ItemGroup { get; set; }
            public double MRP { get; set; }
            public string UnitName { get; set; }
            public double ListPrice { get; set; }
            public double PurchasePrice { get; set; }
            /// <summary>
            /// Mark-up amount, shown together with ValueSuffix, which is "%", "% Incl." or the
            /// currency symbol depending on the mode.
            /// </summary>
            public double Value { get; set; }
            public string ValueSuffix { get; set; }
            public double NewSalePrice { get; set; }
            public double CurrentSalePrice { get; set; }
        }

        /// <summary>Grid rows — the items bound to the data grid.</summary>
        public System.Collections.ObjectModel.ObservableCollection<SPFromPPRow> rows { get; } = new();

        // ---------------------------------------------------------------
        // Combobox option collections
        // ---------------------------------------------------------------
        public System.Collections.ObjectModel.ObservableCollection<string> ppBasisOptions { get; } = new();
        public System.Collections.ObjectModel.ObservableCollection<string> spFromPPModeOptions { get; } = new();
        public System.Collections.ObjectModel.ObservableCollection<string> roundOffOptions { get; } = new();

        /// <summary>
        /// These display strings are also the keys of the name-to-enum switches at the end of the
        /// class, so renaming one changes which combobox entry maps to which enum value. An unknown
        /// or null name falls to the switch default.
        /// </summary>
        private const string BASIS_LISTPRICE = "List Price";
        private const string BASIS_DISCOUNTED = "Discounted Price";
        private const string BASIS_EFFECTIVE = "Effective Price";
        private const string BASIS_ALL_INCLUSIVE = "All Incl. Price";

        private const string MODE_PERCENTAGE = "Add Percentage";
        private const string MODE_PERCENTAGE_INCLUSIVE = "Add Percentage Inclusive";
        private const string MODE_ABSOLUTE = "Add Absolute Amount";

        private const string ROUNDOFF_UPPER = "Always Upper";
        private const string ROUNDOFF_LOWER = "Always Lower";
        private const string ROUNDOFF_AUTO = "Automatic";
        private const string ROUNDOFF_NONE = "None";

        private string? _selectedPPBasis;
        public string? selectedPPBasis
        {
            get => _selectedPPBasis;
            set
            {
                _selectedPPBasis = value;
                onPropertyChanged(nameof(selectedPPBasis));
                // Changing the basis recomputes every row's purchase price at once. The new sales
                // price stays as it was until Update All or a Value cell edit.
                if (!_loadingHeader) txtPPBasis_ValidateEntry();
            }
        }

        private string? _selectedSPFromPPMode;
        public string? selectedSPFromPPMode
        {
            get => _selectedSPFromPPMode;
            set
            {
                _selectedSPFromPPMode = value;
                onPropertyChanged(nameof(selectedSPFromPPMode));
                // Changing the mode writes it to every item and updates the suffix, but leaves New
                // Sales Price unchanged.
                if (!_loadingHeader) txtSPFromPPMode_ValidateEntry();
            }
        }

        // ---------------------------------------------------------------
        // Header entry fields
        // ---------------------------------------------------------------
        private string _value = "0";
        public string value
        {
            get => _value;
            set
            {
                _value = value;
                onPropertyChanged(nameof(value));
                // Validated, then pushed into every item's SPFromPPValue; see
                // txtValue_ValidateEntry for the 100 limit in inclusive mode.
                if (!_loadingHeader) txtValue_ValidateEntry();
            }
        }

        private string? _selectedRoundOffMode;
        public string? selectedRoundOffMode
        {
            get => _selectedRoundOffMode;
            set
            {
                _selectedRoundOffMode = value;
                onPropertyChanged(nameof(selectedRoundOffMode));
                // Runs even during loading, because it only toggles whether the nearest-to field
                // is visible. The round-off mode reaches the items only through Update All.
                txtRoundOffMode_ValidateEntry();
            }
        }

        /// <summary>
        /// Text of the round-off nearest-to step, parsed with Text2Int wherever it is used.
        /// txtRoundOffNearestVal_LostFocus keeps it between 1 and 100 by resetting it to "1".
        /// </summary>
        private string _nearestRounding = "1";
        public string nearestRounding
        {
            get => _nearestRounding;
            set
            {
                _nearestRounding = value;
                onPropertyChanged(nameof(nearestRounding));
            }
        }

        private bool _isNearestVisible = true;
        public bool isNearestVisible
        {
            get => _isNearestVisible;
            set
            {
                _isNearestVisible = value;
                onPropertyChanged(nameof(isNearestVisible));
            }
        }

        private bool _isPercentInfoVisible = true;
        public bool isPercentInfoVisible
        {
            get => _isPercentInfoVisible;
            set
            {
                _isPercentInfoVisible = value;
                onPropertyChanged(nameof(isPercentInfoVisible));
            }
        }

        /// <summary>
        /// Together with grpName, restricts Update All to items whose tmpItemMast.ParentGrpName
        /// compares equal to grpName. col2GridUDTItem compares against grpName without reading this
        /// flag.
        /// </summary>
        private bool _specifyGrp;
        public bool specifyGrp
        {
            get => _specifyGrp;
            set
            {
                _specifyGrp = value;
                onPropertyChanged(nameof(specifyGrp));
            }
        }

        private string _grpName = "";
        public string grpName
        {
            get => _grpName;
            set
            {
                _grpName = value;
                onPropertyChanged(nameof(grpName));
            }
        }

        private bool _updateMSP;
        public bool updateMSP
        {
            get => _updateMSP;
            set
            {
                _updateMSP = value;
                onPropertyChanged(nameof(updateMSP));
            }
        }

        public string currencySymbol => CompSettings.CurSymbol;

        /// <summary>
        /// Status-bar label bound below the grid: shows which purchase price the
        /// "New Sales Price" column is computed from for the currently selected
        /// grid row, e.g. "Effective Purchase Price Calculated on the Basis of :
        /// All Incl. Price".
        /// </summary>
        private string _effectivePriceCalcBasis = "";
        public string effectivePriceCalcBasis
        {
            get => _effectivePriceCalcBasis;
            set
            {
                _effectivePriceCalcBasis = value;
                onPropertyChanged(nameof(effectivePriceCalcBasis));
            }
        }

        /// <summary>
        /// canModify returns a delegate that is invoked here. Because the property is
        /// expression-bodied, the rights check runs on every read.
        /// </summary>
        public bool canUpdateInMaster => MasterPolicy.canModify((int)modEnum.enmItemType.ictItemMast)();

        /// <summary>Update All from the header fields.</summary>
        public ICommand updateGridCommand { get; }
        /// <summary>Ok — update Item Master, then close.</summary>
        public ICommand okCommand { get; }
        public ICommand quitCommand { get; }

        public UpdateItemSalesPriceFromPurchasePriceViewModel()
        {
            // Populate the combobox option collections.
            setInputControls();

            // The commands are created after the option lists are filled. Each wraps a private
            // handler and ignores the command parameter.
            updateGridCommand = new RelayCommand(_ => cmdUpdateGrid_Click());
            okCommand = new RelayCommand(_ => cmdOk_Click());
            quitCommand = new RelayCommand(_ => cmdQuit_Click());
        }

        // ------------------------------------------------------------------
        // SETUP (populates combo box options; called once from the ctor)
        // ------------------------------------------------------------------
        private void setInputControls()
        {
            ppBasisOptions.Clear();
            ppBasisOptions.Add(BASIS_LISTPRICE);
            ppBasisOptions.Add(BASIS_DISCOUNTED);
            ppBasisOptions.Add(BASIS_EFFECTIVE);
            ppBasisOptions.Add(BASIS_ALL_INCLUSIVE);

            spFromPPModeOptions.Clear();
            spFromPPModeOptions.Add(MODE_PERCENTAGE);
            spFromPPModeOptions.Add(MODE_PERCENTAGE_INCLUSIVE);
            spFromPPModeOptions.Add(MODE_ABSOLUTE);

            roundOffOptions.Clear();
            roundOffOptions.Add(ROUNDOFF_UPPER);
            roundOffOptions.Add(ROUNDOFF_LOWER);
            roundOffOptions.Add(ROUNDOFF_AUTO);
            roundOffOptions.Add(ROUNDOFF_NONE);
        }

        /// <summary>
        /// Takes the items and the voucher being saved, then loads the header
        /// and the grid.
        /// </summary>
        public void setData(List<ItemDetail> p_ItemCol, Controller.DTOs.InvoiceDTO p_VchData)
        {
            // A null item list becomes an empty one, so the later loops run zero times. The grid
            // and header are built immediately; until setData runs, rows is empty and m_VchData is
            // unset.
            m_ColData = p_ItemCol ?? new List<ItemDetail>();
            m_VchData = p_VchData;
            loadData();
        }

        /// <summary>The (re-priced) items the caller continues processing with.</summary>
        public List<ItemDetail> getData() => m_ColData;

        /// <summary>
        /// Fills the grid, then reads the silent config
        /// "SP From PP Config At Vch Saving" entry into the header fields.
        /// </summary>
        private void loadData()
        {
            // The grid is built before the header is read, so the first pricing pass uses each
            // item's stored tmpItemMast settings rather than the header fields.
            loadGrdData();

            _loadingHeader = true;
            try
            {
                // A blank config selects List Price, percentage mode and romSimple (shown as
                // Automatic), and leaves the items untouched. Otherwise the string is read as
                // basis;mode;value;round-off mode;nearest-to, the order action writes it in, and
                // parts missing from the end keep their current values.
                m_SilentConfig = new OtherServicesExt().getSilentConfig();
                string strConfig = m_SilentConfig.SPFromPPConfigAtVchSaving;

                if (CommonFnc.blankStr(strConfig))
                {
                    selectedPPBasis         = purcPriceBasis2Name((int)modEnum.enmPurcPriceBasis.pbListPrice);
                    selectedSPFromPPMode    = spFromPPMode2Name((int)modEnum.enmSPFromPPMode.modePercentage);
                    selectedRoundOffMode    = roundOffMode2Name((int)modEnum.enmRoundOffMode.romSimple);
                }
                else
                {
                    string[] strValue = strConfig.Split(';');
                    // A string with fewer than two parts sets no header field.
                    if (strValue.Length > 1)
                    {
                        selectedPPBasis      = purcPriceBasis2Name(CommonFnc.Text2Int(strValue[0]));
                        selectedSPFromPPMode = spFromPPMode2Name(CommonFnc.Text2Int(strValue[1]));
                        if (strValue.Length > 2)
                        {
                            double pct = CommonFnc.Text2Dbl(strValue[2]);
                            // The value is reformatted with the currency decimals, so 12.5 with
                            // CurDecimal 2 becomes "12.50". The setter does not validate it
                            // because _loadingHeader is set.
                            value = pct.ToString("F" + CompSettings.CurDecimal);
                        }
                        if (strValue.Length > 3)
                        {
                            selectedRoundOffMode = roundOffMode2Name(CommonFnc.Text2Int(strValue[3]));
                        }
                        if (strValue.Length > 4)
                        {
                            nearestRounding = CommonFnc.Text2Int(strValue[4]).ToString();
                        }
                    }

                    // The setters skipped their handlers, so these passes apply the loaded basis,
                    // mode and value to every item and row. Round-off mode and nearest-to are not
                    // written to the items here.
                    updateEffectivePriceInGrid();
                    updateSPFromPPModeInGrid();
                    updateSPFromPPValueInGrid();
                    refreshGrid();
                }
            }
            finally
            {
                // Cleared in finally, so an exception while reading the config cannot leave the
                // setters silent for the rest of the dialog.
                _loadingHeader = false;
            }
            // Recomputed after the flag is cleared, because the mode setter skipped its handler
            // during loading. The percent info is hidden only in absolute-amount mode.
            isPercentInfoVisible = spFromPPName2Mode(selectedSPFromPPMode) != (int)modEnum.enmSPFromPPMode.modeAbsolute;
        }

        private void loadGrdData()
        {
            // The copy starts m_ItemData with the same objects in the same order as m_ColData, but
            // as a separate list.
            col2GridUDTItem(new List<ItemDetail>(m_ColData), m_SortAscnd);
        }

        /// <summary>
        /// Fills the grid (rows) from the passed items and keeps the list in
        /// m_ItemData, so the grid edit handlers mutate the caller's objects.
        /// </summary>
        private void col2GridUDTItem(List<ItemDetail> p_ItemCol, bool p_Sorted)
        {
            // m_ItemData becomes the passed list; after a sort that is the sorted list, so row
            // positions follow it.
            m_ItemData = p_ItemCol ?? new List<ItemDetail>();

            rows.Clear();

            foreach (ItemDetail ItemData in m_ItemData)
            {
                // An item without tmpItemMast gets no row, but it stays in m_ItemData.
                if (ItemData?.tmpItemMast == null) continue;

                double decBuyRate = new OtherServicesExt().calcPriceToUpdateSPFromPP(ItemData, m_VchData);
                // The voucher MRP is shown when it is non-zero; otherwise the master MRP is shown.
                double decMRP = !CommonFnc.IfZero(ItemData.ItemMRP) ? ItemData.ItemMRP : ItemData.tmpItemMast.MRP;

                var row = new SPFromPPRow
                {
                    ItemName = ItemData.ItemName,
                    ItemGroup = ItemData.tmpItemMast.ParentGrpName ?? "",
                    MRP = decMRP,
                    UnitName = ItemData.UnitName,
                    ListPrice = ItemData.ListPrice,
                    PurchasePrice = decBuyRate,
                    Value = ItemData.tmpItemMast.SPFromPPValue,
                    ValueSuffix = modeSuffix(ItemData.tmpItemMast.SPFromPPMode),
                    CurrentSalePrice = currentSalePriceForUnit(ItemData),
                };

                // Only items whose master group compares equal to grpName get a fresh price from
                // their stored tmpItemMast settings, and that price overwrites their SalesPrice.
                // All other items show their existing SalesPrice unchanged.
                bool inGroup = CommonFnc.CompareStr(ItemData.tmpItemMast.ParentGrpName, grpName, false) == 0;
                if (inGroup)
                {
                    row.NewSalePrice = CommonFnc.CalculateSPFromPPValue(
                        decBuyRate,
                        ItemData.tmpItemMast.SPFromPPMode,
                        ItemData.tmpItemMast.SPFromPPValue,
                        ItemData.tmpItemMast.SPFromPPRoundOffLimit,
                        ItemData.tmpItemMast.SPFromPPRoundOffNearestTo);
                    ItemData.SalesPrice = row.NewSalePrice;
                }
                else
                {
                    row.NewSalePrice = ItemData.SalesPrice;
                }

                rows.Add(row);
            }

            refreshGrid();
        }

        /// <summary>Current sales price of the item in the row's unit.</summary>
        private double currentSalePriceForUnit(ItemDetail ItemData)
        {
            ItemDTO tmpItem = ItemData.tmpItemMast;
            // The row's unit name decides which stored price is used: main (SalePrice), alt
            // (SalePriceDU) or packing (SalePricePU). For any other unit the main price is scaled;
            // for example, SalePrice 10 with a factor of 12 from GetUCFactorForUnit gives 120.
            if (CommonFnc.CompareStr(ItemData.UnitName, tmpItem.MainUnitName, false) == 0)
                return tmpItem.SalePrice;
            if (CommonFnc.CompareStr(ItemData.UnitName, tmpItem.AltUnitName, false) == 0)
                return tmpItem.SalePriceDU;
            if (CommonFnc.CompareStr(ItemData.UnitName, tmpItem.PackingUnitName, false) == 0)
                return tmpItem.SalePricePU;
            return tmpItem.SalePrice * Helpers.CommonFunctions.GetUCFactorForUnit(ItemData.ItemName, ItemData.UnitName, tmpItem, true);
        }

        // ------------------------------------------------------------------
        // txtPPBasis_ValidateEntry / txtSPFromPPMode_ValidateEntry /
        // txtValue_ValidateEntry and txtRoundOffMode_ValidateEntry
        // ------------------------------------------------------------------
        private void txtPPBasis_ValidateEntry()
        {
            updateEffectivePriceInGrid();
            refreshGrid();
        }

        private void txtSPFromPPMode_ValidateEntry()
        {
            isPercentInfoVisible = spFromPPName2Mode(selectedSPFromPPMode) != (int)modEnum.enmSPFromPPMode.modeAbsolute;
            updateSPFromPPModeInGrid();
            refreshGrid();
        }

        private void txtValue_ValidateEntry()
        {
            // Only inclusive-percentage mode caps the value at 100. For 120, the error is shown
            // and the value is reset to zero in currency format, such as "0.00". That assignment
            // re-enters the setter, passes this check and pushes 0 into every item, so the return
            // here avoids pushing the rejected value.
            if (spFromPPName2Mode(selectedSPFromPPMode) == (int)modEnum.enmSPFromPPMode.modePercentageInclusive
                && CommonFnc.Text2Dbl(value) > 100)
            {
                PopupService.Instance.ShowError("Invalid Data!", "Percentage inclusive value cannot be greater than 100.");
                int zero = 0;
                value = zero.ToString("F" + CompSettings.CurDecimal);
                return;
            }
            updateSPFromPPValueInGrid();
            refreshGrid();
        }

        private void txtRoundOffMode_ValidateEntry()
        {
            // The nearest-to field is hidden only when round-off is None.
            isNearestVisible = roundOffName2Mode(selectedRoundOffMode) != (int)modEnum.enmRoundOffMode.romNone;
        }

        /// <summary>
        /// The mark-up value must not be 0.  Used by grdItem_MyColEntryDone.
        /// </summary>
        public void txtMarkUp_ValidateEntry(double p_Value)
        {
            // Only shows a warning; the caller continues with the zero value.
            if (CommonFnc.IfZero(p_Value))
            {
                PopupService.Instance.FieldInvalidMsg("'Increase By' Field value cannot be 0.", "Invalid Data!");
            }
        }

        // ------------------------------------------------------------------
        // cmdUpdateGrid_Click() — "Update All" from the header fields
        // ------------------------------------------------------------------
        private void cmdUpdateGrid_Click()
        {
            // The snapshot is taken from m_ItemData before the rights check. updateItemsInGrid
            // searches it by SrNo to decide whether a row is priced from the header values or from
            // the item's own settings.
            m_ItemsInGridCol = CommonFnc.convertItemArr2Col(m_ItemData);

            if (!MasterPolicy.canModify((int)modEnum.enmItemType.ictItemMast)())
            {
                PopupService.Instance.ShowError("Can't Modify !", "You don't have rights to modify Sales Price.");
                return;
            }

            // After a header click the rows follow sorted order, so m_ColData is sorted the same
            // way to line up by position. getSortedItemCol also drops blank-named items, so that
            // list can be shorter than rows.
            if (m_SortAscnd || m_SortDscnd)
            {
                List<ItemDetail> colItemDetail = getSortedItemCol(m_ColData, m_SortAscnd);
                updateItemsInGrid(colItemDetail);
            }
            else
            {
                updateItemsInGrid(m_ColData);
            }
            refreshGrid();
        }

        /// <summary>Applies the header fields to the items and re-prices the grid rows.</summary>
        private void updateItemsInGrid(List<ItemDetail> p_ItemCol)
        {
            // The header values are read once and reused for every item. The loop stops at the
            // shorter of the item list and rows, pairing them by index.
            int basis = purcPriceName2Basis(selectedPPBasis);
            int roundOffMode = roundOffName2Mode(selectedRoundOffMode);
            int nearestTo = CommonFnc.Text2Int(nearestRounding);
            int mode = spFromPPName2Mode(selectedSPFromPPMode);
            double percent = CommonFnc.Text2Dbl(value);

            for (int I = 0; I < p_ItemCol.Count && I < rows.Count; I++)
            {
                ItemDetail pItemData = p_ItemCol[I];
                if (pItemData?.tmpItemMast == null) continue;
                if (CommonFnc.blankStr(pItemData.ItemName)) continue;

                bool blnExistInGridUDT = false;
                ItemDetail pItemDataInGridUDT = null;
                // Linear search by SrNo; if SrNo values repeat, the first match wins. A found item
                // replaces the list entry for the rest of the loop.
                foreach (ItemDetail gridItem in m_ItemsInGridCol)
                {
                    if (gridItem.SrNo == pItemData.SrNo)
                    {
                        blnExistInGridUDT = true;
                        pItemDataInGridUDT = gridItem;
                        break;
                    }
                }
                // Keep m_ItemData (the edit-tracking copy) in sync.
                if (I < m_ItemData.Count)
                    m_ItemData[I] = blnExistInGridUDT ? pItemDataInGridUDT : pItemData;
                pItemData = blnExistInGridUDT ? pItemDataInGridUDT : pItemData;

                bool blnAvailableInGrpFilter = checkIfIncludeItem(pItemData);

                // Items outside the group filter keep their own basis, round-off settings and
                // mode. SPFromPPValue is not written here in either case.
                if (blnAvailableInGrpFilter)
                {
                    pItemData.tmpItemMast.SPFromPPBasis = basis;
                    pItemData.tmpItemMast.SPFromPPRoundOffLimit = roundOffMode;
                    pItemData.tmpItemMast.SPFromPPRoundOffNearestTo = nearestTo;
                    pItemData.tmpItemMast.SPFromPPMode = mode;
                }

                // The purchase price is recomputed for every paired row, including rows outside
                // the group filter.
                double decBuyRate = new OtherServicesExt().calcPriceToUpdateSPFromPP(pItemData, m_VchData);

                rows[I].PurchasePrice = decBuyRate;
                // The header value is shown only when it is non-zero and the item passes the
                // filter. A header value of 0 leaves the row showing the item's stored
                // SPFromPPValue and its own mode suffix.
                if (CommonFnc.IfNotZero(percent) & blnAvailableInGrpFilter)
                {
                    rows[I].Value = percent;
                    rows[I].ValueSuffix = modeSuffix(mode);
                }
                else
                {
                    rows[I].Value = pItemData.tmpItemMast.SPFromPPValue;
                    rows[I].ValueSuffix = modeSuffix(pItemData.tmpItemMast.SPFromPPMode);
                }

                if (blnAvailableInGrpFilter)
                {
                    // A matched item is priced from the header fields, an unmatched one from its
                    // tmpItemMast settings; either result becomes its SalesPrice. Filtered-out
                    // items keep the SalesPrice they had.
                    double calcVal = blnExistInGridUDT
                        ? CommonFnc.CalculateSPFromPPValue(decBuyRate, mode, percent, roundOffMode, nearestTo)
                        : CommonFnc.CalculateSPFromPPValue(decBuyRate, pItemData.tmpItemMast.SPFromPPMode, pItemData.tmpItemMast.SPFromPPValue, pItemData.tmpItemMast.SPFromPPRoundOffLimit, pItemData.tmpItemMast.SPFromPPRoundOffNearestTo);
                    rows[I].NewSalePrice = calcVal;
                    pItemData.SalesPrice = calcVal;
                }
                else
                {
                    rows[I].NewSalePrice = pItemData.SalesPrice;
                }

                rows[I].ItemName = pItemData.ItemName;
                rows[I].ItemGroup = pItemData.tmpItemMast.ParentGrpName ?? "";
                rows[I].MRP = !CommonFnc.IfZero(pItemData.ItemMRP) ? pItemData.ItemMRP : pItemData.tmpItemMast.MRP;
                rows[I].UnitName = pItemData.UnitName;
                rows[I].ListPrice = pItemData.ListPrice;
                rows[I].CurrentSalePrice = currentSalePriceForUnit(pItemData);
            }
        }

        /// <summary>
        /// When "Specify Group" is checked, only items whose ParentGrpName equals
        /// the typed Group (grpName) are updated; otherwise all items in the grid
        /// are updated.
        /// </summary>
        private bool checkIfIncludeItem(ItemDetail pItemData)
        {
            // With specifyGrp off, every item passes.
            if (!specifyGrp) return true;
            return CommonFnc.CompareStr(grpName, pItemData.tmpItemMast.ParentGrpName, false) == 0;
        }

        /// <summary>Refreshes PurchasePrice per the selected basis.</summary>
        private void updateEffectivePriceInGrid()
        {
            // The header basis is applied to every named item, whatever specifyGrp says; only
            // Update All honours the group filter.
            int basis = purcPriceName2Basis(selectedPPBasis);
            for (int I = 0; I < m_ItemData.Count; I++)
            {
                ItemDetail pItemData = m_ItemData[I];
                if (pItemData?.tmpItemMast == null) continue;
                if (CommonFnc.blankStr(pItemData.ItemName)) continue;
                // The basis is stored on the item before calcPriceToUpdateSPFromPP is called with
                // it. Only PurchasePrice changes on the row.
                pItemData.tmpItemMast.SPFromPPBasis = basis;
                double decBuyRate = new OtherServicesExt().calcPriceToUpdateSPFromPP(pItemData, m_VchData);
                if (I < rows.Count) rows[I].PurchasePrice = decBuyRate;
            }
        }

        /// <summary>Updates tmpItemMast.SPFromPPMode per selected mode.</summary>
        private void updateSPFromPPModeInGrid()
        {
            // The mode is applied to every named item, ignoring the group filter, and only the row
            // suffix is refreshed.
            int mode = spFromPPName2Mode(selectedSPFromPPMode);
            for (int I = 0; I < m_ItemData.Count; I++)
            {
                ItemDetail pItemData = m_ItemData[I];
                if (pItemData?.tmpItemMast == null) continue;
                if (CommonFnc.blankStr(pItemData.ItemName)) continue;
                pItemData.tmpItemMast.SPFromPPMode = mode;
                if (I < rows.Count) rows[I].ValueSuffix = modeSuffix(mode);
            }
        }

        /// <summary>Sets tmpItemMast.SPFromPPValue from the header value field.</summary>
        private void updateSPFromPPValueInGrid()
        {
            double percent = CommonFnc.Text2Dbl(value);
            for (int I = 0; I < m_ItemData.Count; I++)
            {
                ItemDetail pItemData = m_ItemData[I];
                if (pItemData?.tmpItemMast == null) continue;
                if (CommonFnc.blankStr(pItemData.ItemName)) continue;
                // Every named item receives the same value, overwriting any earlier per-row Value
                // edits.
                pItemData.tmpItemMast.SPFromPPValue = percent;
                if (I < rows.Count) rows[I].Value = percent;
            }
        }

        // -- Edit binding --

        /// <summary>
        /// Writes the edited cell's text back to the row's item.
        /// </summary>
        public void grdItem_MyGridTextChanged(int p_Row, int p_Col, string p_Contents)
        {
            // Edits outside either list are ignored; rows and m_ItemData are indexed by the same
            // position.
            if (p_Row < 0 || p_Row >= rows.Count || p_Row >= m_ItemData.Count) return;

            var pItemData = m_ItemData[p_Row];
            if (pItemData == null) return;

            switch (p_Col)
            {
                case COL_ITEM_NAME:
                    pItemData.ItemName = p_Contents;
                    rows[p_Row].ItemName = p_Contents;
                    break;
                case COL_ITEM_GROUP:
                    // The group edit goes to tmpParentGrpName, which blankEntryItem reads. The
                    // group filter and the sort read tmpItemMast.ParentGrpName instead.
                    pItemData.tmpParentGrpName = p_Contents;
                    rows[p_Row].ItemGroup = p_Contents;
                    break;
                case COL_UNIT:
                    pItemData.UnitName = p_Contents;
                    rows[p_Row].UnitName = p_Contents;
                    break;
                case COL_VALUE:
                    // Only stores the value; the new price is computed afterwards in
                    // grdItem_MyColEntryDone.
                    double pct = CommonFnc.Text2Dbl(p_Contents);
                    if (pItemData.tmpItemMast != null) pItemData.tmpItemMast.SPFromPPValue = pct;
                    rows[p_Row].Value = pct;
                    break;
                case COL_NEW_SALE_PRICE:
                    double spRate = CommonFnc.Text2Dbl(p_Contents);
                    // A typed New Sales Price becomes the item's SalesPrice directly. It stays
                    // until a later recompute of that row overwrites it.
                    pItemData.SalesPrice = spRate;
                    rows[p_Row].NewSalePrice = spRate;
                    break;
            }
        }

        // -- Structural changes --

        /// <summary>
        /// Removes a deleted grid row from the grid data and from the item list.
        /// </summary>
        public void grdItem_MyRowDeleted(int RowNo)
        {
            // Keep m_ColData in sync.
            if (RowNo < 0 || RowNo >= m_ItemData.Count) return;
            // Matching is by SrNo because the two lists can be in different orders after sorting.
            // Only the first match is removed from m_ColData; the row is then removed from
            // m_ItemData and rows at the same position.
            for (int I = 0; I < m_ColData.Count; I++)
            {
                if (m_ItemData[RowNo].SrNo == m_ColData[I].SrNo)
                {
                    m_ColData.RemoveAt(I);
                    break;
                }
            }
            m_ItemData.RemoveAt(RowNo);
            if (RowNo < rows.Count) rows.RemoveAt(RowNo);
            refreshGrid();
        }

        // ------------------------------------------------------------------
        // Validate-field handlers (txtRoundOffNearestVal_LostFocus etc.)
        // ------------------------------------------------------------------
        public void txtRoundOffNearestVal_LostFocus()
        {
            // Skipped when round-off is None, because the field is hidden then. Zero and values
            // above 100 are both reset to "1"; for example, 150 shows the error and becomes "1".
            if (!isNearestVisible) return;

            int nearestValue = CommonFnc.Text2Int(nearestRounding);
            if (nearestValue == 0)
            {
                PopupService.Instance.ShowError("Invalid Data!", "Round off nearest to value cannot be Zero.");
                nearestRounding = "1";
                return;
            }
            if (nearestValue > 100)
            {
                PopupService.Instance.ShowError("Invalid Data!", "Round off nearest to value cannot be greater than 100.");
                nearestRounding = "1";
            }
        }

        // ------------------------------------------------------------------
        // Small UI/bind helpers
        // ------------------------------------------------------------------

        private void refreshGrid() => GridRefreshRequested?.Invoke();

        /// <summary>
        /// Collects the grid items from the first to the last non-blank row;
        /// a blank row between filled rows is reported and fails the check.
        /// </summary>
        private bool gridUDTItem2Col(out List<ItemDetail> p_ItemCol)
        {
            bool blnItemFound = false;
            bool blnValid = true;
            p_ItemCol = new List<ItemDetail>();

            // Scans from the last row back. Trailing blank rows are skipped, and once an item has
            // been found, any blank row above it fails the check. For rows A, blank, B, blank, the
            // scan skips row 4, keeps B, then reports "Row No. - 2 is blank" and returns false
            // with a null list. Inserting at index 0 keeps the original order.
            for (int I = m_ItemData.Count - 1; I >= 0; I--)
            {
                ItemDetail pItemData = m_ItemData[I];
                if (blankEntryItem(pItemData))
                {
                    if (blnItemFound)
                    {
                        PopupService.Instance.FieldInvalidMsg("Row No. - " + (I + 1) + " is blank.", "Invalid Data !!");
                        p_ItemCol = null;
                        blnValid = false;
                        break;
                    }
                    continue;
                }

                blnItemFound = true;
                p_ItemCol.Insert(0, pItemData);
            }
            return blnValid;
        }

        /// <summary>True when the row holds no item data.</summary>
        private bool blankEntryItem(ItemDetail p_udtData)
        {
            // A row is blank when its name, group, discount and compound discount are all empty. A
            // filled name or group always makes it non-blank. If only the discount fields are
            // filled, the row still counts as blank when MarkupPercent is 0 and BlankCompDiscStr
            // reports CompoundMarkup blank.
            if (p_udtData == null) return true;

            bool blnNameBlank = string.IsNullOrEmpty((p_udtData.ItemName ?? "").Trim());
            bool blnGrpBlank = string.IsNullOrEmpty((p_udtData.tmpParentGrpName ?? "").Trim());

            if (!blnNameBlank || !blnGrpBlank || p_udtData.DiscountPercent != 0 || !CommonFnc.BlankCompDiscStr(p_udtData.CompoundDiscount))
            {
                if (blnNameBlank && blnGrpBlank && p_udtData.MarkupPercent == 0)
                    return CommonFnc.BlankCompDiscStr(p_udtData.CompoundMarkup);
                return false;
            }
            return true;
        }

        // -- Sort on grid header click --

        /// <summary>
        /// Toggles asc/desc sort by Group, then Item Name, and re-renders the grid.
        /// </summary>
        public void grdItem_click(int p_Col)
        {
            // Only the Group header sorts. Clicks alternate: from unsorted or descending, the next
            // click sorts ascending.
            if (p_Col != COL_ITEM_GROUP) return;

            if (!m_SortAscnd)
            {
                m_SortAscnd = true;
                m_SortDscnd = false;
            }
            else if (!m_SortDscnd)
            {
                m_SortAscnd = false;
                m_SortDscnd = true;
            }
            // Rebuilding through col2GridUDTItem replaces m_ItemData with the sorted list. It also
            // re-prices items in grpName's group from their stored settings, and the sort drops
            // blank-named items.
            var sorted = getSortedItemCol(CommonFnc.convertItemArr2Col(m_ItemData), m_SortAscnd);
            col2GridUDTItem(sorted, true);
            refreshGrid();
        }

        /// <summary>
        /// Recomputes the new sales price after the value column is edited.
        /// </summary>
        public void grdItem_MyColEntryDone(int p_Row, int p_Col)
        {
            // Only Value edits trigger a recompute. It uses the value grdItem_MyGridTextChanged
            // already stored on the item, together with the item's own mode and round-off
            // settings.
            if (p_Col != COL_VALUE) return;
            if (p_Row < 0 || p_Row >= m_ItemData.Count || p_Row >= rows.Count) return;

            var pItemData = m_ItemData[p_Row];
            if (pItemData?.tmpItemMast == null) return;
            if (CommonFnc.blankStr(pItemData.ItemName)) return;

            // The zero check only warns; the price is still recomputed below.
            txtMarkUp_ValidateEntry(pItemData.tmpItemMast.SPFromPPValue);

            double SPRate = CommonFnc.CalculateSPFromPPValue(
                new OtherServicesExt().calcPriceToUpdateSPFromPP(pItemData, m_VchData),
                pItemData.tmpItemMast.SPFromPPMode,
                pItemData.tmpItemMast.SPFromPPValue,
                pItemData.tmpItemMast.SPFromPPRoundOffLimit,
                pItemData.tmpItemMast.SPFromPPRoundOffNearestTo);

            rows[p_Row].NewSalePrice = SPRate;
            pItemData.SalesPrice = SPRate;
            refreshGrid();
        }

        /// <summary>
        /// Blocks leaving a row whose Item Name is blank. Returns false to block
        /// the row change.
        /// </summary>
        public bool grdItem_ValidateRow(int p_RowNo)
        {
            // p_RowNo is one-based, so row 3 checks m_ItemData[2]. Row 0, or a row past the end of
            // the list, is always allowed.
            if (p_RowNo <= 0) return true;
            if (p_RowNo - 1 >= m_ItemData.Count) return true;
            if (CommonFnc.blankStr(m_ItemData[p_RowNo - 1]?.ItemName))
            {
                PopupService.Instance.FieldInvalidMsg("Invalid Data in Row - " + p_RowNo, "Invalid Data !!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows the effective purchase price basis label for the newly-current row.
        /// </summary>
        public void grdItem_RowColChange(int p_Row)
        {
            // The label is cleared for rows with no named item or no master. Otherwise it names
            // the basis stored on that item, which the basis setter or Update All may have
            // changed.
            if (p_Row < 0 || p_Row >= m_ItemData.Count || CommonFnc.blankStr(m_ItemData[p_Row]?.ItemName) || m_ItemData[p_Row].tmpItemMast == null)
            {
                effectivePriceCalcBasis = "";
                return;
            }

            int basis = m_ItemData[p_Row].tmpItemMast.SPFromPPBasis;
            effectivePriceCalcBasis = "Effective Purchase Price Calculated on the Basis of : " + new OtherServicesExt().sPFromPPBasis2Name(basis);
        }

        /// <summary>Clears the basis label.</summary>
        public void grdItem_MyLostFocus()
        {
            effectivePriceCalcBasis = "";
        }

        /// <summary>
        /// Ok calls action directly; only F2 checks modify rights first.
        /// </summary>
        private void cmdOk_Click() => action();

        private void cmdQuit_Click()
        {
            // EntryDone is cleared before closing, even if action set it earlier.
            EntryDone = false;
            RequestClose?.Invoke();
        }

        /// <summary>
        /// Asks for confirmation before closing without updating.
        /// </summary>
        public void form_KeyPress()
        {
            // Quits only on Yes; on No the dialog stays open.
            if (PopupService.Instance.AskYesNo("Sales Price will not be updated for any Item. Do you want to Continue ?", "Proceed!"))
            {
                cmdQuit_Click();
            }
        }

        public void form_KeyDown_F2()
        {
            // Without modify rights, F2 shows the message and closes the dialog with EntryDone
            // false instead of returning to the grid.
            if (!MasterPolicy.canModify((int)modEnum.enmItemType.ictItemMast)())
            {
                PopupService.Instance.ShowError("Can't Modify !", "You don't have rights to modify Sales Price in Item Master(s).");
                cmdQuit_Click();
                return;
            }
            action();
        }

        /// <summary>
        /// Checks the grid, and (when the user confirms) updates Item Master's
        /// sale prices, stores the header config in the silent config, then closes.
        /// </summary>
        private void action()
        {
            // Reset first, so a failed grid check leaves EntryDone false.
            EntryDone = false;
            // If the grid check fails, the update is skipped, but the header is still written to
            // the config and the dialog closes.
            if (gridUDTItem2Col(out List<ItemDetail> retItemCol))
            {
                var itemCol = CommonFnc.convertItemArr2Col(m_ItemData);
                if (itemCol.Count > 0)
                {
                    foreach (var itemData in itemCol)
                    {
                        // One item with a non-zero SalesPrice is enough. If none has one, the
                        // method returns and the dialog stays open without saving the config.
                        if (CommonFnc.IfNotZero(itemData.SalesPrice))
                        {
                            EntryDone = true;
                            break;
                        }
                    }
                }

                if (!EntryDone)
                {
                    PopupService.Instance.ShowError("Can't Update !", "Sales Price is not updated for any Item.");
                    return;
                }

                if (PopupService.Instance.AskYesNo("Do you want to Update Sales Price in Item Master?", "Update Sales Price!"))
                {
                    string itemCode = "";
                    // ItemService receives the items, the basis, the MSP flag and the voucher. Its
                    // return value is shown as the updated item count, and any text it puts in
                    // itemCode is shown first as an error.
                    int rows = new ItemService().updateSPFromPPInItemMaster(itemCol, purcPriceName2Basis(selectedPPBasis), updateMSP, m_VchData, ref itemCode);

                    if (!CommonFnc.blankStr(itemCode))
                    {
                        PopupService.Instance.ShowError("Not Saved !", itemCode);
                    }
                    PopupService.Instance.ShowInfo("Sales Price Updated!", "Sales Price of " + rows + " Item(s) is updated according to Purchase Price.");
                }
            }

            // Declining the Yes/No prompt still reaches this point. The parts are written in the
            // order loadData reads them: basis, mode, value, round-off mode, nearest-to.
            string strVal = purcPriceName2Basis(selectedPPBasis) + ";"
                          + spFromPPName2Mode(selectedSPFromPPMode) + ";"
                          + CommonFnc.Text2Dbl(value) + ";"
                          + roundOffName2Mode(selectedRoundOffMode) + ";"
                          + CommonFnc.Text2Int(nearestRounding);

            m_SilentConfig.SPFromPPConfigAtVchSaving = strVal;
            RequestClose?.Invoke();
        }

        // ------------------------------------------------------------------
        // getSortedItemCol — sorts by Group, then Item Name
        // ------------------------------------------------------------------
        private List<ItemDetail> getSortedItemCol(List<ItemDetail> p_ItemCol, bool p_Ascending)
        {
            // A null list gives an empty result, and null or blank-named items are dropped.
            // Descending applies to the group only: with groups A and B, B's items come first,
            // each group still in ascending name order.
            if (p_ItemCol == null) return new List<ItemDetail>();
            var comparer = StringComparer.OrdinalIgnoreCase;
            var validItems = p_ItemCol.Where(it => it != null && !CommonFnc.blankStr(it.ItemName)).ToList();

            return p_Ascending
                ? validItems.OrderBy(it => it.tmpItemMast?.ParentGrpName ?? "", comparer)
                            .ThenBy(it => it.ItemName ?? "", comparer).ToList()
                : validItems.OrderByDescending(it => it.tmpItemMast?.ParentGrpName ?? "", comparer)
                            .ThenBy(it => it.ItemName ?? "", comparer).ToList();
        }

        // ------------------------------------------------------------------
        // Enum <-> display-string helpers
        // ------------------------------------------------------------------
        private string modeSuffix(int mode) => mode switch
        {
            (int)modEnum.enmSPFromPPMode.modePercentage => "%",
            (int)modEnum.enmSPFromPPMode.modePercentageInclusive => "% Incl.",
            _ => CompSettings.CurSymbol,
        };

        /// <summary>
        /// Each name helper maps unrecognised input to a default: basis to List Price, mode to Add
        /// Absolute Amount, round-off to Automatic. A stored number that matches no case therefore
        /// comes back as that default.
        /// </summary>
        private string purcPriceBasis2Name(int p_Basis) => p_Basis switch
        {
            (int)modEnum.enmPurcPriceBasis.pbAfterDiscount => BASIS_DISCOUNTED,
            (int)modEnum.enmPurcPriceBasis.pbPhysical => BASIS_EFFECTIVE,
            (int)modEnum.enmPurcPriceBasis.pbAllIncl => BASIS_ALL_INCLUSIVE,
            _ => BASIS_LISTPRICE,
        };

        private int purcPriceName2Basis(string p_Name) => p_Name switch
        {
            BASIS_DISCOUNTED => (int)modEnum.enmPurcPriceBasis.pbAfterDiscount,
            BASIS_EFFECTIVE => (int)modEnum.enmPurcPriceBasis.pbPhysical,
            BASIS_ALL_INCLUSIVE => (int)modEnum.enmPurcPriceBasis.pbAllIncl,
            _ => (int)modEnum.enmPurcPriceBasis.pbListPrice,
        };

        private string spFromPPMode2Name(int p_Mode) => p_Mode switch
        {
            (int)modEnum.enmSPFromPPMode.modePercentage => MODE_PERCENTAGE,
            (int)modEnum.enmSPFromPPMode.modePercentageInclusive => MODE_PERCENTAGE_INCLUSIVE,
            _ => MODE_ABSOLUTE,
        };

        private int spFromPPName2Mode(string p_Name) => p_Name switch
        {
            MODE_PERCENTAGE => (int)modEnum.enmSPFromPPMode.modePercentage,
            MODE_PERCENTAGE_INCLUSIVE => (int)modEnum.enmSPFromPPMode.modePercentageInclusive,
            _ => (int)modEnum.enmSPFromPPMode.modeAbsolute,
        };

        /// <summary>
        /// romSimple and any unlisted value both display as Automatic, and Automatic always maps
        /// back to romSimple.
        /// </summary>
        private string roundOffMode2Name(int p_Mode) => p_Mode switch
        {
            (int)modEnum.enmRoundOffMode.romUpper => ROUNDOFF_UPPER,
            (int)modEnum.enmRoundOffMode.romLower => ROUNDOFF_LOWER,
            (int)modEnum.enmRoundOffMode.romNone => ROUNDOFF_NONE,
            _ => ROUNDOFF_AUTO,
        };

        private int roundOffName2Mode(string p_Name) => p_Name switch
        {
            ROUNDOFF_UPPER => (int)modEnum.enmRoundOffMode.romUpper,
            ROUNDOFF_LOWER => (int)modEnum.enmRoundOffMode.romLower,
            ROUNDOFF_NONE => (int)modEnum.enmRoundOffMode.romNone,
            _ => (int)modEnum.enmRoundOffMode.romSimple,
        };
    }
}
