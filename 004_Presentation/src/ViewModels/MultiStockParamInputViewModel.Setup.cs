/*
 * Loads one item's parameter-wise stock entry grid and decides how that grid looks. A caller
 * builds the view model, then calls SetData with a warehouse stock record or SetDataFromInput with
 * a prepared MultiParamStockInput. Either call copies the voucher context into shared fields and
 * works out per-unit prices. SetDataFromInput also picks the discount and markup structures, the
 * entry and dropdown modes and the refresh flag. Both then run SetGrdCol (headers and column
 * visibility), CalculateTotalMargins and LoadExistingDataToGrid, update the buttons and raise
 * AfterSetData. _loadingDb is held true while the stored rows are loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;

namespace Presentation.ViewModels
{
    public partial class MultiStockParamInputViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private List<double> _updatedSalePriceCol = new List<double>();
        /// <summary>
        /// Starts at -1, an index that matches no list entry, until a pending entry is chosen.
        /// </summary>
        private int _selectedPendingParamIndex = -1;
        private List<string> _param1Values = new List<string>();
        private List<string> _param2Values = new List<string>();
        private List<string> _param3Values = new List<string>();
        private List<string> _param4Values = new List<string>();
        private List<string> _param5Values = new List<string>();
        private bool _param1Enabled = true;
        private bool _param2Enabled = true;
        private bool _param3Enabled = true;
        private bool _param4Enabled = true;
        private bool _param5Enabled = true;
        /// <summary>
        /// The toolbar-style buttons start collapsed; each loader calls updateButtonVisibility once
        /// its mode flags are set.
        /// </summary>
        private Visibility _dropdownButtonVisibility = Visibility.Collapsed;
        private Visibility _regenerateBCNButtonVisibility = Visibility.Collapsed;
        private Visibility _bcnImageButtonVisibility = Visibility.Collapsed;
        private Visibility _refreshButtonVisibility = Visibility.Collapsed;
        /// <summary>
        /// Every column flag starts true, but SetGrdCol sets all of them back to true and then
        /// clears some on each load, so these starting values only matter before the first load.
        /// </summary>
        private bool _colVisibleBCNSale = true;
        private bool _colVisibleParam1 = true;
        private bool _colVisibleParam2 = true;
        private bool _colVisibleParam3 = true;
        private bool _colVisibleParam4 = true;
        private bool _colVisibleParam5 = true;
        private bool _colVisibleMRP = true;
        private bool _colVisibleSalePrice = true;
        private bool _colVisibleMainQty = true;
        private bool _colVisibleAltQty = true;
        private bool _colVisibleListPrice = true;
        private bool _colVisibleDisc = true;
        private bool _colVisibleMarkup = true;
        private bool _colVisiblePrice = true;
        private bool _colVisibleAmount = true;
        private bool _colVisibleBCNPurc = true;
        /// <summary>
        /// These are the plain header texts; SetGrdCol rebuilds each one with unit names or the
        /// currency symbol, for example "Sales Price (Pcs)".
        /// </summary>
        private string _colHeaderMRP = "MRP";
        private string _colHeaderSalePrice = "Sales Price";
        private string _colHeaderListPrice = "List Price";
        private string _colHeaderPrice = "Price";
        private string _colHeaderAmount = "Amount";
        private string _mainUnitName = "";
        private string _altUnitName = "";
        /// <summary>
        /// GridLength values are in device-independent pixels; the quantity column is the only one
        /// that starts with a nonzero width (70).
        /// </summary>
        private GridLength _colWidthBCN = new GridLength(0);
        private GridLength _colWidthParam1 = new GridLength(0);
        private GridLength _colWidthParam2 = new GridLength(0);
        private GridLength _colWidthParam3 = new GridLength(0);
        private GridLength _colWidthParam4 = new GridLength(0);
        private GridLength _colWidthParam5 = new GridLength(0);
        private GridLength _colWidthMRP = new GridLength(0);
        private GridLength _colWidthSalesPrice = new GridLength(0);
        private GridLength _colWidthQty = new GridLength(70);
        private GridLength _colWidthAltQty = new GridLength(0);
        private GridLength _colWidthListPrice = new GridLength(0);
        private GridLength _colWidthDisc = new GridLength(0);
        private GridLength _colWidthPrice = new GridLength(0);
        private GridLength _colWidthAmount = new GridLength(0);
        private Visibility _totalAltQtyVis = Visibility.Collapsed;
        private Visibility _totalAmountVis = Visibility.Collapsed;
        /// <summary>
        /// Defaults to column 2; SetFocus2GridFirstCol overwrites it each time it runs, and
        /// FirstEditableColumn exposes it read-only.
        /// </summary>
        private int _firstEditableColumn = 2;
        public System.Windows.Input.ICommand OkCommand { get; set; }
        private List<long> _pendingAutoBCNList = new List<long>();
        private List<string> _pendingParamDisplayList = new List<string>();
        /// <summary>
        /// Builds an empty view model; the grid holds no item data until SetData or
        /// SetDataFromInput is called.
        /// </summary>
        public MultiStockParamInputViewModel()
        {
            initializeTopMenu();
            initializeCommands();
            initializeDefaults();
        }
        
        /// <summary>
        /// The item, warehouse, quantity and voucher type are assigned after the menu and commands
        /// are set up and before initializeDefaults runs.
        /// </summary>
        public MultiStockParamInputViewModel(string itemName, string warehouseName, decimal qty, string voucherType)
        {
            initializeTopMenu();
            initializeCommands();
            ItemName = itemName;
            WarehouseName = warehouseName;
            Qty = qty;
            VoucherType = voucherType;
            initializeDefaults();
        }
        /// <summary>
        /// Fills the grid from a warehouse opening-stock record. mcStock is dereferenced directly
        /// from the warehouse name onward, so it must not be null. The optional arguments let a
        /// caller override the parameter list, the BCN flag, the job-work and consumed-goods modes
        /// and the direction of quantity.
        /// </summary>
        public void SetData(
            OPMCStockDetail mcStock, 
            string itemName, 
            short vchType,
            long mcCode,
            bool enableBCN = false, 
            List<StockParamDetail> stockParamCol = null,
            bool ifJobWorkOpening = false, 
            bool ifConsumedGoods = false, 
            bool qtyIn = true,
            double itemMRP = 0, 
            double salesPrice = 0)
        {
            _mcStock = mcStock;
            _vchType = vchType;
            _mcCode = mcCode;
            _enableBCN = enableBCN;
            // Parameter BCN generation needs both the company setting and the per-call enableBCN
            // flag; if either is false, the grid treats BCN generation as off.
            _enableParamBCNGeneration = CompSettings.EnableParamBCNGeneration && enableBCN;
            // A null parameter list falls back to the company-wide list. The same fallback is
            // repeated when _paramStockInput is built below, so the two stay in step.
            _stockParamCol = stockParamCol ?? CompSettings.StockParamCol;
            _ifJobWorkOpening = ifJobWorkOpening;
            _ifConsumedGoods = ifConsumedGoods;
            _qtyIn = qtyIn;
            ItemName = itemName;
            ItemAlias = mcStock?.ItemAlias ?? string.Empty;
            WarehouseName = mcStock.MCName;
            Qty = (decimal)mcStock.OPStockMainUnit;
            AltQtyHeader = (decimal)mcStock.OPStockAltUnit;
            _mainQty = mcStock.OPStockMainUnit;
            _altQty = mcStock.OPStockAltUnit;
            // For opening balances the unit prices come from the stored amount. For example,
            // Amount 500 with main qty 10 gives main price 50. If the alt qty is 0, the main qty
            // is used instead, so the alt price is also 50. Math.Abs keeps the prices positive for
            // negative amounts.
            if (vchType == VoucherConstants.OP_BAL)
            {
                _mainPrice = (decimal)Math.Abs(CommonFnc.divideNum(mcStock.Amount, _mainQty));
                _altPrice = (decimal)Math.Abs(CommonFnc.divideNum(mcStock.Amount, _altQty != 0 ? _altQty : _mainQty));
            }
            _itemMRP = (decimal)itemMRP;
            _salesPrice = (decimal)salesPrice;
            VoucherType = vchType.ToString();
            MainUnitName = !string.IsNullOrEmpty(mcStock.MainCurUnitName) ? mcStock.MainCurUnitName.Trim() : "";
            AltUnitName = !string.IsNullOrEmpty(mcStock.AltCurUnitName) ? mcStock.AltCurUnitName.Trim() : "";
            updateItemWarehouseText();
            updateQtyText();
            // A missing entry list becomes an empty list, so LoadExistingDataToGrid always gets a
            // collection.
            _existingParamStockArr = mcStock.ParamStockEntries ?? new List<ParamStockDetails>();
            // The row collection is created only once, and later loads reuse the same instance
            // that the view is bound to.
            if (ParamRows == null)
            {
                ParamRows = new ObservableCollection<ParamRowViewModel>();
            }
            string itemGroupName = "";
            string itemGroupAlias = "";
            // The item group name and alias are looked up only for a nonzero group code; otherwise
            // both stay empty strings.
            if (mcStock != null && mcStock.tmpIGRPCode != 0)
            {
                itemGroupName = MasterHelper.masterCode2NameIfExist(mcStock.tmpIGRPCode) ?? "";
                itemGroupAlias = MasterHelper.masterCode2Alias(mcStock.tmpIGRPCode, MasterConstants.IGRP_MAST) ?? "";
            }
            // If no conversion factor is stored and an alternate unit is required, the factor is
            // the ratio of the two opening quantities. For example, 10 main and 25 alt give 2.5.
            // It stays 0 when either quantity is 0.
            double conFactor = mcStock.ConFactor;
            if (conFactor == 0 && mcStock.AltCurUnitReq && mcStock.OPStockMainUnit != 0 && mcStock.OPStockAltUnit != 0)
            {
                conFactor = mcStock.OPStockAltUnit / mcStock.OPStockMainUnit;
            }
            // SetGrdCol and the later steps read this object, so it has to be fully built before
            // they run.
            _paramStockInput = new MultiParamStockInput
            {
                VchType = vchType,
                tmpMCCode = mcCode,
                EnableBCN = enableBCN,
                AltCurUnitReq = mcStock.AltCurUnitReq,
                MainCurUnitName = mcStock.MainCurUnitName ?? "",
                AltCurUnitName = mcStock.AltCurUnitName ?? "",
                DefaultPricesAppliedOnSales = mcStock.DefaultPricesAppliedOnSales,
                DefaultPricesAppliedOnPurc = mcStock.DefaultPricesAppliedOnSales,
                QtyIn = qtyIn,
                StockParamCol = stockParamCol ?? CompSettings.StockParamCol,
                ConFactor = conFactor,
                CFMode = mcStock.CFMode,
                MainQty = mcStock.OPStockMainUnit,
                AltQty = mcStock.OPStockAltUnit,
                Amount = mcStock.Amount,
                tmpItemGrpCode = mcStock?.tmpIGRPCode ?? 0,
                ItemGroupName = itemGroupName,
                ItemGroupAlias = itemGroupAlias
            };
            // Headers and column visibility are worked out before the stored rows are loaded.
            // _loadingDb is true only around the load, the button update and the AfterSetData
            // event, so handlers of that event still see the view model as loading.
            SetGrdCol();
            CalculateTotalMargins();
            _loadingDb = true;
            LoadExistingDataToGrid();
            updateButtonVisibility();
            AfterSetData?.Invoke(this, EventArgs.Empty);
            _loadingDb = false;
        }
        
        /// <summary>
        /// Keeps the caller's list reference as given; other items' parameter stock is read from it
        /// later.
        /// </summary>
        public void SetOtherItemsParamStock(List<List<ParamStockDetails>> otherItemsData)
        {
            _otherItemsParamStockArr = otherItemsData;
        }
        
        /// <summary>
        /// Keeps the caller's list reference as given, the same way as SetOtherItemsParamStock.
        /// </summary>
        public void SetTmpItemMastArr(List<List<ParamStockDetails>> otherMcsParamStock)
        {
            _tmpItemMastArr = otherMcsParamStock;
        }
        /// <summary>
        /// Replaces the caption, default-info and font-change maps with empty ones, so nothing
        /// carries over from an earlier load; SetDataFromInput calls it first.
        /// </summary>
        private void InitCaptionCol()
        {
            _captionTypeCol = new Dictionary<string, int>();
            _defaultInfoCol = new Dictionary<string, object>();
            _fontChangedInControlsCol = new Dictionary<string, bool>();
        }
        /// <summary>
        /// Builds the column headers from the unit settings in _paramStockInput, then recomputes
        /// every visibility flag and notifies the view. It reads _vchType, _stockParamCol and the
        /// mode fields, so those must be set before it runs.
        /// </summary>
        private void SetGrdCol()
        {
            string curUnitName = "";
            string mrpCurUnit = "";
            string defaultRatePerQtyCurUnit = "";
            // The sales price header uses the alternate unit only when the sales default setting
            // is 1 and an alternate unit is required; otherwise it uses the main unit.
            if (_paramStockInput.DefaultPricesAppliedOnSales == 1 && _paramStockInput.AltCurUnitReq)
            {
                curUnitName = _paramStockInput.AltCurUnitName ?? "";
            }
            else
            {
                curUnitName = _paramStockInput.MainCurUnitName ?? "";
            }
            // The MRP header gets no unit suffix when the sales default setting is 1. It also gets
            // none when the setting is 2 with a zero sales price and a nonzero SalePriceDU. In
            // every other case it reads, for example, "MRP (Pcs)".
            if ((_paramStockInput.DefaultPricesAppliedOnSales == 1 || (_paramStockInput.DefaultPricesAppliedOnSales == 2 && CommonFnc.IfZero(_paramStockInput.SalesPrice) && CommonFnc.ifNotZero(_paramStockInput.SalePriceDU))))
            {
                mrpCurUnit = "";
            }
            else
            {
                mrpCurUnit = " (" + _paramStockInput.MainCurUnitName + ")";
            }
            // Each of these is true only when its default-price setting equals 1.
            bool hasPAR = (_paramStockInput.DefaultPricesAppliedOnPurc == 1);
            bool hasSAO = (_paramStockInput.DefaultPricesAppliedOnSales == 1);
            // For incoming stock the rate unit follows the purchase setting, and for outgoing
            // stock it follows the sales setting. The alternate unit is used only when that
            // setting is 1 and an alternate unit is required.
            if (IsQtyIn())
            {
                if (hasPAR && _paramStockInput.AltCurUnitReq)
                {
                    defaultRatePerQtyCurUnit = _paramStockInput.AltCurUnitName ?? "";
                }
                else
                {
                    defaultRatePerQtyCurUnit = _paramStockInput.MainCurUnitName ?? "";
                }
            }
            else if (hasSAO && _paramStockInput.AltCurUnitReq)
            {
                defaultRatePerQtyCurUnit = _paramStockInput.AltCurUnitName ?? "";
            }
            else
            {
                defaultRatePerQtyCurUnit = _paramStockInput.MainCurUnitName ?? "";
            }
            ColHeaderMRP = "MRP" + mrpCurUnit;
            ColHeaderSalePrice = "Sales Price (" + curUnitName + ")";
            ColHeaderListPrice = "List Price (" + defaultRatePerQtyCurUnit + ")";
            ColHeaderPrice = "Price (" + defaultRatePerQtyCurUnit + ")";
            // Opening balances label the amount as a cost, with the company currency symbol, for
            // example "Cost Amount (Rs)".
            if (_vchType != VoucherConstants.OP_BAL)
            {
                ColHeaderAmount = "Amount";
            }
            else
            {
                ColHeaderAmount = "Cost Amount (" + CompSettings.CurSymbol + ")";
            }
            // All flags are set back to true, and every rule below only clears them. So a column
            // shows only if no rule hides it, and the rules can run in any order.
            _colVisibleBCNSale = true;
            _colVisibleParam1 = true;
            _colVisibleParam2 = true;
            _colVisibleParam3 = true;
            _colVisibleParam4 = true;
            _colVisibleParam5 = true;
            _colVisibleMRP = true;
            _colVisibleSalePrice = true;
            _colVisibleMainQty = true;
            _colVisibleAltQty = true;
            _colVisibleListPrice = true;
            _colVisibleDisc = true;
            _colVisibleMarkup = true;
            _colVisiblePrice = true;
            _colVisibleAmount = true;
            _colVisibleBCNPurc = true;
            if (!_paramStockInput.AltCurUnitReq)
            {
                _colVisibleAltQty = false;
            }
            if (!CompSettings.MaintainMRPwithParam || _vchType == VoucherConstants.PURCHASE_INDENT)
            {
                _colVisibleMRP = false;
            }
            // The sales price column is hidden in several cases: when the setting is off, for
            // outgoing stock other than opening balances, for incoming sale returns and for
            // purchase indents.
            if (!CompSettings.MaintainSalesPricewithParam || (!IsQtyIn() && _vchType != VoucherConstants.OP_BAL) || (IsQtyIn() && IsSaleReturn()) || _vchType == VoucherConstants.PURCHASE_INDENT)
            {
                _colVisibleSalePrice = false;
            }
            // If param pricing is off, or for purchase indents, all five value columns are hidden.
            // Opening balance, production, stock journal and unassemble vouchers keep only Amount.
            // Other vouchers follow the discount and markup settings, and List Price is hidden
            // only when both are off.
            if (!CompSettings.InputPriceValueForParam || _vchType == VoucherConstants.PURCHASE_INDENT)
            {
                _colVisibleListPrice = false;
                _colVisibleDisc = false;
                _colVisibleMarkup = false;
                _colVisiblePrice = false;
                _colVisibleAmount = false;
            }
            else if (_vchType == VoucherConstants.OP_BAL || _vchType == VoucherConstants.PRODUCTION || _vchType == VoucherConstants.STOCK_JOURNAL || _vchType == VoucherConstants.UNASSEMBLE)
            {
                _colVisibleListPrice = false;
                _colVisibleDisc = false;
                _colVisibleMarkup = false;
                _colVisiblePrice = false;
            }
            else
            {
                if (!CompSettings.EnableParamDisc)
                {
                    _colVisibleDisc = false;
                }
                if (!CompSettings.EnableParamMarkup)
                {
                    _colVisibleMarkup = false;
                }
                if (!CompSettings.EnableParamDisc && !CompSettings.EnableParamMarkup)
                {
                    _colVisibleListPrice = false;
                }
            }
            // When BCN generation applies, incoming stock keeps the purchase BCN column and
            // outgoing stock keeps the sales one. Otherwise both are hidden. ResetGrid can later
            // swap these two flags.
            if (_enableParamBCNGeneration && !IsSaleOrder() && !IsPurcOrder() && !_ifConsumedGoods && _vchType != VoucherConstants.PURCHASE_INDENT)
            {
                if (IsQtyIn())
                {
                    _colVisibleBCNSale = false;
                }
                else
                {
                    _colVisibleBCNPurc = false;
                }
            }
            else
            {
                _colVisibleBCNPurc = false;
                _colVisibleBCNSale = false;
            }
            // If item values are hidden, this removes every price and amount column, whatever the
            // rules above decided.
            if (IfHideValOfItems())
            {
                _colVisibleListPrice = false;
                _colVisibleDisc = false;
                _colVisibleMarkup = false;
                _colVisiblePrice = false;
                _colVisibleAmount = false;
            }
            // Parameter columns are hidden past the number of configured parameters. For example,
            // 3 parameters hide Param4 and Param5. Param1 is never hidden here, even when the list
            // is empty or null.
            int noOfStockParam = _stockParamCol?.Count ?? 0;
            if (noOfStockParam < 5) _colVisibleParam5 = false;
            if (noOfStockParam < 4) _colVisibleParam4 = false;
            if (noOfStockParam < 3) _colVisibleParam3 = false;
            if (noOfStockParam < 2) _colVisibleParam2 = false;
            // Consumed goods and job-work opening entries hide every price, MRP and BCN column,
            // which leaves only the parameters and quantities.
            if (_ifConsumedGoods || _ifJobWorkOpening)
            {
                _colVisibleBCNSale = false;
                _colVisibleMRP = false;
                _colVisibleListPrice = false;
                _colVisibleDisc = false;
                _colVisibleMarkup = false;
                _colVisiblePrice = false;
                _colVisibleAmount = false;
                _colVisibleBCNPurc = false;
                _colVisibleSalePrice = false;
            }
            // The flags were written to their fields directly, so each property is announced here
            // by name; these strings must match the property names or bound columns will not
            // update.
            onPropertyChanged("ColVisibleBCNSale");
            onPropertyChanged("ColVisibleParam1");
            onPropertyChanged("ColVisibleParam2");
            onPropertyChanged("ColVisibleParam3");
            onPropertyChanged("ColVisibleParam4");
            onPropertyChanged("ColVisibleParam5");
            onPropertyChanged("ColVisibleMRP");
            onPropertyChanged("ColVisibleSalePrice");
            onPropertyChanged("ColVisibleMainQty");
            onPropertyChanged("ColVisibleAltQty");
            onPropertyChanged("ColVisibleListPrice");
            onPropertyChanged("ColVisibleDisc");
            onPropertyChanged("ColVisibleMarkup");
            onPropertyChanged("ColVisiblePrice");
            onPropertyChanged("ColVisibleAmount");
            onPropertyChanged("ColVisibleBCNPurc");
        }
        /// <summary>
        /// Makes sure at least rowCount rows exist and blanks the first rowCount of them; it never
        /// removes rows. For example, with 3 rows and rowCount 5, rows SN 4 and 5 are added and
        /// then all five are cleared. Rows past rowCount are left as they were.
        /// </summary>
        public void InitVars(int rowCount)
        {
            while (ParamRows.Count < rowCount)
            {
                ParamRows.Add(new ParamRowViewModel { SN = ParamRows.Count + 1 });
            }
            for (int i = 0; i < rowCount; i++)
            {
                InitGridRow(i);
            }
            SetFocus2GridFirstCol();
        }
        
        
        /// <summary>
        /// Picks the first editable grid column, saves it in _firstEditableColumn and asks the view
        /// to focus row 0 at that column. Column 1 is chosen only for outgoing stock with BCN
        /// generation on, outside orders and consumed goods; every other case uses
        /// GetFirstVisibleParamColumn.
        /// </summary>
        private void SetFocus2GridFirstCol()
        {
            int colNo = 2;
            if (!_enableParamBCNGeneration || IsSaleOrder() || IsPurcOrder() || _ifConsumedGoods)
            {
                colNo = GetFirstVisibleParamColumn();
            }
            else if (IsQtyIn())
            {
                if (_manualMode)
                {
                    colNo = GetFirstVisibleParamColumn();
                }
                else
                {
                    colNo = GetFirstVisibleParamColumn();
                }
            }
            else
            {
                colNo = 1;
            }
            _firstEditableColumn = colNo;
            OnSetGridFocusRequested?.Invoke(0, colNo);
        }
        
        /// <summary>
        /// Always returns 2 as written; the parameter count it computes does not change the result.
        /// </summary>
        private int GetFirstVisibleParamColumn()
        {
            int numParams = _stockParamCol?.Count > 0 ? _stockParamCol.Count : CompSettings.NoOfStockParam;
            int colIndex = 2;
            return colIndex;
        }
        
        public int FirstEditableColumn => _firstEditableColumn;
        /// <summary>
        /// Picks one of the two BCN columns by mode and leaves every other column alone. Manual
        /// mode shows the sales BCN column, and automatic mode shows the purchase one. This applies
        /// whatever SetGrdCol decided for these two flags.
        /// </summary>
        public void ResetGrid()
        {
            if (_manualMode)
            {
                _colVisibleBCNSale = true;
                _colVisibleBCNPurc = false;
            }
            else
            {
                _colVisibleBCNPurc = true;
                _colVisibleBCNSale = false;
            }
            onPropertyChanged("ColVisibleBCNSale");   
            onPropertyChanged("ColVisibleBCNPurc");   
        }
        /// <summary>
        /// An index outside the row collection is ignored. The row object is kept but every value
        /// is cleared, and SN is set back to its position plus one.
        /// </summary>
        private void InitGridRow(int rowNo)
        {
            if (rowNo >= 0 && rowNo < ParamRows.Count)
            {
                var row = ParamRows[rowNo];
                row.SN = rowNo + 1;
                row.BarcodeNo = "";
                row.Param1 = "";
                row.Param2 = "";
                row.Param3 = "";
                row.Param4 = "";
                row.Param5 = "";
                row.MRP = 0;
                row.SalesPrice = 0;
                row.Qty = 0;
                row.AltQty = 0;
                row.ListPrice = 0;
                row.Disc = 0;
                row.Mkp = 0;
                row.DiscountStr = "";
                row.MarkupStr = "";
                row.Price = 0;
                row.Amount = 0;
                row.BCN = "";
            }
        }
        /// <summary>
        /// Main loader: copies a prepared MultiParamStockInput into the view model's state. It then
        /// works out the prices, entry mode, dropdown mode, discount and markup structures and the
        /// refresh flag before it builds the grid. A null itemData keeps whatever item data an
        /// earlier load stored.
        /// </summary>
        public void SetDataFromInput(
            MultiParamStockInput input,
            bool ifJobWorkOpening = false,
            bool ifConsumedGoods = false,
            ItemDetail itemData = null)
        {
            if (itemData != null)
            {
                _itemData = itemData;
            }
            InitCaptionCol();
            // Loading is flagged before any state changes, and it is cleared only after the
            // buttons are updated and just before AfterSetData is raised.
            _loadingDb = true;
            _entryDone = false;
            _processing = false;
            // The pending parameter stock is reset on every load; LoadMasterPendingParamStock
            // fills it further down.
            _pendingParamStock = new List<ParamStockDetails>();
            _paramStockInput = input;
            // With a nonzero amount, each unit price is |Amount| divided by |(|qty|) - free qty|.
            // For example, Amount 900 with main qty 10 and 1 free gives 100. Without an alternate
            // unit, the alt price copies the main price. With a zero amount, the input prices are
            // used only when nonzero; otherwise the values from an earlier load stay.
            if (!CommonFnc.IfZero(Math.Abs(input.Amount)))
            {
                _mainPrice = (decimal)CommonFnc.DivideNum(Math.Abs(input.Amount), Math.Abs(Math.Abs(input.MainQty) - input.MainFreeQty), -1);
                if (input.AltCurUnitReq)
                {
                    _altPrice = (decimal)CommonFnc.DivideNum(Math.Abs(input.Amount), Math.Abs(Math.Abs(input.AltQty) - input.AltFreeQty), -1);
                }
                else
                {
                    _altPrice = _mainPrice;
                }
            }
            else
            {
                if (!CommonFnc.IfZero(input.MainPrice))
                {
                    _mainPrice = (decimal)input.MainPrice;
                }
                if (!CommonFnc.IfZero(input.AltPrice))
                {
                    _altPrice = (decimal)input.AltPrice;
                }
            }
            _vchType = input.VchType;
            _mcCode = input.tmpMCCode;
            _enableBCN = input.EnableBCN;
            _stockParamCol = input.StockParamCol ?? CompSettings.StockParamCol;
            _ifJobWorkOpening = ifJobWorkOpening;
            _ifConsumedGoods = ifConsumedGoods;
            _qtyIn = input.QtyIn;
            _pickFromBarCode = input.PickFromBarCode;
            _inputMode = input.InputMode;
            _tmpItemCode = input.tmpItemCode;
            _tmpJobID = input.tmpJobID;
            _tmpVchCode = input.tmpVchCode;
            _tmpPartyCode = input.tmpPartyCode;
            _tranType = input.TranType;
            _vchDate = input.VchDate;
            // _showAIB is true only when sales price or MRP is kept per parameter and the entry is
            // not for consumed goods. One more condition must also hold: BCN generation is on for
            // this item, an alternate unit is required, or packaging units are enabled and this
            // item needs one.
            if (CompSettings.MaintainSalesPricewithParam || CompSettings.MaintainMRPwithParam) {
                if (!_ifConsumedGoods) {
                    if ((CompSettings.EnableParamBCNGeneration && input.EnableBCN) || (input.AltCurUnitReq || (CompSettings.PackagingUnit && input.PackingUnitReq))) {
                        _showAIB = true;
                    }
                    else {
                        _showAIB = false;
                    }
                }
                 else {
                    _showAIB = false;
                }
            }
            else {
                _showAIB = false;
            }
            _enableParamBCNGeneration = CompSettings.EnableParamBCNGeneration && input.EnableBCN;
            _dropdownMode = false;
            _dropdownModeQtyIn = false;
            // isMfg is true only for voucher type 3, and it is used only to force manual mode
            // below.
            bool isMfg = (_vchType == 3);
            bool isDiscStd = (_vchType == VoucherConstants.SALE_ORDER || _vchType == VoucherConstants.SALE_QUOTATION);
            bool isMkpStd = (_vchType == VoucherConstants.PURCHASE_ORDER);
            // With BCN generation on, voucher type 3 is always manual. Incoming stock outside
            // orders and consumed goods is manual only when BCNGenerationMode is 1. Any other case
            // keeps the _manualMode value left by an earlier load. With generation off, the
            // input's own flag is used.
            if (_enableParamBCNGeneration)
            {
                if (isMfg)
                {
                    _manualMode = true;
                }
                else if (IsQtyIn() && !isDiscStd && !isMkpStd && !_ifConsumedGoods)
                {
                    if (CompSettings.BCNGenerationMode == 1)
                    {
                        _manualMode = true;
                    }
                    else
                    {
                        _manualMode = false;
                    }
                }
            }
            else
            {
                _manualMode = input.ManualMode;
            }
            // Both dropdown flags were cleared above, so they can only turn on here: never for
            // barcode picking, opening balances or job-work opening. Outgoing stock follows the
            // adjustment setting. Incoming stock follows the qty-in setting only when generation
            // is off or for consumed goods, and consumed goods always force it on.
            if (!_pickFromBarCode && _vchType != VoucherConstants.OP_BAL && !_ifJobWorkOpening)
            {
                if (!IsQtyIn())
                {
                    _dropdownMode = CompSettings.EnableParamStockAdjDropdown;
                }
                else
                {
                    if (!_enableParamBCNGeneration || _ifConsumedGoods)
                    {
                        _dropdownModeQtyIn = CompSettings.EnableParamStockQtyInDropdown;
                        if (_ifConsumedGoods)
                        {
                            _dropdownModeQtyIn = true;
                        }
                    }
                }
                onPropertyChanged(nameof(DropdownModeButtonText));
            }
            ItemName = input.ItemName;
            ItemAlias = input.ItemAlias ?? string.Empty;
            WarehouseName = input.MCName;
            _mainQty = input.MainQty;
            _altQty = input.AltQty;
            // The header shows quantities as positive values, while _mainQty and _altQty keep the
            // sign that came in with the input.
            Qty = (decimal)Math.Abs(input.MainQty);
            AltQtyHeader = (decimal)Math.Abs(input.AltQty);
            VoucherType = input.VchType.ToString();
            _itemMRP = (decimal)input.ItemMRP;
            _salesPrice = (decimal)input.SalesPrice;
            MainUnitName = !string.IsNullOrEmpty(input.MainCurUnitName) ? input.MainCurUnitName.Trim() : "";
            AltUnitName = !string.IsNullOrEmpty(input.AltCurUnitName) ? input.AltCurUnitName.Trim() : "";
            updateItemWarehouseText();
            updateQtyText();
            // The existing entries default to an empty list; the other items' list is stored as
            // given and can be null.
            _existingParamStockArr = input.MultiParamStockArr ?? new List<ParamStockDetails>();
            _otherItemsParamStockArr = input.OtherItemsParamStockArr;
            if (ParamRows == null)
            {
                ParamRows = new ObservableCollection<ParamRowViewModel>();
            }
            // Both structures are cleared first, so a structure from an earlier load cannot carry
            // over when this load finds none.
            _discountStructure = null;
            _markupStructure = null;
            string discStructName = "";
            // Purchase-type vouchers use the purchase structure names. So do material receipts
            // with tran type 3 and material issues with tran type 4. Every other voucher uses the
            // sale names. A blank name falls back to DSName, and then to the name of master 501 if
            // that master exists.
            bool isPur = (_vchType == VoucherConstants.PURCHASE || _vchType == VoucherConstants.PURCHASE_ORDER || _vchType == VoucherConstants.PURCHASE_QUOTATION || _vchType == VoucherConstants.PURCHASE_RETURN ||
                          (_vchType == VoucherConstants.MATERIAL_RECEIPT && _tranType == 3) || (_vchType == VoucherConstants.MATERIAL_ISSUE && _tranType == 4));
            if (isPur)
            {
                discStructName = input.PurcDiscStructName ?? "";
            }
            else
            {
                discStructName = input.SaleDiscStructName ?? "";
            }
            if (string.IsNullOrWhiteSpace(discStructName))
            {
                discStructName = input.DSName ?? "";
            }
            if (!string.IsNullOrWhiteSpace(discStructName))
            {
                _discountStructure = MasterHelper.GetDiscountStructDetails(discStructName);
            }
            else
            {
                string cDSName = MasterHelper.masterCode2NameIfExist(501) ?? "";
                if (!string.IsNullOrWhiteSpace(cDSName))
                {
                    _discountStructure = MasterHelper.GetDiscountStructDetails(cDSName);
                }
            }
            string markupStructName = "";
            // The purchase test is computed again in exactly the same way for markups, and it uses
            // the matching fallback chain: MSName, then master 526.
            isPur = (_vchType == VoucherConstants.PURCHASE || _vchType == VoucherConstants.PURCHASE_ORDER || _vchType == VoucherConstants.PURCHASE_QUOTATION || _vchType == VoucherConstants.PURCHASE_RETURN ||
                          (_vchType == VoucherConstants.MATERIAL_RECEIPT && _tranType == 3) || (_vchType == VoucherConstants.MATERIAL_ISSUE && _tranType == 4));
            if (isPur)
            {
                markupStructName = input.PurcMarkupStructName ?? "";
            }
            else
            {
                markupStructName = input.SaleMarkupStructName ?? "";
            }
            if (string.IsNullOrWhiteSpace(markupStructName))
            {
                markupStructName = input.MSName ?? "";
            }
            if (!string.IsNullOrWhiteSpace(markupStructName))
            {
                _markupStructure = MasterHelper.GetMarkupStructDetails(markupStructName);
            }
            else
            {
                string cMSName = MasterHelper.masterCode2NameIfExist(526) ?? "";
                if (!string.IsNullOrWhiteSpace(cMSName))
                {
                    _markupStructure = MasterHelper.GetMarkupStructDetails(cMSName);
                }
            }
            
            // If a lookup found no structure, or found one without a name, an in-memory "Simple %,
            // Item Price" structure of type 0 with one discount is used. From this point on both
            // structures are never null.
            if (_discountStructure == null || string.IsNullOrEmpty(_discountStructure.Name))
            {
                _discountStructure = new DSMastDTO
                {
                    Name = "Simple %, Item Price",
                    DSType = 0,
                    NoOfDisc = 1
                };
            }
            if (_markupStructure == null || string.IsNullOrEmpty(_markupStructure.Name))
            {
                _markupStructure = new DSMastDTO
                {
                    Name = "Simple %, Item Price",
                    DSType = 0,
                    NoOfDisc = 1
                };
            }
            // The pending stock is loaded first, then the columns and margins, then the stored
            // rows, so the rows are placed into a grid whose layout is already final.
            LoadMasterPendingParamStock();
            SetGrdCol();
            CalculateTotalMargins();
            LoadExistingDataToGrid();
            // The refresh flag starts true. It is cleared unless BCN generation is active outside
            // orders, consumed goods and job-work opening. In manual mode it stays true only when
            // BCNGenerationMode is 0. In automatic mode it is cleared for outgoing stock, and for
            // incoming stock when the generation basis code is 1.
            _refreshBtn = true;
            if (_enableParamBCNGeneration && !isDiscStd && !isMkpStd && !_ifConsumedGoods && !_ifJobWorkOpening)
            {
                if (_manualMode)
                {
                    if (CompSettings.BCNGenerationMode == 0)
                    {
                        _refreshBtn = true;
                    }
                    else
                    {
                        _refreshBtn = false;
                    }
                }
                else
                {
                    if (!IsQtyIn())
                    {
                        _refreshBtn = false;
                    }
                    else
                    {
                        if (CommonFnc.bcnGenerationBasisName2Code(CompSettings.BCNGenerationBasis) == 1)
                        {
                            _refreshBtn = false;
                        }
                    }
                }
            }
            else
            {
                _refreshBtn = false;
            }
            // Input mode 2 clears the refresh flag whatever the rules above set.
            if (_inputMode == 2)
            {
                _refreshBtn = false;
            }
            // The input controls and buttons are updated only after every mode flag in this method
            // has its final value.
            SetInputControls();
            updateButtonVisibility();
            _loadingDb = false;
            AfterSetData?.Invoke(this, EventArgs.Empty);
        }
    }
}
