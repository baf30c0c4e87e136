/*
 * Copies a loaded item record into the item-master form's bindable properties, formats numbers for
 * display and combines item flags with company settings. A second loader maps a cloud-sync review
 * record into a smaller set of fields. Both loaders raise _suppressValidation while they run and
 * lower it at the end, while the setters they assign through fire change notifications and side
 * effects. Several setters write other properties: Name writes PrintName, and the unit setters can
 * write ConFactor, SelectedConFactType and DoNotMaintainStkBal. For that reason the loaders assign
 * the dependent fields after the fields whose setters would overwrite them. The rest of the file
 * holds the blocked-status label, conversion-factor validation, alternate-quantity recalculation
 * and unit-based visibility flags.
 */
using System;
#nullable disable
using System.Collections.Generic;
using Controller.Constants;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Controller.DTOs;
using Controller.Registry;
using Controller.Interfaces;
using Controller.Services;
using Presentation.Views;
using Presentation.Services;
using Presentation.Helpers;
using TextBox = System.Windows.Controls.TextBox;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using Controller.Helpers;

namespace Presentation.ViewModels
{
    public partial class ItemMastViewModel : ViewModelBase, Services.IKeyHandler
    {
        /// <summary>
        /// Assigns every form field from the DTO in a fixed order. Numbers are rendered with a
        /// decimal count from company settings: quantities use QtyDecimal, money uses CurDecimal,
        /// and discounts and markups use ItemwiseDiscDecimal. For example, a sale price of 12.5
        /// with CurDecimal 2 becomes "12.50". An item's feature flag is turned on only when the
        /// matching company setting is also on.
        /// </summary>
        public void loadFieldsFromDTO(ItemDTO dto)
        {
            // The user-details label is refreshed before the null check, so it receives the DTO
            // even when it is null and nothing else gets loaded.
            updateUserDetailsLabel(dto);
            // With a null DTO the method returns before raising _suppressValidation, so the flag
            // keeps whatever value it had.
            if (dto == null)
            {
                return;
            }

            // Every setter call below runs with this flag raised; it is lowered only on the
            // method's last line.
            _suppressValidation = true;
            // Only store accounting codes in Edit mode
            if (_mode == 2) // Edit mode - for find and change validation
            {
                // _code and the old name, alias and group are refreshed only in Edit mode. In any
                // other mode they keep their earlier values, and the image lookup below uses that
                // _code.
                _code = dto.tmpCode;
                _oldAccName = dto.Name;
                _oldAlias = dto.Alias;
                _oldGroupName = dto.ParentGrpName ?? "";
            }
            
            // Name is set before PrintName because the Name setter copies its value into PrintName
            // when it changes; assigning PrintName afterwards restores the stored print name.
            Name = dto.Name;
            Alias = dto.Alias;
            PrintName = dto.PrintName;

            SelectedGroup = dto.ParentGroup;

            // Load image path from database if image saving is enabled
            if (CompSettings.EnableItemMastImageSaving)
            {
                try
                {
                    var imageRepository = ServiceRegistry.Resolve<IImageRepository>();
                    // A missing repository and a null result both end as an empty path. Any
                    // exception during the load is caught below, so a failed image does not stop
                    // the form from loading.
                    ImagePath = imageRepository?.loadImageToTempFile(_code, (short)ItemMastImageType.ITEMIMAGE, dto.Name) ?? "";
                }
                catch
                {
                    ImagePath = "";
                }
            }
            else
            {
                ImagePath = dto.ImagePath ?? "";
            }

            if (dto.MainUnit != null)
            {
                // Units are held as text, and a null unit becomes an empty string, which the
                // visibility flags treat as no unit. Setting SelectedUnit also runs
                // UpdateConFactTypes and may switch DoNotMaintainStkBal on, which is why that flag
                // is reassigned from the DTO further down.
                SelectedUnit = dto.MainUnit.ToString();
            }
            else
            {
                SelectedUnit = "";
            }

            if (dto.AltUnit != null)
            {
                // Setting the alternate unit can call txtAltUnit_Change, which may set ConFactor
                // to "1" or rewrite SelectedConFactType. Both are assigned from the DTO a few
                // lines below, so the stored values win.
                SelectedAltUnit = dto.AltUnit.ToString();
            }
            else
            {
                SelectedAltUnit = "";
            }

            // Opening stock may hold non-numeric text; keep the original string when it can't be parsed.
            if (double.TryParse(dto.OPStockInMainUnit, out var opStockMainD))
                OpStockMainUnit = opStockMainD.ToString("F" + Convert.ToInt32(CompSettings.QtyDecimal));
            else
                OpStockMainUnit = dto.OPStockInMainUnit ?? 0.ToString("F" + Convert.ToInt32(CompSettings.QtyDecimal));

            // Follows the same rule as the main-unit stock. A parsable value is reformatted,
            // unparsable text is kept as it is, and null becomes zero. With QtyDecimal 3, "5"
            // becomes "5.000" and null becomes "0.000".
            if (double.TryParse(dto.OPStockInAltUnit, out var opStockAltD))
                OpStockAltUnit = opStockAltD.ToString("F" + Convert.ToInt32(CompSettings.QtyDecimal));
            else
                OpStockAltUnit = dto.OPStockInAltUnit ?? 0.ToString("F" + Convert.ToInt32(CompSettings.QtyDecimal));

            OpAmount = dto.OPAmount.ToString("F" + Convert.ToInt32(CompSettings.CurDecimal));
            // Type 2 stores the factor inverted, so it is shown as its reciprocal: a stored 0.25
            // appears as 4. Any other type shows the stored value unchanged.
            ConFactor = dto.ConFactorType != 2 ? dto.ConversionFactor.ToString() : CommonFnc.DivideNum(1, dto.ConversionFactor).ToString();
            // Type 1 reads Alt/Main and any other type reads Main/Alt, so units "Pcs" and "Box"
            // with type 1 give "Box/Pcs". This assignment also raises the type-changed flag, so
            // the next txtConFactType_ValidateEntry recalculates alternate stock.
            SelectedConFactType = dto.ConFactorType == 1 ? $"{SelectedAltUnit}/{SelectedUnit}" : $"{SelectedUnit}/{SelectedAltUnit}";

            SalesPrice = dto.SalePrice.ToString("F" + Convert.ToInt32(CompSettings.CurDecimal));
            PurcPrice = dto.PurchasePrice.ToString("F" + Convert.ToInt32(CompSettings.CurDecimal));
            MRP = dto.MRP.ToString("F" + Convert.ToInt32(CompSettings.CurDecimal));
            MinSalePrice = dto.MinSalePrice.ToString("F" + Convert.ToInt32(CompSettings.CurDecimal));

            PackingUnitReq = dto.PackingUnitReq;
            PackingUnitName = dto.PackingUnitName;
            // The packing unit, its factor and its prices are each written to two properties that
            // the form keeps in step.
            PackagingUnit = dto.PackingUnitName; // Sync with PackagingUnit
            ConFactorPU = dto.ConFactorPU.ToString();
            PkgConFactor = dto.ConFactorPU.ToString(); // Sync with PkgConFactor

            SalePricePU = dto.SalePricePU.ToString("F" + Convert.ToInt32(CompSettings.CurDecimal));
            PkgSalesPrice = dto.SalePricePU.ToString("F" + Convert.ToInt32(CompSettings.CurDecimal)); // Sync
            PurcPricePU = dto.PurcPricePU.ToString("F" + Convert.ToInt32(CompSettings.CurDecimal));
            PkgPurcPrice = dto.PurcPricePU.ToString("F" + Convert.ToInt32(CompSettings.CurDecimal)); // Sync
            SelfVal = dto.StockValPrice.ToString("F" + Convert.ToInt32(CompSettings.CurDecimal));
            StockValMethod = dto.StockValMethod.ToString();
            // SrNoDet: 2=Automatic, otherwise Manual
            SrNoDet = dto.ItemSrNoType == 2 ? "Automatic" : "Manual";

            // MRP detail is "1" only when both the item and the company enable MRP-wise stock; if
            // either is off it is "0".
            MRPDet = dto.EnableMRPWiseStock && CompSettings.EnableMRPWiseStock ? "1" : "0";
            IsMRPDetEnabled = dto.EnableMRPWiseStock && CompSettings.EnableMRPWiseStock;

            IsParameterEnabled = dto.EnableMultiParamStock && CompSettings.EnableMultiParamStock;
            // This reads IsParameterEnabled from the previous line, so the two lines must stay in
            // this order. BCN needs the item flag, parameter stock and the company BCN setting all
            // on.
            IsBCNEnabled = dto.EnableBCN && IsParameterEnabled && CompSettings.EnableParamBCNGeneration;

            PurchaseAccount = dto.PurchaseAccount;
            SalesAccount = dto.SalesAccount;
            // The posting-account fields simply mirror the sale and purchase accounts.
            AccPostingForSale = dto.SalesAccount;
            AccPostingForPurc = dto.PurchaseAccount;

            // Set checkbox states based on DTO values
            if (dto.SpecifySalesAcc)
            {
                // "Specify Here" takes precedence over "Specify in Vch." when both DTO flags are
                // set, and neither flag gives "Not Reqd.". The purchase side below follows the
                // same order.
                AccPostingOptionForSale = "Specify Here";
            }
            else if (dto.SpecifySalesAccInVch)
            {
                AccPostingOptionForSale = "Specify in Vch.";
            }
            else
            {
                AccPostingOptionForSale = "Not Reqd.";
            }

            if (dto.SpecifyPurcAcc)
            {
                AccPostingOptionForPurc = "Specify Here";
            }
            else if (dto.SpecifyPurcAccInVch)
            {
                AccPostingOptionForPurc = "Specify in Vch.";
            }
            else
            {
                AccPostingOptionForPurc = "Not Reqd.";
            }

            ExpiryDays = dto.SavedBatchExpDays.ToString();
            // ParamDet shows the DTO's PercentOfAmount value as text.
            ParamDet = dto.PercentOfAmount.ToString();

            // BatchDet: 2=Automatic, otherwise Manual
            BatchDet = dto.ItemBatchNoType == 2 ? "Automatic" : "Manual";


            // Set ExpiryDateReq based on BatchSpecifyDate value using helper function
            ExpiryDateReq = GetStringFromBatchMfgExpReq(dto.BatchSpecifyDate);

            // Set description (Add1/Add2/Add3/Add4)
            if (dto.Address != null)
            {
                // Blank address lines are dropped before joining, so lines "A", "" and "C" produce
                // "A" and "C" on two lines with no empty line between them.
                List<string> addr = new List<string>();

                if (!string.IsNullOrWhiteSpace(dto.Address.Address1)) addr.Add(dto.Address.Address1);
                if (!string.IsNullOrWhiteSpace(dto.Address.Address2)) addr.Add(dto.Address.Address2);
                if (!string.IsNullOrWhiteSpace(dto.Address.Address3)) addr.Add(dto.Address.Address3);
                if (!string.IsNullOrWhiteSpace(dto.Address.Address4)) addr.Add(dto.Address.Address4);

                Description = string.Join(Environment.NewLine, addr);
                // When the DTO has no address, Description and _addressDTO are not touched and
                // keep their earlier values.
                _addressDTO = dto.Address;
            }

            SelectedTaxCategory = dto.TaxCategory;
            ItemCatCol = dto.ItemCatCol ?? "";
            MasterSeriesGroupCol = dto.MasterSeriesGroup ?? "";
            ItemHSN = dto.HSNCode;

            // Load other fields
            _masterNotes = dto.MasterNotes;
            // IsCriticalLevel is the bindable mirror of _criticalLevels. The level and day values
            // go only into backing fields and raise no notification.
            _criticalLevels = dto.CriticalLevels;
            IsCriticalLevel = _criticalLevels;
            _minimumLevel = dto.MinimumLevel;
            _reorderLevel = dto.ReorderLevel;
            _maximumLevel = dto.MaximumLevel;
            _minimumDays = dto.MinimumDays;
            _reorderDays = dto.ReorderDays;
            _maximumDays = dto.MaximumDays;

            // Both lists are copied into new lists, so edits on the form do not alter the DTO's
            // lists. A null list becomes an empty one.
            _mcWiseCriticalLevel = dto.MCWiseCriticalLevel != null ? new List<MCWiseCriticalInfo>(dto.MCWiseCriticalLevel) : new List<MCWiseCriticalInfo>();
            _branchWisePriceInfo = dto.MaintainMultiBranchDet != null ? new List<BranchWisePriceInfo>(dto.MaintainMultiBranchDet) : new List<BranchWisePriceInfo>();
            // This runs after both lists above are assigned, so it works on the branch-wise data
            // of the item being loaded.
            ManipulatePricesBranchWiseForLoading(dto);

            SalePriceDU = dto.SalePriceDU.ToString("F" + Convert.ToInt32(CompSettings.CurDecimal));
            PurchasePriceDU = dto.PurchasePriceDU.ToString("F" + Convert.ToInt32(CompSettings.CurDecimal));
            MinSalePriceDU = dto.MinSalePriceDU.ToString("F" + Convert.ToInt32(CompSettings.CurDecimal));

            // Discounts use ItemwiseDiscDecimal rather than CurDecimal, so with 2 decimals a
            // discount of 5 becomes "5.00".
            SalesDiscount = dto.SalesDiscount.ToString("F" + Convert.ToInt32(CompSettings.ItemwiseDiscDecimal));
            PurcDiscount = dto.PurcDiscount.ToString("F" + Convert.ToInt32(CompSettings.ItemwiseDiscDecimal));
            CompoundSalesDisc = dto.CompoundSalesDisc ?? "";
            CompoundPurcDisc = dto.CompoundPurcDisc ?? "";
            SpecifyDiscStructureTaggingForSale = dto.SpecifyDiscStructureTaggingForSale;
            IsSaleDiscStructure = dto.SpecifyDiscStructureTaggingForSale; // Sync radio selection
            // A null tagging list becomes empty. The structure name shown comes from the first
            // entry only, or is empty when there are none; the purchase and markup taggings below
            // follow the same rule.
            SaleDiscStructTagging = dto.SaleDiscStructTagging ?? new System.Collections.Generic.List<SaleDiscStructTaggingInfo>();
            SaleDiscStructure = SaleDiscStructTagging?.Count > 0 ? SaleDiscStructTagging[0].StructName : "";
            SpecifyDiscStructureTaggingForPurc = dto.SpecifyDiscStructureTaggingForPurc;
            IsPurcDiscStructure = dto.SpecifyDiscStructureTaggingForPurc; // Sync radio selection
            PurcDiscStructTagging = dto.PurcDiscStructTagging ?? new System.Collections.Generic.List<PurcDiscStructTaggingInfo>();
            PurcDiscStructure = PurcDiscStructTagging?.Count > 0 ? PurcDiscStructTagging[0].StructName : "";

            SaleMarkup = dto.SaleMarkup.ToString("F" + Convert.ToInt32(CompSettings.ItemwiseDiscDecimal));
            PurcMarkup = dto.PurcMarkup.ToString("F" + Convert.ToInt32(CompSettings.ItemwiseDiscDecimal));
            CompoundSalesMarkup = dto.CompoundSalesMarkup ?? "";
            CompoundPurcMarkup = dto.CompoundPurcMarkup ?? "";
            SpecifyMarkupStructureTaggingForSale = dto.SpecifyMarkupStructureTaggingForSale;
            SaleMarkupStructTagging = dto.SaleMarkupStructTagging ?? new System.Collections.Generic.List<SaleMarkupStructTaggingInfo>();
            SaleMarkupStructure = SaleMarkupStructTagging?.Count > 0 ? SaleMarkupStructTagging[0].StructName : "";
            SpecifyMarkupStructureTaggingForPurc = dto.SpecifyMarkupStructureTaggingForPurc;
            PurcMarkupStructTagging = dto.PurcMarkupStructTagging ?? new System.Collections.Generic.List<PurcMarkupStructTaggingInfo>();
            PurcMarkupStructure = PurcMarkupStructTagging?.Count > 0 ? PurcMarkupStructTagging[0].StructName : "";

            MultiplePriceListForSale = dto.MultiplePriceListForSale;
            TaxInclSalePrice = dto.TaxInclSalePrice;
            TaxInclPurcPrice = dto.TaxInclPurcPrice;
            TaxRateLocal = dto.TaxRateLocal.ToString();
            TaxRateLocal1 = dto.TaxRateLocal1.ToString();
            TaxRateCentral = dto.TaxRateCentral.ToString();

            AssignDefaultMC = dto.AssignDefaultMC;
            DefaultMCName = dto.DefaultMCName;
            FreezeDefaultMC = dto.FreezeDefaultMC;
            SkipInGST = dto.SkipInGST;

            // Reassigned here so the stored value overrides any change the SelectedUnit setter
            // made for an "N.A." unit.
            DoNotMaintainStkBal = dto.DoNotMaintainStkBal;
            EnableItemSizingInfo = dto.EnableItemSizingInfo;
            SizingInfoAppliedOn = dto.SizingInfoAppliedOn;
            // Both the raw code and its display text are kept, and the helper turns the stored
            // code into the selector's text. Price-applied-on and default units below work the
            // same way.
            ItemSizingApplicable = GetStringFromSizingInfoAppliedOn(dto.SizingInfoAppliedOn);

            DefaultPricesAppliedOnSales = dto.DefaultPricesAppliedOnSales;
            DefaultPricesAppliedOnPurc = dto.DefaultPricesAppliedOnPurc;
            SalePriceAppliedOn = GetStringFromPricingUnit(dto.DefaultPricesAppliedOnSales);
            PurcPriceAppliedOn = GetStringFromPricingUnit(dto.DefaultPricesAppliedOnPurc);

            DefaultUnitForSale = GetStringFromDefaultUnit(dto.DefaultUnitSales);
            DefaultUnitForPurc = GetStringFromDefaultUnit(dto.DefaultUnitPurc);

            // Batch and serial tracking are on only when both the item and the company enable
            // them.
            IsBatchEnabled = dto.BatchByBatchDetails && CompSettings.BatchByBatch;
            IsSerialNoEnabled = dto.MaintainSerialNoTracking && CompSettings.EnableSerialNoTracking;

            // These numbering, warranty and broker values go straight to backing fields with no
            // change notification.
            _itemAutoSrNum = dto.ItemAutoSrNum;
            _itemSrNoStructure = dto.ItemSrNoStructure;
            _itemSrNoFrequency = dto.ItemSrNoFrequency;
            _trackPurcWarranty = dto.TrackPurcWarranty;
            _purcWarrMonth = dto.PurcWarrMonth;
            _trackSaleWarranty = dto.TrackSaleWarranty;
            _saleWarrMonth = dto.SaleWarrMonth;
            _trackInstallWarranty = dto.TrackInstallWarranty;
            _installWarrMonth = dto.InstallWarrMonth;
            _itemAutoBatchNum = dto.ItemAutoBatchNum;
            _itemBatchNoStructure = dto.ItemBatchNoStructure;
            _itemBatchNoFrequency = dto.ItemBatchNoFrequency;
            _brokerAssigned = dto.BrokerAssigned;
            _brokerName = dto.BrokerName ?? "";
            _freezeBroker = dto.FreezeBroker;
            _defaultBrokerage = dto.DefaultBrokerage;
            _brokerage = dto.Brokerage;
            _brokerageMode = dto.BrokerageMode;
            _freezeBrokerage = dto.FreezeBrokerage;
            _tmpBrokerCode = dto.tmpBrokerCode;

            // A multi-price list is replaced only when the DTO has at least one entry. A null or
            // empty list leaves the previous _saleMultiPrices in place, and the purchase list
            // behaves the same way.
            if (dto.SaleMultiPrices != null && dto.SaleMultiPrices.Count > 0)
            {
                _saleMultiPrices = dto.SaleMultiPrices.Select(info => MultiPriceDateWiseUI.FromSaleMultiPricesInfo(info)).ToList();
            }
            if (dto.PurcMultiPrices != null && dto.PurcMultiPrices.Count > 0)
            {
                _purcMultiPrices = dto.PurcMultiPrices.Select(info => MultiPriceDateWiseUI.FromPurcMultiPricesInfo(info)).ToList();
            }
            // Aliases are copied into a new list, while _dateWiseHSN holds the DTO's own list, or
            // a new empty one when that is null.
            _multipleItemAliases = dto.MultipleItemAliases != null ? new List<MultipleAlias>(dto.MultipleItemAliases) : new List<MultipleAlias>();
            _dateWiseHSN = dto.DateWiseHSNInfo ?? new List<DateWiseHSN>();

            // Validation resumes only here, after every field has been assigned.
            _suppressValidation = false;
        }
        
