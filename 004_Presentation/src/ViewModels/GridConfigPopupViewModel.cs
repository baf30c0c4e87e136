/*
 * Holds the settings of a 25-row POS invoice grid: each row carries a column's field type, caption
 * and width in inches, plus a default quantity and unit. The constructor builds every row with
 * built-in defaults, then replaces them with the series record stored through
 * VchSeriesConfigService, then zeroes and hides the rows that company settings or the series'
 * discount and markup flags switch off. Row positions 0 to 24 are a fixed contract shared by
 * loading, hiding, validation and saving, so moving a row means changing all four. Saving converts
 * inches back to twips and writes one DTO for the series.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for POS Invoice Grid Config popup.
    /// Data is loaded from and saved to VchSeries DB table columns via VchSeriesConfigService.
    /// </summary>
    public class GridConfigPopupViewModel : ViewModelBase
    {
        // =====================================================================
        // FIELDS
        // =====================================================================

        private readonly VchSeriesConfigService _vchSeriesConfigService;
        /// <summary>
        /// Identifies the series to load and save; zero or negative skips all loading and saving,
        /// as with the parameterless constructor.
        /// </summary>
        private long _seriesCode;
        /// <summary>
        /// Holds the last grid record read from the store; saving builds a fresh DTO instead of
        /// editing this one.
        /// </summary>
        private POSGridConfigDTO? _gridConfigDTO;
        /// <summary>
        /// Stays null when the series code is not positive or loading throws, and then the
        /// discount, markup and price rows are hidden.
        /// </summary>
        private VchConfigDTO? _vchConfigDTO;

        /// <summary>
        /// Kept as text for binding; saving parses it and falls back to 1 when parsing fails.
        /// </summary>
        private string? _defaultQty;
        private string? _defaultUnit;
        private string? _defaultMainUnit;
        private double _totalWidth;
        /// <summary>
        /// These flags drive the unit pick lists: the focus commands open them and choosing a value
        /// closes them.
        /// </summary>
        private bool _isUnitPopupOpen;
        private bool _isMainUnitPopupOpen;
        /// <summary>
        /// Selection backing fields; a non-null change is copied into the matching default unit.
        /// </summary>
        private string? _selectedUnit;
        private string? _selectedMainUnit;

        // =====================================================================
        // CONSTRUCTOR
        // =====================================================================

        public GridConfigPopupViewModel()
            : this(0)
        {
        }

        /// <summary>
        /// The call order matters: FieldTypeOptions must exist before rows are built because every
        /// row shares that list, _vchConfigDTO must be loaded before applyFieldConditions reads it,
        /// and field conditions run after the stored widths so hidden rows end at zero even when a
        /// width was stored for them.
        /// </summary>
        public GridConfigPopupViewModel(long seriesCode)
        {
            _seriesCode = seriesCode;
            _vchSeriesConfigService = new VchSeriesConfigService();

            initializeCollections();
            initializeCommands();
            initializeGridRows();
            setDefaultValues();
            // Both loads swallow their exceptions, so a failed read leaves the built-in defaults
            // in place and the popup still opens.
            loadVchConfig();
            loadGridConfig();
            applyFieldConditions();
            // Width changes already recalculate through each row's handler, so this final call
            // only sets the total in case no width changed.
            calculateTotalWidth();
        }

        // =====================================================================
        // EVENTS
        // =====================================================================

        public event Action? OnSave;
        /// <summary>
        /// BeforeSave is raised at the start of every save attempt, even one that validation then
        /// rejects; OnSave is raised only after validation passes and saveGridConfig has returned.
        /// </summary>
        public event EventHandler? BeforeSave;

        // =====================================================================
        // PROPERTIES
        // =====================================================================

        public ObservableCollection<GridRowModel> GridRows { get; private set; }
        /// <summary>
        /// Always holds the primary unit, plus the alternate and packaging units when the company
        /// settings enable them.
        /// </summary>
        public List<string> UnitOptions { get; private set; }
        /// <summary>
        /// Ordered Fixed, Variable, Semi-Variable; the same list instance is handed to every row.
        /// </summary>
        public List<string> FieldTypeOptions { get; private set; }

        /// <summary>
        /// Defaults to "1"; a stored quantity above zero replaces it as two-decimal text, so 1 is
        /// shown as "1.00".
        /// </summary>
        public string? DefaultQty
        {
            get => _defaultQty;
            set => SetProperty(ref _defaultQty, value);
        }

        public string? DefaultUnit
        {
            get => _defaultUnit;
            set => SetProperty(ref _defaultUnit, value);
        }

        public string? DefaultMainUnit
        {
            get => _defaultMainUnit;
            set => SetProperty(ref _defaultMainUnit, value);
        }

        /// <summary>
        /// Sum of all row widths in inches, hidden rows counting zero; save rejects totals above
        /// 15.
        /// </summary>
        public double TotalWidth
        {
            get => _totalWidth;
            set => SetProperty(ref _totalWidth, value);
        }

        public bool IsUnitPopupOpen
        {
            get => _isUnitPopupOpen;
            set => SetProperty(ref _isUnitPopupOpen, value);
        }

        public bool IsMainUnitPopupOpen
        {
            get => _isMainUnitPopupOpen;
            set => SetProperty(ref _isMainUnitPopupOpen, value);
        }

        /// <summary>
        /// Picking a unit writes it into DefaultUnit and closes the list; reselecting the current
        /// value or clearing to null changes nothing else.
        /// </summary>
        public string? SelectedUnit
        {
            get => _selectedUnit;
            set
            {
                // SetProperty's result is used here as a "value changed" test, so the copy and
                // close only happen on an actual change.
                if (SetProperty(ref _selectedUnit, value) && value != null)
                {
                    DefaultUnit = value;
                    IsUnitPopupOpen = false;
                }
            }
        }

        /// <summary>
        /// Same flow as SelectedUnit, but feeding DefaultMainUnit and the main-unit list.
        /// </summary>
        public string? SelectedMainUnit
        {
            get => _selectedMainUnit;
            set
            {
                if (SetProperty(ref _selectedMainUnit, value) && value != null)
                {
                    DefaultMainUnit = value;
                    IsMainUnitPopupOpen = false;
                }
            }
        }

        /// <summary>
        /// Runs validation, the 15-inch total check and the store write.
        /// </summary>
        public ICommand SaveCommand { get; private set; }
        /// <summary>
        /// Focus commands only open their list; the selection setters close it.
        /// </summary>
        public ICommand UnitFocusCommand { get; private set; }
        public ICommand MainUnitFocusCommand { get; private set; }

        // =====================================================================
        // INITIALIZATION
        // =====================================================================

        private void initializeCollections()
        {
            // Unit names come from CommonFnc.iutNo2Str, so the text shown here matches what
            // iutStr2No must parse back when saving.
            UnitOptions = new List<string>
            {
                CommonFnc.iutNo2Str(ItemUnitTypes.Primary)
            };

            if (CompSettings.AlternateUnit)
            {
                UnitOptions.Add(CommonFnc.iutNo2Str(ItemUnitTypes.Alternate));
            }

            if (CompSettings.PackagingUnit)
            {
                UnitOptions.Add(CommonFnc.iutNo2Str(ItemUnitTypes.Packaging));
            }

            // 3=Fixed, 0=Variable, 2=Semi-Variable
            FieldTypeOptions = new List<string>
            {
                fieldType2Text(3),
                fieldType2Text(0),
                fieldType2Text(2)
            };

            // Emptied here and filled by initializeGridRows, which must run next.
            GridRows = new ObservableCollection<GridRowModel>();
        }

        /// <summary>
        /// The commands ignore their parameter and have no can-execute condition.
        /// </summary>
        private void initializeCommands()
        {
            SaveCommand = new RelayCommand(_ => executeSave());
            UnitFocusCommand = new RelayCommand(_ => IsUnitPopupOpen = true);
            MainUnitFocusCommand = new RelayCommand(_ => IsMainUnitPopupOpen = true);
        }

        /// <summary>
        /// Default widths add up to 14.75 inches: 2.5 for the item name, eleven columns at 0.75
        /// (8.25) and four at 1.0 (4.0), which is just under the 15-inch save limit; every row
        /// starts as field type 0, shown as "Variable".
        /// </summary>
        private void initializeGridRows()
        {
            // 25 rows: item name through net amt
            // Width defines the initial display value per row
            var rowDefinitions = new List<(string Field, int FieldType, string Caption, double Width)>
            {
                ("Item Name", 0, "Item Name", 2.5),                     // 0
                ("Item Alias", 0, "Item Alias", 0),                     // 1
                ("Item HSN", 0, "Item HSN", 0),                         // 2
                ("Item MRP", 0, "Item MRP", 0),                         // 3
                ("Qty.", 0, "Qty.", 0.75),                              // 4
                ("Unit", 0, "Unit", 0.75),                              // 5
                ("Alt. Qty. Con. Factor", 0, "Alt. Con.", 0.75),        // 6
                ("Alt. Qty.", 0, "Alt. Qty.", 0.75),                    // 7
                ("Alt. Unit", 0, "Alt. Unit", 0.75),                    // 8
                ("Free Qty", 0, "Free Qty", 0.75),                      // 9
                ("Batch No", 0, "Batch No", 0),                         // 10
                ("Expiry Date", 0, "Expiry Date", 0),                   // 11
                ("BCN", 0, "BCN", 0),                                   // 12
                ("Serial No.", 0, "Serial No.", 0),                     // 13
                ("Margin", 0, "Margin", 0),                             // 14
                ("List Price", 0, "List Price", 1.0),                   // 15
                ("Discount (%)", 0, "Discount (%)", 0.75),              // 16
                ("Discount Amt.", 0, "Total Discount", 0.75),           // 17
                ("Markup (%)", 0, "Markup (%)", 0.75),                  // 18
                ("Markup Amt.", 0, "Total Markup", 0.75),               // 19
                ("Price", 0, "Price", 0),                               // 20
                ("Amount", 0, "Taxable Amount", 1.0),                   // 21
                ("Tax (%)", 0, "Tax (%)", 0.75),                        // 22
                ("Tax Amt.", 0, "Tax Amt.", 1.0),                       // 23
                ("Nett Amt.", 0, "Final Amount", 1.0)                   // 24
            };

            // SN is one-based, so index i is row SN i+1; the rowSNo numbers in
            // applyFieldConditions use this numbering.
            for (int i = 0; i < rowDefinitions.Count; i++)
            {
                var def = rowDefinitions[i];
                // Every row gets the same FieldTypeOptions list, so changing that list changes the
                // choices for all rows.
                var model = new GridRowModel
                {
                    SN = i + 1,
                    Field = def.Field,
                    FieldType = fieldType2Text(def.FieldType),
                    Caption = def.Caption,
                    Width = def.Width,
                    FieldTypeOptions = FieldTypeOptions
                };

                // Listen for width changes to recalculate total
                model.PropertyChanged += (s, e) =>
                {
                    // Only width changes matter; caption, type or visibility edits leave
                    // TotalWidth alone. This runs on every width set, including each one made
                    // while loading and hiding rows.
                    if (e.PropertyName == nameof(GridRowModel.Width))
                    {
                        calculateTotalWidth();
                    }
                };

                GridRows.Add(model);
            }
        }

        /// <summary>
        /// Main unit and default unit both start as the primary unit; only DefaultUnit is later
        /// replaced from the stored record.
        /// </summary>
        private void setDefaultValues()
        {
            DefaultQty = "1";
            DefaultUnit = CommonFnc.iutNo2Str(ItemUnitTypes.Primary);
            DefaultMainUnit = CommonFnc.iutNo2Str(ItemUnitTypes.Primary);
        }

        // =====================================================================
        // LOAD FROM DB
        // =====================================================================

        private void loadVchConfig()
        {
            // Without a real series there is nothing to read, so _vchConfigDTO stays null.
            if (_seriesCode <= 0) return;

            try
            {
                // The service takes an int series code here, while the grid load below passes the
                // long value.
                _vchConfigDTO = _vchSeriesConfigService.loadConfig((int)_seriesCode);
            }
            catch (Exception)
            {
                // Non-critical — field visibility depends on this
            }
        }

        /// <summary>
        /// Stored values are applied over the defaults one row at a time; if the call throws
        /// partway, earlier rows keep their loaded values and later ones keep defaults.
        /// </summary>
        private void loadGridConfig()
        {
            if (_seriesCode <= 0) return;

            try
            {
                _gridConfigDTO = _vchSeriesConfigService.loadPOSGridConfig(_seriesCode, out bool dataFound);

                // Both the object and the found flag must hold; a missing record leaves every
                // default untouched.
                if (_gridConfigDTO != null && dataFound)
                {
                    // === Load widths (stored as twips in DB, twips / 1440 = inches) ===
                    setWidthInGrid(0, _gridConfigDTO.ItemNameWidth);
                    // setWidthInGrid skips zero or negative stored widths, so a column saved
                    // hidden at 0 comes back with its default width unless applyFieldConditions
                    // hides it again.
                    setWidthInGrid(1, _gridConfigDTO.ItemAliasWidth);
                    setWidthInGrid(2, _gridConfigDTO.ItemHSNWidth);
                    setWidthInGrid(3, _gridConfigDTO.ItemMRPWidth);
                    setWidthInGrid(4, _gridConfigDTO.QtyWidth);
                    setWidthInGrid(5, _gridConfigDTO.UnitWidth);
                    setWidthInGrid(6, _gridConfigDTO.AltQtyConFactorWidth);
                    setWidthInGrid(7, _gridConfigDTO.AltQtyWidth);
                    setWidthInGrid(8, _gridConfigDTO.AltUnitWidth);
                    setWidthInGrid(9, _gridConfigDTO.FreeQtyWidth);
                    setWidthInGrid(10, _gridConfigDTO.BatchNoWidth);
                    setWidthInGrid(11, _gridConfigDTO.ExpiryWidth);
                    setWidthInGrid(12, _gridConfigDTO.BCNWidth);
                    setWidthInGrid(13, _gridConfigDTO.SerialNoWidth);
                    setWidthInGrid(14, _gridConfigDTO.MarginWidth);
                    setWidthInGrid(15, _gridConfigDTO.ListPriceWidth);
                    setWidthInGrid(16, _gridConfigDTO.DiscountWidth);
                    setWidthInGrid(17, _gridConfigDTO.DiscAmtWidth);
                    setWidthInGrid(18, _gridConfigDTO.MarkupWidth);
                    setWidthInGrid(19, _gridConfigDTO.MarkupAmtWidth);
                    setWidthInGrid(20, _gridConfigDTO.NettPriceWidth);
                    setWidthInGrid(21, _gridConfigDTO.TaxableAmtWidth);
                    setWidthInGrid(22, _gridConfigDTO.TaxPercentWidth);
                    setWidthInGrid(23, _gridConfigDTO.TaxAmtWidth);
                    setWidthInGrid(24, _gridConfigDTO.NettAmtWidth);

                    // === Load field types ===
                    setFieldTypeInGrid(0, _gridConfigDTO.FTItemName);
                    // Stored codes outside 0, 2 and 3 map to "Variable", and so they are saved
                    // back as 0.
                    setFieldTypeInGrid(1, _gridConfigDTO.FTItemAlias);
                    setFieldTypeInGrid(2, _gridConfigDTO.FTItemHSN);
                    setFieldTypeInGrid(3, _gridConfigDTO.FTItemMRP);
                    setFieldTypeInGrid(4, _gridConfigDTO.FTQuantity);
                    setFieldTypeInGrid(5, _gridConfigDTO.FTUnit);
                    setFieldTypeInGrid(6, _gridConfigDTO.FTAltQtyConFactor);
                    setFieldTypeInGrid(7, _gridConfigDTO.FTAltQty);
                    setFieldTypeInGrid(8, _gridConfigDTO.FTAltUnit);
                    setFieldTypeInGrid(9, _gridConfigDTO.FTFreeQty);
                    setFieldTypeInGrid(10, _gridConfigDTO.FTBatchNo);
                    setFieldTypeInGrid(11, _gridConfigDTO.FTExpiry);
                    setFieldTypeInGrid(12, _gridConfigDTO.FTBCN);
                    setFieldTypeInGrid(13, _gridConfigDTO.FTSerialNo);
                    setFieldTypeInGrid(14, _gridConfigDTO.FTMargin);
                    setFieldTypeInGrid(15, _gridConfigDTO.FTPrice);
                    setFieldTypeInGrid(16, _gridConfigDTO.FTDiscount);
                    setFieldTypeInGrid(17, _gridConfigDTO.FTDiscAmt);
                    setFieldTypeInGrid(18, _gridConfigDTO.FTMarkup);
                    setFieldTypeInGrid(19, _gridConfigDTO.FTMarkupAmt);
                    setFieldTypeInGrid(20, _gridConfigDTO.FTNettPrice);
                    setFieldTypeInGrid(21, _gridConfigDTO.FTTaxableAmt);
                    setFieldTypeInGrid(22, _gridConfigDTO.FTTaxPercent);
                    setFieldTypeInGrid(23, _gridConfigDTO.FTTaxAmt);
                    setFieldTypeInGrid(24, _gridConfigDTO.FTNettAmt);

                    // === Load captions ===
                    setCaptionInGrid(0, _gridConfigDTO.CaptionItemName);
                    // Null or empty captions are ignored by setCaptionInGrid, so the default
                    // caption stays.
                    setCaptionInGrid(1, _gridConfigDTO.CaptionItemAlias);
                    setCaptionInGrid(2, _gridConfigDTO.CaptionItemHSN);
                    setCaptionInGrid(3, _gridConfigDTO.CaptionItemMRP);
                    setCaptionInGrid(4, _gridConfigDTO.CaptionQty);
                    setCaptionInGrid(5, _gridConfigDTO.CaptionUnit);
                    setCaptionInGrid(6, _gridConfigDTO.CaptionAltQtyConFactor);
                    setCaptionInGrid(7, _gridConfigDTO.CaptionAltQty);
                    setCaptionInGrid(8, _gridConfigDTO.CaptionAltUnit);
                    setCaptionInGrid(9, _gridConfigDTO.CaptionFreeQty);
                    setCaptionInGrid(10, _gridConfigDTO.CaptionBatchNo);
                    setCaptionInGrid(11, _gridConfigDTO.CaptionExpiry);
                    setCaptionInGrid(12, _gridConfigDTO.CaptionBCN);
                    setCaptionInGrid(13, _gridConfigDTO.CaptionSerialNo);
                    setCaptionInGrid(14, _gridConfigDTO.CaptionMargin);
                    // A stored list-price caption of "Price" (any case, surrounding spaces
                    // ignored) becomes empty, which setCaptionInGrid ignores, so the row keeps its
                    // default "List Price".
                    string? listPriceCaption = _gridConfigDTO.CaptionListPrice;
                    if (string.Equals(listPriceCaption?.Trim(), "Price", StringComparison.OrdinalIgnoreCase))
                        listPriceCaption = "";
                    setCaptionInGrid(15, listPriceCaption);
                    setCaptionInGrid(16, _gridConfigDTO.CaptionDiscount);
                    setCaptionInGrid(17, _gridConfigDTO.CaptionDiscAmt);
                    setCaptionInGrid(18, _gridConfigDTO.CaptionMarkup);
                    setCaptionInGrid(19, _gridConfigDTO.CaptionMarkupAmt);
                    setCaptionInGrid(20, _gridConfigDTO.CaptionNettPrice);
                    setCaptionInGrid(21, _gridConfigDTO.CaptionTaxableAmt);
                    setCaptionInGrid(22, _gridConfigDTO.CaptionTaxPercent);
                    setCaptionInGrid(23, _gridConfigDTO.CaptionTaxAmt);
                    setCaptionInGrid(24, _gridConfigDTO.CaptionNettAmt);

                    // === Load defaults ===
                    if (_gridConfigDTO.ValQuantity > 0)
                        DefaultQty = _gridConfigDTO.ValQuantity.ToString("F2");
                    // Unlike the quantity, the unit is always overwritten from ValUnit whenever a
                    // record is found.
                    DefaultUnit = CommonFnc.iutNo2Str(_gridConfigDTO.ValUnit);
                }
            }
            catch (Exception)
            {
                // Non-critical — will use defaults from initializeGridRows
            }
        }

        /// <summary>
        /// Each hidden row gets width 0 and IsVisible false together; the zero width keeps it out
        /// of TotalWidth, and the flag exempts it from the must-have-width check in
        /// validateColumnWidths.
        /// </summary>
        private void applyFieldConditions()
        {
            // XUC rowSNo=3 (Item HSN): visible only if SalesTaxReports
            if (!CompSettings.SalesTaxReports)
            {
                // Setting Width fires the row handler, so the total is recalculated at each hide.
                GridRows[2].Width = 0;
                GridRows[2].IsVisible = false;
            }

            // XUC rowSNo=4 (Item MRP): visible only if EnableMRPWiseStock
            if (!CompSettings.EnableMRPWiseStock)
            {
                GridRows[3].Width = 0;
                GridRows[3].IsVisible = false;
            }

            // The three alternate-unit rows all need AltUnit on and HideAltQtyDet off; the
            // conversion-factor and alternate-quantity rows each also need their own
            // change-in-voucher setting.
            bool isAlternateEnabled = CompSettings.AlternateUnit && !CompSettings.HideAltQtyDet;

            // rowSNo=7 (Alt Qty Con Factor)
            if (!isAlternateEnabled || !CompSettings.ChangeAltCFInVch)
            {
                GridRows[6].Width = 0;
                GridRows[6].IsVisible = false;
            }

            // rowSNo=8 (Alt Qty)
            if (!isAlternateEnabled || !CompSettings.ChangeAltQtyInVch)
            {
                GridRows[7].Width = 0;
                GridRows[7].IsVisible = false;
            }

            // rowSNo=9 (Alt Unit)
            if (!isAlternateEnabled)
            {
                GridRows[8].Width = 0;
                GridRows[8].IsVisible = false;
            }

            // rowSNo=10 (Free Qty)
            if (!CompSettings.EnableFreeQty)
            {
                GridRows[9].Width = 0;
                GridRows[9].IsVisible = false;
            }

            // rowSNo=11 (Batch No)
            if (!CompSettings.BatchByBatch)
            {
                GridRows[10].Width = 0;
                GridRows[10].IsVisible = false;
            }

            // rowSNo=12 (Expiry)
            if (!CompSettings.BatchByBatch || CompSettings.BatchExpDateFormat == 2)
            {
                // Expiry needs batch tracking and also hides when BatchExpDateFormat equals 2, so
                // it can be hidden while Batch No stays visible.
                GridRows[11].Width = 0;
                GridRows[11].IsVisible = false;
            }

            // rowSNo=13 (BCN)
            if (!CompSettings.EnableMultiParamStock)
            {
                GridRows[12].Width = 0;
                GridRows[12].IsVisible = false;
            }

            // rowSNo=14 (Serial No)
            if (!CompSettings.EnableSerialNoTracking)
            {
                GridRows[13].Width = 0;
                GridRows[13].IsVisible = false;
            }

            // rowSNo=15 (Margin)
            if (!CompSettings.EnableItemSPFromPP)
            {
                GridRows[14].Width = 0;
                GridRows[14].IsVisible = false;
            }

            // rowSNo=17 (Discount), rowSNo=18 (Discount Amt)
            bool itemWiseDiscount = (_vchConfigDTO?.ItemwiseDiscount ?? false)
                                    && CompSettings.ItemWiseDiscountType != 3;
            // Discount needs both the series flag and a discount type other than 3; a null
            // _vchConfigDTO counts as off.
            if (!itemWiseDiscount)
            {
                GridRows[16].Width = 0;
                GridRows[16].IsVisible = false;
                GridRows[17].Width = 0;
                GridRows[17].IsVisible = false;
            }

            // rowSNo=19 (Markup), rowSNo=20 (Markup Amt)
            bool itemWiseMarkup = (_vchConfigDTO?.ItemwiseMarkup ?? false)
                                  && CompSettings.ItemWiseMarkupType != 3;
            if (!itemWiseMarkup)
            {
                GridRows[18].Width = 0;
                GridRows[18].IsVisible = false;
                GridRows[19].Width = 0;
                GridRows[19].IsVisible = false;
            }

            // rowSNo=21 (Price) - Hidden if neither discount nor markup is visible
            if (!itemWiseDiscount && !itemWiseMarkup)
            {
                // The price row stays visible if either discount or markup is shown.
                GridRows[20].Width = 0;
                GridRows[20].IsVisible = false;
            }

            // rowSNo=23 (Tax%), rowSNo=24 (Tax Amt), rowSNo=25 (Final Amt)
            if (!CompSettings.SalesTaxReports)
            {
                // The same SalesTaxReports switch also hides Item HSN above, so these four rows
                // appear and disappear together.
                GridRows[22].Width = 0;
                GridRows[22].IsVisible = false;
                GridRows[23].Width = 0;
                GridRows[23].IsVisible = false;
                GridRows[24].Width = 0;
                GridRows[24].IsVisible = false;
            }
        }

        // =====================================================================
        // SAVE
        // =====================================================================

        private void executeSave()
        {
            // Fired first so that listeners act before the widths are read.
            BeforeSave?.Invoke(this, EventArgs.Empty);

            // Validate individual column widths
            if (!validateColumnWidths())
                return;

            // Recomputed here rather than trusting the bound value, so the limit check always sees
            // the current row widths.
            calculateTotalWidth();

            // Exactly 15 inches passes; 15.01 is rejected and nothing is saved.
            if (TotalWidth > 15)
            {
                PopupService.Instance.FieldInvalidMsg(
                    $"Total width can not be more than '{15:F2}' Inches.", "Validation Error");
                return;
            }

            // saveGridConfig handles its own errors and returns normally, so OnSave is also raised
            // when the write failed or was skipped for a non-positive series code.
            saveGridConfig();
            OnSave?.Invoke();
        }

        /// <summary>
        /// Stops at the first failing row and shows one message; rows are checked in grid order
        /// after the item-name check.
        /// </summary>
        private bool validateColumnWidths()
        {
            // Item name must be at least 0.01 inch whether or not it is visible; 0.1 passes this
            // check but then fails the 0.25 minimum in the loop below.
            if (GridRows.Count > 0 && GridRows[0].Width < 0.01)
            {
                PopupService.Instance.FieldInvalidMsg(
                    $"Item name width can not be less than '{0.01}' inches.", "Invalid Column Width !");
                return false;
            }

            // Width must not be zero for these rows
            var mustHaveWidth = new HashSet<int>
            {
                6, 7, 8, 9, 16, 17, 18, 19,
                22, 23, 24
            };

            // These indices are zero-based, covering the alternate-unit, free-quantity, discount,
            // markup and tax columns; a hidden row in the set passes because IsVisible is false.
            for (int i = 0; i < GridRows.Count; i++)
            {
                double width = GridRows[i].Width;
                // Visible rows in the set fail at zero or a negative width; other rows may be
                // zero, which removes the column.
                if (mustHaveWidth.Contains(i) && GridRows[i].IsVisible && width <= 0)
                {
                    PopupService.Instance.FieldInvalidMsg(
                        $"Width of '{GridRows[i].Field}' can not be zero.", "Validation Error");
                    return false;
                }

                // Widths between 0.01 and 0.25, both ends excluded, are rejected: 0.1 fails, while
                // 0 and exactly 0.01 pass this check.
                if (width > 0.01 && width < 0.25)
                {
                    PopupService.Instance.FieldInvalidMsg(
                        $"Width of '{GridRows[i].Field}' can not be less than '{0.25:F2}' Inches.", "Validation Error");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a complete DTO from the grid and writes it for the series; any exception is
        /// reported in an error popup instead of being thrown.
        /// </summary>
        private void saveGridConfig()
        {
            // A non-positive series code writes nothing.
            if (_seriesCode <= 0) return;

            try
            {
                // Widths go out in twips, e.g. 0.75 inch becomes 1080; the tax-split width columns
                // are always written as 0. ValQuantity parses DefaultQty and uses 1 if that fails,
                // so "abc" saves as 1, while "0" saves as 0 and reloads as "1" because only
                // quantities above zero are loaded.
                var dto = new POSGridConfigDTO
                {
                    ItemNameWidth = getWidthFromGrid(0),
                    ItemAliasWidth = getWidthFromGrid(1),
                    ItemHSNWidth = getWidthFromGrid(2),
                    ItemMRPWidth = getWidthFromGrid(3),
                    QtyWidth = getWidthFromGrid(4),
                    UnitWidth = getWidthFromGrid(5),
                    AltQtyConFactorWidth = getWidthFromGrid(6),
                    AltQtyWidth = getWidthFromGrid(7),
                    AltUnitWidth = getWidthFromGrid(8),
                    FreeQtyWidth = getWidthFromGrid(9),
                    BatchNoWidth = getWidthFromGrid(10),
                    ExpiryWidth = getWidthFromGrid(11),
                    BCNWidth = getWidthFromGrid(12),
                    SerialNoWidth = getWidthFromGrid(13),
                    MarginWidth = getWidthFromGrid(14),
                    ListPriceWidth = getWidthFromGrid(15),
                    DiscountWidth = getWidthFromGrid(16),
                    DiscAmtWidth = getWidthFromGrid(17),
                    MarkupWidth = getWidthFromGrid(18),
                    MarkupAmtWidth = getWidthFromGrid(19),
                    NettPriceWidth = getWidthFromGrid(20),
                    TaxableAmtWidth = getWidthFromGrid(21),
                    TaxPercentWidth = getWidthFromGrid(22),
                    TaxAmtWidth = getWidthFromGrid(23),
                    NettAmtWidth = getWidthFromGrid(24),
                    CGSTPercentWidth = 0,
                    CGSTAmtWidth = 0,
                    SGSTPercentWidth = 0,
                    SGSTAmtWidth = 0,
                    IGSTPercentWidth = 0,
                    IGSTAmtWidth = 0,
                    CessPercentWidth = 0,
                    CessAmtWidth = 0,

                    // Field types
                    FTItemMRP = getFieldTypeFromGrid(3),
                    FTQuantity = getFieldTypeFromGrid(4),
                    FTUnit = getFieldTypeFromGrid(5),
                    FTPrice = getFieldTypeFromGrid(15),
                    FTDiscount = getFieldTypeFromGrid(16),
                    FTNettPrice = getFieldTypeFromGrid(20),
                    FTTaxableAmt = getFieldTypeFromGrid(21),
                    FTTaxPercent = getFieldTypeFromGrid(22),
                    FTTaxAmt = getFieldTypeFromGrid(23),
                    FTMarkup = getFieldTypeFromGrid(18),

                    FTItemName = getFieldTypeFromGrid(0),
                    FTItemAlias = getFieldTypeFromGrid(1),
                    FTItemHSN = getFieldTypeFromGrid(2),
                    FTAltQtyConFactor = getFieldTypeFromGrid(6),
                    FTAltQty = getFieldTypeFromGrid(7),
                    FTAltUnit = getFieldTypeFromGrid(8),
                    FTFreeQty = getFieldTypeFromGrid(9),
                    FTBatchNo = getFieldTypeFromGrid(10),
                    FTExpiry = getFieldTypeFromGrid(11),
                    FTBCN = getFieldTypeFromGrid(12),
                    FTSerialNo = getFieldTypeFromGrid(13),
                    FTDiscAmt = getFieldTypeFromGrid(17),
                    FTMarkupAmt = getFieldTypeFromGrid(19),
                    FTNettAmt = getFieldTypeFromGrid(24),
                    FTMargin = getFieldTypeFromGrid(14),

                    // Captions
                    CaptionItemName = getCaptionFromGrid(0),
                    CaptionItemAlias = getCaptionFromGrid(1),
                    CaptionItemHSN = getCaptionFromGrid(2),
                    CaptionItemMRP = getCaptionFromGrid(3),
                    CaptionQty = getCaptionFromGrid(4),
                    CaptionUnit = getCaptionFromGrid(5),
                    CaptionAltQtyConFactor = getCaptionFromGrid(6),
                    CaptionAltQty = getCaptionFromGrid(7),
                    CaptionAltUnit = getCaptionFromGrid(8),
                    CaptionFreeQty = getCaptionFromGrid(9),
                    CaptionBatchNo = getCaptionFromGrid(10),
                    CaptionExpiry = getCaptionFromGrid(11),
                    CaptionBCN = getCaptionFromGrid(12),
                    CaptionSerialNo = getCaptionFromGrid(13),
                    CaptionMargin = getCaptionFromGrid(14),
                    CaptionListPrice = getCaptionFromGrid(15),
                    CaptionDiscount = getCaptionFromGrid(16),
                    CaptionDiscAmt = getCaptionFromGrid(17),
                    CaptionMarkup = getCaptionFromGrid(18),
                    CaptionMarkupAmt = getCaptionFromGrid(19),
                    CaptionNettPrice = getCaptionFromGrid(20),
                    CaptionTaxableAmt = getCaptionFromGrid(21),
                    CaptionTaxPercent = getCaptionFromGrid(22),
                    CaptionTaxAmt = getCaptionFromGrid(23),
                    CaptionNettAmt = getCaptionFromGrid(24),

                    ValQuantity = double.TryParse(DefaultQty, out var q) ? q : 1,
                    ValUnit = CommonFnc.iutStr2No(DefaultUnit)
                };

                _vchSeriesConfigService.savePOSGridConfig(_seriesCode, dto);
            }
            catch (Exception ex)
            {
                // The exception message is shown to the user and the method returns, so the caller
                // continues as if the save finished.
                PopupService.Instance.ShowError("Save Error", $"Error saving grid config: {ex.Message}");
            }
        }

        // =====================================================================
        // WIDTH HELPERS
        // =====================================================================

        private void calculateTotalWidth()
        {
            // Hidden rows were zeroed, so summing every row equals summing the visible ones.
            double total = 0;
            foreach (var row in GridRows)
            {
                total += row.Width; // row.Width is in inches
            }
            TotalWidth = total;
        }

        /// <summary>
        /// Load width from DB (twips) and convert to inches for display.
        /// 1 Inch = 1440 Twip. Display value = twips / 1440.
        /// </summary>
        private void setWidthInGrid(int row, double widthInTwips)
        {
            // Out-of-range rows are ignored rather than throwing.
            if (row < 0 || row >= GridRows.Count) return;
            if (widthInTwips <= 0) return; // Keep initialized default

            // For example, 3600 twips gives 2.5 inches and 1080 twips gives 0.75.
            GridRows[row].Width = widthInTwips / 1440.0;
        }

        /// <summary>
        /// Save width from UI (inches) to DB (twips).
        /// Twip = Inch * 1440.
        /// </summary>
        private double getWidthFromGrid(int row)
        {
            if (row < 0 || row >= GridRows.Count) return 0;
            // Out-of-range rows save as 0; a row at 2.5 inches saves as 3600.
            return GridRows[row].Width * 1440.0;
        }

        private void setFieldTypeInGrid(int row, int fieldType)
        {
            // The stored code is turned into its display text, so the row holds text until saving
            // converts it back.
            if (row < 0 || row >= GridRows.Count) return;
            GridRows[row].FieldType = fieldType2Text(fieldType);
        }

        private int getFieldTypeFromGrid(int row)
        {
            if (row < 0 || row >= GridRows.Count) return 0;
            return text2FieldType(GridRows[row].FieldType);
        }

        private void setCaptionInGrid(int row, string? caption)
        {
            if (row < 0 || row >= GridRows.Count) return;
            // Empty or null captions are ignored, so a blank value cannot clear a caption while
            // loading.
            if (!string.IsNullOrEmpty(caption))
                GridRows[row].Caption = caption;
        }

        private string getCaptionFromGrid(int row)
        {
            if (row < 0 || row >= GridRows.Count) return "";
            // A row whose caption was cleared in the grid saves as an empty string, which reload
            // then ignores in favour of the default.
            return GridRows[row].Caption ?? "";
        }

        private string fieldType2Text(int fieldType)
        {
            // Codes 0, 2 and 3 have names; any other code falls back to "Variable", which is lossy
            // for values such as 1.
            return fieldType switch
            {
                0 => "Variable",
                2 => "Semi-Variable",
                3 => "Fixed",
                _ => "Variable"
            };
        }

        private int text2FieldType(string? fieldTypeText)
        {
            // This is the reverse of fieldType2Text; text it does not know, including null,
            // becomes 0.
            return fieldTypeText switch
            {
                "Variable" => 0,
                "Semi-Variable" => 2,
                "Fixed" => 3,
                _ => 0
            };
        }
    }

    /// <summary>
    /// Represents a single row in the grid config.
    /// </summary>
    public class GridRowModel : ViewModelBase
    {
        /// <summary>
        /// One grid row's bindable state; every setter goes through SetProperty, so edits raise
        /// change notifications that the owning view model listens to for Width.
        /// </summary>
        private int _sn;
        private string? _field;
        private string? _fieldType;
        private string? _caption;
        private double _width;
        /// <summary>
        /// Rows start visible; only applyFieldConditions sets this to false.
        /// </summary>
        private bool _isVisible = true;

        public int SN
        {
            get => _sn;
            set => SetProperty(ref _sn, value);
        }

        public string? Field
        {
            get => _field;
            set => SetProperty(ref _field, value);
        }

        public string? FieldType
        {
            get => _fieldType;
            set => SetProperty(ref _fieldType, value);
        }

        public string? Caption
        {
            get => _caption;
            set => SetProperty(ref _caption, value);
        }

        /// <summary>Width in inches.</summary>
        public double Width
        {
            get => _width;
            // Holds inches, not twips; the owner converts at load and save time.
            set => SetProperty(ref _width, value);
        }

        /// <summary>Whether this row is visible after field conditions are applied.</summary>
        public bool IsVisible
        {
            get => _isVisible;
            // False marks a row hidden by company or series settings, and validation then skips
            // its must-have-width check.
            set => SetProperty(ref _isVisible, value);
        }

        /// <summary>Available field type options.</summary>
        public List<string>? FieldTypeOptions { get; set; }
    }
}