        #region Blocked / De-activated Status

        /// <summary>
        /// Text shown in the blocked status label.
        /// </summary>
        public string BlockedStatusText
        {
            get => _blockedStatusText;
            // Each set raises a change notification, even when the value is the same.
            set { _blockedStatusText = value; OnPropertyChanged(nameof(BlockedStatusText)); }
        }

        /// <summary>
        /// Whether the blocked/de-activated status label is visible.
        /// </summary>
        public bool IsBlockedStatusVisible
        {
            get => _isBlockedStatusVisible;
            set { _isBlockedStatusVisible = value; OnPropertyChanged(nameof(IsBlockedStatusVisible)); }
        }

        /// <summary>
        /// Determines the appropriate BlockedStatusText and IsBlockedStatusVisible
        /// based on the master's MasterBlocked and MasterDeactive flags.
        /// </summary>
        private void UpdateBlockedStatusLabel(bool masterBlocked, bool masterDeactive)
        {
            // Both flags together give the combined message, a single flag gives its own message,
            // and neither flag hides the label with empty text.
            if (masterBlocked && masterDeactive)
            {
                BlockedStatusText = "[This master has been BLOCKED and DE-ACTIVATED.]";
                IsBlockedStatusVisible = true;
            }
            else if (masterBlocked)
            {
                BlockedStatusText = "[This master has been BLOCKED.]";
                IsBlockedStatusVisible = true;
            }
            else if (masterDeactive)
            {
                BlockedStatusText = "[This master has been DE-ACTIVATED.]";
                IsBlockedStatusVisible = true;
            }
            else
            {
                BlockedStatusText = "";
                IsBlockedStatusVisible = false;
            }
        }

        #endregion
        /// <summary>
        /// Besides notifying, a new title is pushed into the first TopMenu entry when the menu
        /// exists and has at least one item.
        /// </summary>
        public string TitleText
        {
            get => _TitleText;
            set
            {
                _TitleText = value;
                OnPropertyChanged(nameof(TitleText));
                // Also update TopMenu if available
                if (TopMenu != null && TopMenu.Count > 0)
                {
                    TopMenu[0].TitleText = value;
                }
            }
        }

        /// <summary>
        /// The setter has no equality check. Every assignment notifies, rebuilds the conversion
        /// types through UpdateConFactTypes and refreshes the visibility flags that depend on the
        /// main unit.
        /// </summary>
        public string SelectedUnit
        {
            get { return _selectedUnit; }
            set
            {
                _selectedUnit = value;
                OnPropertyChanged(nameof(SelectedUnit));
                RaiseCanExecuteChanged();
                // Notify visibility properties that depend on SelectedUnit
                OnPropertyChanged(nameof(IsConFactorAndTypeVisible));
                OnPropertyChanged(nameof(IsOpStockAltUnitVisible));
                OnPropertyChanged(nameof(IsItemSizingApplicableVisible));
                OnPropertyChanged(nameof(IsPriceAppliedOnRowVisible));
                OnPropertyChanged(nameof(IsMainSalePriceVisible));
                OnPropertyChanged(nameof(IsMainMinSalePriceVisible));
                OnPropertyChanged(nameof(IsMainPurcPriceVisible));
                OnPropertyChanged(nameof(IsAltSalePriceVisible));
                OnPropertyChanged(nameof(IsAltMinSalePriceVisible));
                OnPropertyChanged(nameof(IsAltPurcPriceVisible));
                OnPropertyChanged(nameof(IsAltUnitPricingHeaderVisible));
                OnPropertyChanged(nameof(IsDateWiseSalePriceLabelVisible));
                OnPropertyChanged(nameof(IsDateWiseMinSalePriceLabelVisible));
                OnPropertyChanged(nameof(IsDateWisePurcPriceLabelVisible));
                OnPropertyChanged(nameof(IsPkgDetailsVisible));
                OnPropertyChanged(nameof(PkgCFModeLabel));
                OnPropertyChanged(nameof(PkgPriceUnitLabel));
                OnPropertyChanged(nameof(IsDefaultUnitVisible));
                UpdateConFactTypes();

                // This only ever switches stock-balance tracking on. When the option is visible
                // and the trimmed unit equals "N.A." case-insensitively, DoNotMaintainStkBal
                // becomes true; no other unit clears it.
                if (IsDontMaintainStockVisible)
                {
                    if (string.Equals(_selectedUnit?.Trim(), "N.A.", StringComparison.OrdinalIgnoreCase))
                    {
                        DoNotMaintainStkBal = true;
                    }
                }
            }
        }

        public string SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                // Unlike SelectedUnit, the notification and command refresh happen only when the
                // group text actually changes, compared case-sensitively.
                if (_selectedGroup != value)
                {
                    _selectedGroup = value;
                    OnPropertyChanged(nameof(SelectedGroup));
                    RaiseCanExecuteChanged();
                }
            }
        }

        public string SelectedTaxCategory
        {
            get { return _selectedTaxCategory; }
            set
            {
                _selectedTaxCategory = value;
                OnPropertyChanged(nameof(SelectedTaxCategory));
                
                // Update GSType when Tax Category changes
                RaiseCanExecuteChanged();
                // Every assignment reruns the tax-category lookup, so _gsType follows the selected
                // category.
                updateGSTypeFromTaxCategory();
                
            }
        }

        /// <summary>
        /// Look up the tax category by name and update _gsType from GSType.
        /// </summary>
        private void updateGSTypeFromTaxCategory()
        {
            // Looks up the name among the sale-tax categories. _gsType takes the category's GSType
            // when one is found. A blank name, a name with no match or any exception from the
            // service leaves it at 0.
            try
            {
                if (!string.IsNullOrWhiteSpace(_selectedTaxCategory))
                {
                    // A new service instance is created for every lookup.
                    var taxCatService = new Controller.Services.TaxCategoryService();
                    var taxCategory = taxCatService.getTaxCategoryByName((short)TaxType.SaleTax, _selectedTaxCategory);
                    if (taxCategory != null)
                    {
                        _gsType = taxCategory.GSType;
                        return;
                    }
                }
            }
            catch
            {
                // Ignore errors
            }
            
            // Default to 0 if no tax category found or error occurred
            _gsType = 0;
        }

        // ================================================================
        // CLOUD SYNC FIELD MAPPING
        // ================================================================
        
        public void LoadFromCloudSyncDTO(Controller.DTOs.ItemDTO dto, string originalJson, int autoCode, int masterCode, int selectedIndex)
        {
            // A null DTO shows an error popup and returns without changing any field or cloud-sync
            // flag.
            if (dto == null)
            {
                Presentation.Services.PopupService.Instance?.ShowError("Failed to load item data", "Item data is missing", null);
                return;
            }
            
            // Set cloud sync review flag for saving
            _isCloudSyncReview = true;
            // These record which cloud-sync row is under review, and _isCloudSyncReview marks the
            // save as a review.
            _cloudSyncAutoCode = autoCode;
            _cloudSyncMasterCode = masterCode;
            _cloudSyncSelectedIndex = selectedIndex;
            
            _suppressValidation = true;

            // Basic fields
            _oldAccName = dto.Name;
            // Unlike loadFieldsFromDTO, the old name and alias are captured in any mode, and _code
            // and _oldGroupName are not set.
            _oldAlias = dto.Alias;
            // Null names become empty. Name is assigned before PrintName, so the stored print name
            // replaces the copy made by the Name setter.
            Name = dto.Name ?? "";
            Alias = dto.Alias ?? "";
            PrintName = dto.PrintName ?? "";
            
            // Parent group
            SelectedGroup = dto.ParentGrpName ?? "";
            
            // Units
            SelectedUnit = dto.MainUnitName ?? "";
            // The units and the group come from the DTO's name fields, not the unit values used by
            // loadFieldsFromDTO. ConFactor is assigned after the alternate unit, so the unit
            // setter's side effects do not override it.
            SelectedAltUnit = dto.AltUnitName ?? "";
            // The factor is shown as stored, with no reciprocal for any factor type, and
            // SelectedConFactType is not set here.
            ConFactor = dto.ConFactor.ToString();
            
            // Packing
            PackingUnitReq = dto.PackingUnitReq;
            PackingUnitName = dto.PackingUnitName ?? "";
            PackagingUnit = dto.PackingUnitName ?? "";
            ConFactorPU = dto.ConFactorPU.ToString();
            PkgConFactor = dto.ConFactorPU.ToString();
            
            // Tax category
            SelectedTaxCategory = dto.TaxCategory ?? "";
            
            // Item category and series
            ItemCatCol = dto.ItemCatCol ?? "";
            MasterSeriesGroupCol = dto.MasterSeriesGroup ?? "";
            
            // HSN
            ItemHSN = dto.HSNCode ?? "";
            
            // Prices
            SalesPrice = dto.SalePrice.ToString();
            // Prices use plain ToString rather than the settings-based decimals, so 12.5 shows as
            // "12.5" and not "12.50".
            SalesDiscount = dto.SalesDiscount.ToString();
            PurcPrice = dto.PurchasePrice.ToString();
            MRP = dto.MRP.ToString();
            MinSalePrice = dto.MinSalePrice.ToString();
            
            // Validation resumes after the subset of fields this loader covers; every other field
            // keeps its previous value.
            _suppressValidation = false;
        }

        public string SelectedAltUnit
        {
            get { return _selectedAltUnit; }
            set
            {
                // The units are compared case-insensitively, so changing "box" to "Box" is not a
                // change. Notifications still fire, but conversion types are not rebuilt and the
                // factor logic does not run.
                bool changed = !String.Equals(_selectedAltUnit, value, StringComparison.OrdinalIgnoreCase);
                _selectedAltUnit = value;
                OnPropertyChanged(nameof(SelectedAltUnit));
                OnPropertyChanged(nameof(IsConFactorAndTypeVisible));
                OnPropertyChanged(nameof(IsOpStockAltUnitVisible));
                OnPropertyChanged(nameof(IsItemSizingApplicableVisible));
                OnPropertyChanged(nameof(IsDefaultUnitVisible));
                OnPropertyChanged(nameof(IsPriceAppliedOnRowVisible));
                OnPropertyChanged(nameof(IsMainSalePriceVisible));
                OnPropertyChanged(nameof(IsMainMinSalePriceVisible));
                OnPropertyChanged(nameof(IsMainPurcPriceVisible));
                OnPropertyChanged(nameof(IsAltSalePriceVisible));
                OnPropertyChanged(nameof(IsAltMinSalePriceVisible));
                OnPropertyChanged(nameof(IsAltPurcPriceVisible));
                OnPropertyChanged(nameof(IsAltUnitPricingHeaderVisible));
                OnPropertyChanged(nameof(IsDateWiseSalePriceLabelVisible));
                OnPropertyChanged(nameof(IsDateWiseMinSalePriceLabelVisible));
                OnPropertyChanged(nameof(IsDateWisePurcPriceLabelVisible));
                if (changed)
                {
                    UpdateConFactTypes();
                    // Runs after UpdateConFactTypes, so any type it sets is the last one written.
                    txtAltUnit_Change(); // Trigger conversion factor update when AltUnit changes
                }
            }
        }

        private void txtAltUnit_Change()
        {
            // When CompareStr reports the two units equal, the factor is forced to 1 and the
            // alternate stock mirrors the main stock.
            if (CommonFunctions.CompareStr(SelectedAltUnit, SelectedUnit, false) == 0)
            {
                DisableConversionFactor();
                return;
            }
            
            EnableConversionFactor();
            
            if (!string.IsNullOrEmpty(SelectedAltUnit) && !string.IsNullOrEmpty(SelectedUnit))
            {
                // With different, non-empty units the type defaults to Alt/Main; for example, main
                // unit "Pcs" and alternate "Box" give "Box/Pcs".
                SelectedConFactType = $"{SelectedAltUnit}/{SelectedUnit}";
            }
        }

        private void DisableConversionFactor()
        {
            ConFactor = "1";
            // With a factor of 1, the alternate stock is a straight copy of the main-stock text.
            OpStockAltUnit = OpStockMainUnit;
        }

        private void EnableConversionFactor()
        {
        }

        /// <summary>
        /// Returns false and shows a popup when the factor is zero. Text that does not parse leaves
        /// the factor at 0, so "abc" is rejected with the zero-factor message.
        /// </summary>
        public bool txtConFactor_ValidateEntry()
        {
            double.TryParse(ConFactor, out double conFactor);
            string errorMsg = "";
            
            if (!ValidConFactor(conFactor, ref errorMsg))
            {
                PopupService.Instance.FieldInvalidMsg(errorMsg, "Invalid Data !!");
                return false;
            }
            
            // Recalculate alt stock if the factor changed or alt stock is zero
            double.TryParse(OpStockAltUnit, out double altStock);
            // Alternate stock is recalculated when the factor-changed flag is set or the current
            // alternate stock parses to zero. The flag is then cleared, so the next validation
            // recalculates only if the flag is raised again.
            if (_conFactorChanged || Controller.Helpers.CommonFnc.IfZero(altStock))
            {
                ReCalAltQty();
                _conFactorChanged = false;
            }
            return true;
        }

        /// <summary>
        /// Only checks that the packing factor is non-zero. Unparsable text counts as 0 and is
        /// rejected, and no stock is recalculated.
        /// </summary>
        public bool txtPkgConFactor_ValidateEntry()
        {
            double.TryParse(PkgConFactor, out double pkgConFactor);
            string errorMsg = "";
            
            if (!ValidConFactor(pkgConFactor, ref errorMsg))
            {
                PopupService.Instance.FieldInvalidMsg(errorMsg, "Invalid Data !!");
                return false;
            }
            
            return true;
        }
        /// <summary>
        /// Reports the problem through errorMsg and a false return; the zero test goes through
        /// IfZero.
        /// </summary>
        private bool ValidConFactor(double conFactor, ref string errorMsg)
        {
            if (Controller.Helpers.CommonFnc.IfZero(conFactor))
            {
                errorMsg = "Conversion factor is zero.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unparsable main stock or factor counts as 0. Mode 2 divides the main stock by the
        /// factor, any other mode multiplies, and the result is rounded to QtyDecimal places. With
        /// main stock 10 and factor 4, dividing gives 2.5 and multiplying gives 40.
        /// </summary>
        private void ReCalAltQty()
        {
            double.TryParse(OpStockMainUnit, out double mainStock);
            double.TryParse(ConFactor, out double conFactor);
            
            double result;
            if (GetCFMode(SelectedConFactType) == 2) // Divide
            {
                result = Math.Round(mainStock * Controller.Helpers.CommonFnc.DivideNum(1, conFactor), Convert.ToInt32(Controller.Constants.CompSettings.QtyDecimal));
            }
            else // Multiply
            {
                result = Math.Round(mainStock * conFactor, Convert.ToInt32(Controller.Constants.CompSettings.QtyDecimal));
            }
            
            // The result is written with plain ToString, so 2.5 shows as "2.5" even when
            // QtyDecimal is 3, unlike the "F"-formatted values set during loading.
            OpStockAltUnit = result.ToString();
        }

        public bool txtConFactType_ValidateEntry()
        {
            // A blank type fails silently, with no popup.
            if (CommonFunctions.BlankStr(SelectedConFactType))
            {
                return false;
            }
            
            // Recalculate alt stock if the factor type changed or alt stock is zero
            double.TryParse(OpStockAltUnit, out double altStock);
            // Follows the same pattern as the factor check. The SelectedConFactType setter raises
            // _conFactTypeChanged on every assignment, so the first validation after
            // loadFieldsFromDTO always recalculates the alternate stock.
            if (_conFactTypeChanged || Controller.Helpers.CommonFnc.IfZero(altStock))
            {
                ReCalAltQty();
                _conFactTypeChanged = false;
            }
            
            return true;
        }

        // Visibility properties for conditional display
        public bool IsAltUnitRowVisible => CompSettings.AlternateUnit;

        /// <summary>
        /// Price Applied On row - only visible when AltUnit exists, is different from SelectedUnit, and alternate unit is enabled
        /// </summary>
        public bool IsPriceAppliedOnRowVisible => 
            CompSettings.AlternateUnit && 
            !string.IsNullOrWhiteSpace(SelectedUnit) && 
            !string.IsNullOrWhiteSpace(SelectedAltUnit) && 
            !string.Equals(SelectedUnit, SelectedAltUnit, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Conversion factor and type should only be visible when alternate unit is enabled 
        /// AND both units are specified AND they are different
        /// </summary>
        public bool IsConFactorAndTypeVisible => 
            CompSettings.AlternateUnit && 
            !string.IsNullOrWhiteSpace(SelectedUnit) && 
            !string.IsNullOrWhiteSpace(SelectedAltUnit) && 
            !string.Equals(SelectedUnit, SelectedAltUnit, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Alt unit opening stock is visible when conversion factor is visible (same condition)
        /// </summary>
        public bool IsOpStockAltUnitVisible => IsConFactorAndTypeVisible;

        // Item Category visibility - shows when MaintainItemCategory enabled
        public bool IsItemCategoryVisible => CompSettings.MaintainItemCategory;

        // Tax Details visibility - shows when SalesTaxReports enabled
        public bool IsTaxDetailsVisible => CompSettings.SalesTaxReports;

        // Date Wise HSN visibility - shows when SalesTaxReports AND feature flag enabled
        public bool IsDateWiseHSNVisible => IsTaxDetailsVisible && FeatureGate.IsEnabled("BMG_DATE_WISE_GST_RATES_HSN");

        // HSN Validate Search visibility - shows when ApplicableGSTIndia AND feature flag enabled
        public bool IsHSNValidateSearchVisible => 
            CompSettings.ApplicableGSTIndia && 
            FeatureGate.IsEnabled("BMG_HSN_VALIDATION_SEARCH");

        // HSN Field visibility - shows when SalesTaxReports is enabled and country is not 9 or 39
        public bool IsHSNFieldVisible => CompSettings.SalesTaxReports && CompSettings.Country != 9 && CompSettings.Country != 39;

        // Batch Details visibility - shows when BatchByBatch is enabled
        public bool IsBatchDetVisible => CompSettings.BatchByBatch;

        // Serial No Details visibility - shows when EnableSerialNoTracking is enabled
        public bool IsSrNoDetVisible => CompSettings.EnableSerialNoTracking;

        // MRP Details visibility - shows when EnableMRPWiseStock is enabled
        public bool IsMRPDetVisible => CompSettings.EnableMRPWiseStock;

        // Parameter Details visibility - shows when EnableMultiParamStock is enabled
        public bool IsParamDetVisible => CompSettings.EnableMultiParamStock;

        public string SelectedConFactType
        {
            get { return _selectedConFactType; }
            set
            {
                // The changed flag is raised on every assignment, even when the value is the same;
                // txtConFactType_ValidateEntry clears it after recalculating.
                _conFactTypeChanged = true;
                _selectedConFactType = value;
                OnPropertyChanged(nameof(SelectedConFactType));
            }
        }

        // Popup IsOpen properties
        public bool IsUnitPopupOpen
        {
            // The popup IsOpen properties below notify on every set, with no equality check.
            get { return _isUnitPopupOpen; }
            set
            {
                _isUnitPopupOpen = value;
                OnPropertyChanged(nameof(IsUnitPopupOpen));
            }
        }
        
        public bool IsGroupPopupOpen
        {
            get { return _isGroupPopupOpen; }
            set
            {
                _isGroupPopupOpen = value;
                OnPropertyChanged(nameof(IsGroupPopupOpen));
            }
        }

        public bool IsTaxCatPopupOpen
        {
            get { return _isTaxCatPopupOpen; }
            set
            {
                _isTaxCatPopupOpen = value;
                OnPropertyChanged(nameof(IsTaxCatPopupOpen));
            }
        }

        public bool IsAltUnitPopupOpen
        {
            get { return _isAltUnitPopupOpen; }
            set
            {
                _isAltUnitPopupOpen = value;
                OnPropertyChanged(nameof(IsAltUnitPopupOpen));
            }
        }

        public bool IsConFactTypePopupOpen
        {
            get { return _isConFactTypePopupOpen; }
            set
            {
                _isConFactTypePopupOpen = value;
                OnPropertyChanged(nameof(IsConFactTypePopupOpen));
            }
        }
        public string Name
        {
            get => _name;
            set
            {
                // PrintName is copied from Name only when SetProperty reports a change, but
                // command availability is refreshed either way.
                if (SetProperty(ref _name, value))
                {
                    // Sync PrintName with Name when Name is updated
                    PrintName = value;
                }
                RaiseCanExecuteChanged();
            }
        }

        public string Alias
        {
            get => _alias;
            set 
            { 
                // Notifies on every set with no equality check and, unlike Name, does not refresh
                // command availability.
                _alias = value; 
                OnPropertyChanged(nameof(Alias)); 
            }
        }
    }
}
