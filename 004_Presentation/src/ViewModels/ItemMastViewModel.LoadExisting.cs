/*
 * Fetches an item master record by name from the item service and copies every value into the view
 * model's bound properties and private backing fields. Numbers are formatted with the company's
 * currency, quantity and discount decimal settings. A wait cursor is shown and validation is
 * suppressed while the form is filled. The cursor is reset in the finally block. The old name,
 * alias, unit and group are recorded first, along with the master service's transaction check,
 * because the editability properties raised next depend on them. Most collections from the DTO are
 * copied into new lists, with a null list replaced by an empty one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Controller.DTOs;
using Presentation.Services;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public partial class ItemMastViewModel : ViewModelBase, IKeyHandler
    {
        #region Apply / Load / Save

        /// <summary>
        /// Loads an existing item by name into the form.
        /// Validation is suppressed while the fields are being filled.
        /// </summary>
        private void LoadExistingItem(string name)
        {
            // The wait cursor is set before the try so that the finally block clears it on every
            // exit path, including the early return for a missing item.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // The flag is set before any property is assigned below. It is cleared again on
                // the not-found path and at the end of a successful fill.
                _suppressValidation = true;

                // 1. Fetch the item
                ItemDTO item = _itemService.getItemByName( name);
                // A null result means no item has that name. The flag is cleared, an error popup
                // is shown, and the method returns without touching any form field.
                if (item == null)
                {
                    _suppressValidation = false;
                    // The popup is bracketed by _isShowingMessage. If this method is entered again
                    // while the popup is still open, no second error popup is shown.
                    if (!_isShowingMessage)
                    {
                        _isShowingMessage = true;
                        PopupService.Instance.ShowError("Error", "Item not found!", null);
                        _isShowingMessage = false;
                    }
                    return;
                }

                // 2. Populate global lock fields
                _oldAccName = item.Name;
                _oldAlias = item.Alias;
                // When MainUnitName is null, the raw MainUnit value is recorded as the old unit
                // instead.
                _oldMainUnitName = item.MainUnitName ?? item.MainUnit;
                // _code is the key for the transaction check, the control-master call and the
                // image load below, so it must be set before any of them.
                _code = item.tmpCode;
                _oldGroupName = item.ParentGroup ?? "";
                // _invalidMsg is cleared before it is passed by ref to the master service calls,
                // which may write a message into it.
                _invalidMsg = "";

                // 3. Check if transactions exist for this item
                _tranExist = _masterService.isTranExistForMaster(_code, MasterConstants.ITEM_MAST, ref _invalidMsg);

                // ControlMaster is consulted only when the item has no transactions. When
                // transactions exist, _controlMaster keeps whatever value it already had.
                if (!_tranExist)
                {
                    _controlMaster = _masterService.ControlMaster(_code, ref _invalidMsg);
                }

                // These notifications are raised only after _tranExist and _controlMaster are set,
                // so bound controls re-read the editability flags and the "can't change" message
                // with the new state.
                OnPropertyChanged(nameof(IsUnitEditable));
                OnPropertyChanged(nameof(IsAltUnitEditable));
                OnPropertyChanged(nameof(IsPackagingUnitEditable));
                OnPropertyChanged(nameof(IsConFactTypeEditable));
                OnPropertyChanged(nameof(IsSkipInGSTEditable));
                OnPropertyChanged(nameof(IsAssignDefaultMCEditable));
                OnPropertyChanged(nameof(FieldCantChangeMsg));

                // Basic display fields
                Name = item.Name;
                Alias = item.Alias;
                PrintName = item.PrintName;
                SelectedGroup = item.ParentGroup;

                // Image path
                if (Controller.Constants.CompSettings.EnableItemMastImageSaving)
                {
                    try
                    {
                        var imageService = Controller.Registry.ServiceRegistry.Resolve<
                        Controller.Interfaces.IImageRepository>();
                        // A repository that resolves to null, or a null return from the load,
                        // gives an empty path. Any exception from the load is swallowed and also
                        // gives an empty path.
                        ImagePath = imageService?.loadImageToTempFile(_code, (short)1, item.Name) ?? "";
                    }
                    catch
                    {
                        ImagePath = "";
                    }
                }
                else
                {
                    // A null ImagePath on the DTO becomes an empty string.
                    ImagePath = item.ImagePath ?? "";
                }

                // Units
                SelectedUnit = item.MainUnit?.ToString() ?? "";
                SelectedAltUnit = item.AltUnit?.ToString() ?? "";
                OpStockMainUnit = item.OPStockInMainUnit;
                OpStockAltUnit = item.OPStockInAltUnit;
                OpAmount = Convert.ToDouble(item.OPAmount).ToString();
                // Type 2 shows the reciprocal of the stored factor. For example, a stored 0.25 is
                // displayed as 4 when the type is 2, but as 0.25 for any other type.
                ConFactor = (item.ConFactorType == 2)
                    ? Convert.ToDouble(Controller.Helpers.CommonFnc.DivideNum(1d, item.ConversionFactor, -1)).ToString()
                    : Convert.ToDouble(item.ConversionFactor).ToString();
                // Type 1 puts the alternate unit first. With main unit "Pcs" and alternate unit
                // "Box", type 1 gives "Box/Pcs" and any other type gives "Pcs/Box".
                SelectedConFactType = item.ConFactorType == 1
                    ? SelectedAltUnit + "/" + SelectedUnit
                    : SelectedUnit + "/" + SelectedAltUnit;

                // Prices
                SalesPrice = Convert.ToDouble(item.SalePrice).ToString(
                "F" + Controller.Constants.CompSettings.CurDecimal);
                PurcPrice = Convert.ToDouble(item.PurchasePrice).ToString(
                "F" + Controller.Constants.CompSettings.CurDecimal);
                MRP = Convert.ToDouble(item.MRP).ToString(
                "F" + Controller.Constants.CompSettings.CurDecimal);
                MinSalePrice = Convert.ToDouble(item.MinSalePrice).ToString(
                "F" + Controller.Constants.CompSettings.CurDecimal);

                // Packaging unit
                PackingUnitReq = item.PackingUnitReq;
                PackingUnitName = item.PackingUnitName;
                PackagingUnit = item.PackingUnitName;

                // The unit strings as they stand after loading are kept here. They are captured
                // after SelectedUnit, SelectedAltUnit and PackagingUnit are assigned above.
                _lockedUnitOnLoad = SelectedUnit;
                _lockedAltUnitOnLoad = SelectedAltUnit;
                _lockedPackagingUnitOnLoad = PackagingUnit;

                // The packaging conversion factor is shown without a fixed decimal count, and
                // PkgConFactor mirrors the same string.
                ConFactorPU = Convert.ToDouble(item.ConFactorPU).ToString();
                PkgConFactor = ConFactorPU;

                SalePricePU = Convert.ToDouble(item.SalePricePU).ToString(
                "F" + Controller.Constants.CompSettings.CurDecimal);
                // Each packaging price is written to two properties, both with the same currency
                // format.
                PkgSalesPrice = Convert.ToDouble(item.SalePricePU).ToString(
                "F" + Controller.Constants.CompSettings.CurDecimal);
                PurcPricePU = Convert.ToDouble(item.PurcPricePU).ToString(
                "F" + Controller.Constants.CompSettings.CurDecimal);
                PkgPurcPrice = Convert.ToDouble(item.PurcPricePU).ToString(
                "F" + Controller.Constants.CompSettings.CurDecimal);

                SelfVal = Convert.ToDouble(item.StockValPrice).ToString(
                "F" + Controller.Constants.CompSettings.CurDecimal);
                StockValMethod = (item.StockValMethod).ToString();
                // Only type 2 maps to "Automatic". Every other value shows "Manual".
                SrNoDet = item.ItemSrNoType == 2 ? "Automatic" : "Manual";
                // MRP-wise stock needs both the item flag and the company setting. The same
                // combined condition feeds MRPDet, IsMRPDetEnabled and the old-value snapshot
                // _oldMaintainMRPDet.
                MRPDet = (item.EnableMRPWiseStock && Controller.Constants.CompSettings.EnableMRPWiseStock) ? "1" : "0";
                IsMRPDetEnabled = item.EnableMRPWiseStock && Controller.Constants.CompSettings.EnableMRPWiseStock;
                _oldMaintainMRPDet = item.EnableMRPWiseStock && Controller.Constants.CompSettings.EnableMRPWiseStock;
                IsParameterEnabled = item.EnableMultiParamStock && Controller.Constants.CompSettings.EnableMultiParamStock;
                IsBCNEnabled = item.EnableBCN && Controller.Constants.CompSettings.EnableParamBCNGeneration;
                // This is called after IsBCNEnabled has been assigned from the item and the
                // company setting.
                deriveAndLockBcn(item);

                // MCName -> MCCode where DTO MCName may be name string.
                if (item.MultiParamStockOpDet != null && item.MultiParamStockOpDet.Count > 0)
                {
                    // The master list is replaced here. Further down it is cleared and refilled
                    // from the same DTO data.
                    _multiParamStockOpDet = new List<ParamStockDetails>(item.MultiParamStockOpDet);
                    if (item.OPStockDetails != null)
                    {
                        foreach (var op in item.OPStockDetails)
                        {
                            // Each opening-stock row names its MC. The name is resolved to a code,
                            // and the row receives the master parameter entries whose MCCode
                            // matches. A name that resolves to 0 leaves that row's entries
                            // unchanged.
                            long mcCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(op.MCName, MasterConstants.MC_MAST);
                            if (mcCode != 0)
                            {
                                op.ParamStockEntries = _multiParamStockOpDet
                                    .Where(p => p.MCCode == mcCode)
                                    .ToList();
                            }
                        }
                    }
                }

                PurchaseAccount = item.PurchaseAccount;
                SalesAccount = item.SalesAccount;
                AccPostingForSale = item.SalesAccount;
                AccPostingForPurc = item.PurchaseAccount;
                // SpecifySalesAcc takes priority over SpecifySalesAccInVch. When neither is set,
                // the option shows "Not Reqd.". The purchase option below follows the same order.
                AccPostingOptionForSale = item.SpecifySalesAcc ? "Specify Here" :
                                          item.SpecifySalesAccInVch ? "Specify in Vch." : "Not Reqd.";
                AccPostingOptionForPurc = item.SpecifyPurcAcc ? "Specify Here" :
                                          item.SpecifyPurcAccInVch ? "Specify in Vch." : "Not Reqd.";

                // The expiry days and the percentage value are shown with default double
                // formatting, not a fixed decimal count.
                ExpiryDays = Convert.ToDouble(item.SavedBatchExpDays).ToString();
                ParamDet = Convert.ToDouble(item.PercentOfAmount).ToString();
                BatchDet = item.ItemBatchNoType == 2 ? "Automatic" : "Manual";
                ExpiryDateReq = GetStringFromBatchMfgExpReq(item.BatchSpecifyDate);

                // Address / Description — AddressDTO is part of ItemDTO. Description is built
                // from the non-blank address lines.
                if (item.Address != null)
                {
                    // Blank lines are skipped. Address lines "A", blank, "C" and blank give a
                    // Description of "A" and "C" on two lines, joined with Environment.NewLine.
                    List<string> addressParts = new List<string>();
                    if (!Controller.Helpers.CommonFnc.BlankStr(item.Address.Address1)) addressParts.Add(item.Address.Address1);
                    if (!Controller.Helpers.CommonFnc.BlankStr(item.Address.Address2)) addressParts.Add(item.Address.Address2);
                    if (!Controller.Helpers.CommonFnc.BlankStr(item.Address.Address3)) addressParts.Add(item.Address.Address3);
                    if (!Controller.Helpers.CommonFnc.BlankStr(item.Address.Address4)) addressParts.Add(item.Address.Address4);
                    Description = string.Join(Environment.NewLine, addressParts);
                    // The DTO's AddressDTO is kept as it is, so the address lines that are not
                    // shown in Description are still available later.
                    _addressDTO = item.Address;
                }
                else
                {
                    // An empty AddressDTO keeps _addressDTO non-null for later use. Description is
                    // cleared on this path.
                    Description = "";
                    _addressDTO = new AddressDTO();
                }

                SelectedTaxCategory = item.TaxCategory;
                ItemCatCol = item.ItemCatCol ?? "";
                MasterSeriesGroupCol = item.MasterSeriesGroup ?? "";
                ItemHSN = item.HSNCode;
                _masterNotes = item.MasterNotes;

                _criticalLevels = item.CriticalLevels;
                // The critical-levels flag drives both the backing field and the bound
                // IsCriticalLevel property. The individual level and day values go only to backing
                // fields.
                IsCriticalLevel = _criticalLevels;
                _minimumLevel = item.MinimumLevel;
                _reorderLevel = item.ReorderLevel;
                _maximumLevel = item.MaximumLevel;
                _minimumDays = item.MinimumDays;
                _reorderDays = item.ReorderDays;
                _maximumDays = item.MaximumDays;
                // MC-wise critical levels and branch-wise prices are copied into new lists. A null
                // list from the DTO becomes an empty list.
                _mcWiseCriticalLevel = item.MCWiseCriticalLevel != null
                ? new List<MCWiseCriticalInfo>(item.MCWiseCriticalLevel)
                : new List<MCWiseCriticalInfo>();
                _branchWisePriceInfo = item.MaintainMultiBranchDet != null
                ? new List<BranchWisePriceInfo>(item.MaintainMultiBranchDet)
                : new List<BranchWisePriceInfo>();

                // This runs after _branchWisePriceInfo has been filled from the DTO.
                ManipulatePricesBranchWiseForLoading(item);

                // _opStockDetails is taken from the DTO here. When master parameter entries exist,
                // it is taken again after DistributeParamStockEntriesToMCs has run on the item.
                _opStockDetails = item.OPStockDetails != null
                ? new List<OPMCStockDetail>(item.OPStockDetails)
                : new List<OPMCStockDetail>();
                // _multiParamStockOpDet is cleared and rebuilt. When the DTO has master parameter
                // entries, they are used directly. Otherwise the list is gathered from the entries
                // attached to each opening-stock row.
                _multiParamStockOpDet.Clear();
                if (item.MultiParamStockOpDet != null && item.MultiParamStockOpDet.Count > 0)
                {
                    _multiParamStockOpDet.AddRange(item.MultiParamStockOpDet);
                    DistributeParamStockEntriesToMCs(item);

                    _opStockDetails = item.OPStockDetails != null
                    ? new List<OPMCStockDetail>(item.OPStockDetails)
                    : new List<OPMCStockDetail>();
                }
                else if (item.OPStockDetails != null)
                {
                    // If no master param details, check if OP details contain param entries
                    foreach (var op in item.OPStockDetails)
                    {
                        // Rows with null or empty entry lists add nothing, so with no parameter
                        // data anywhere the list stays empty.
                        if (op.ParamStockEntries != null && op.ParamStockEntries.Count > 0)
                        {
                            _multiParamStockOpDet.AddRange(op.ParamStockEntries);
                        }
                    }
                }

                _itemAutoSrNum = item.ItemAutoSrNum;
                _itemSrNoStructure = item.ItemSrNoStructure;
                _itemSrNoFrequency = item.ItemSrNoFrequency;
                _trackPurcWarranty = item.TrackPurcWarranty;
                _purcWarrMonth = item.PurcWarrMonth;
                _trackSaleWarranty = item.TrackSaleWarranty;
                _saleWarrMonth = item.SaleWarrMonth;
                _trackInstallWarranty = item.TrackInstallWarranty;
                _installWarrMonth = item.InstallWarrMonth;
                _itemAutoBatchNum = item.ItemAutoBatchNum;
                _itemBatchNoStructure = item.ItemBatchNoStructure;
                _itemBatchNoFrequency = item.ItemBatchNoFrequency;
                // Batch and serial-number tracking are each enabled only when both the item flag
                // and the matching company setting are on.
                IsBatchEnabled = item.BatchByBatchDetails && Controller.Constants.CompSettings.BatchByBatch;
                IsSerialNoEnabled = item.MaintainSerialNoTracking && Controller.Constants.CompSettings.EnableSerialNoTracking;

                DefaultPricesAppliedOnSales = item.DefaultPricesAppliedOnSales;
                DefaultPricesAppliedOnPurc = item.DefaultPricesAppliedOnPurc;
                // The raw pricing-unit values are kept in their own properties, and their display
                // strings are set separately.
                SalePriceAppliedOn = GetStringFromPricingUnit(item.DefaultPricesAppliedOnSales);
                PurcPriceAppliedOn = GetStringFromPricingUnit(item.DefaultPricesAppliedOnPurc);

                DefaultUnitForSale = GetStringFromDefaultUnit(item.DefaultUnitSales);
                DefaultUnitForPurc = GetStringFromDefaultUnit(item.DefaultUnitPurc);

                SalePriceDU = item.SalePriceDU.ToString(
                "F" + Controller.Constants.CompSettings.CurDecimal);
                PurchasePriceDU = item.PurchasePriceDU.ToString(
                "F" + Controller.Constants.CompSettings.CurDecimal);
                MinSalePriceDU = item.MinSalePriceDU.ToString(
                "F" + Controller.Constants.CompSettings.CurDecimal);

                // Discounts and markups use ItemwiseDiscDecimal instead of CurDecimal. A value of
                // 1 gives "F1", so 5 is shown as "5.0".
                SalesDiscount = item.SalesDiscount.ToString(
                "F" + Controller.Constants.CompSettings.ItemwiseDiscDecimal);
                PurcDiscount = item.PurcDiscount.ToString(
                "F" + Controller.Constants.CompSettings.ItemwiseDiscDecimal);
                CompoundSalesDisc = item.CompoundSalesDisc ?? "";
                CompoundPurcDisc = item.CompoundPurcDisc ?? "";

                SpecifyDiscStructureTaggingForSale = item.SpecifyDiscStructureTaggingForSale;
                IsSaleDiscStructure = item.SpecifyDiscStructureTaggingForSale;
                // A null tagging list becomes an empty list. Only the first tagged structure's
                // name is shown, and an empty list shows "". The same pattern repeats for purchase
                // discount and for both markups.
                SaleDiscStructTagging = item.SaleDiscStructTagging ?? new List<SaleDiscStructTaggingInfo>();
                if (SaleDiscStructTagging != null && SaleDiscStructTagging.Count > 0)
                {
                    SaleDiscStructure = SaleDiscStructTagging[0].StructName;
                }
                else
                {
                    SaleDiscStructure = "";
                }

                SpecifyDiscStructureTaggingForPurc = item.SpecifyDiscStructureTaggingForPurc;
                IsPurcDiscStructure = item.SpecifyDiscStructureTaggingForPurc;
                PurcDiscStructTagging = item.PurcDiscStructTagging ?? new List<PurcDiscStructTaggingInfo>();
                if (PurcDiscStructTagging != null && PurcDiscStructTagging.Count > 0)
                {
                    PurcDiscStructure = PurcDiscStructTagging[0].StructName;
                }
                else
                {
                    PurcDiscStructure = "";
                }

                SaleMarkup = item.SaleMarkup.ToString(
                "F" + Controller.Constants.CompSettings.ItemwiseDiscDecimal);
                PurcMarkup = item.PurcMarkup.ToString(
                "F" + Controller.Constants.CompSettings.ItemwiseDiscDecimal);
                CompoundSalesMarkup = item.CompoundSalesMarkup ?? "";
                CompoundPurcMarkup = item.CompoundPurcMarkup ?? "";

                SpecifyMarkupStructureTaggingForSale = item.SpecifyMarkupStructureTaggingForSale;
                SaleMarkupStructTagging = item.SaleMarkupStructTagging ?? new List<SaleMarkupStructTaggingInfo>();
                if (SaleMarkupStructTagging != null && SaleMarkupStructTagging.Count > 0)
                {
                    SaleMarkupStructure = SaleMarkupStructTagging[0].StructName;
                }
                else
                {
                    SaleMarkupStructure = "";
                }

                SpecifyMarkupStructureTaggingForPurc = item.SpecifyMarkupStructureTaggingForPurc;
                PurcMarkupStructTagging = item.PurcMarkupStructTagging ?? new List<PurcMarkupStructTaggingInfo>();
                if (PurcMarkupStructTagging != null && PurcMarkupStructTagging.Count > 0)
                {
                    PurcMarkupStructure = PurcMarkupStructTagging[0].StructName;
                }
                else
                {
                    PurcMarkupStructure = "";
                }

                MultiplePriceListForSale = item.MultiplePriceListForSale;
                TaxInclSalePrice = item.TaxInclSalePrice;
                TaxInclPurcPrice = item.TaxInclPurcPrice;
                // Tax rates are shown with default ToString formatting.
                TaxRateLocal = item.TaxRateLocal.ToString();
                TaxRateLocal1 = item.TaxRateLocal1.ToString();
                TaxRateCentral = item.TaxRateCentral.ToString();

                AssignDefaultMC = item.AssignDefaultMC;
                DefaultMCName = item.DefaultMCName;
                FreezeDefaultMC = item.FreezeDefaultMC;
                SkipInGST = item.SkipInGST;
                DoNotMaintainStkBal = item.DoNotMaintainStkBal;
                EnableItemSizingInfo = item.EnableItemSizingInfo;
                SizingInfoAppliedOn = item.SizingInfoAppliedOn;
                // The raw sizing value is kept in SizingInfoAppliedOn, and its display string goes
                // to ItemSizingApplicable.
                ItemSizingApplicable = GetStringFromSizingInfoAppliedOn(item.SizingInfoAppliedOn);

                // Date-wise sale prices are converted row by row into UI rows. A null or empty DTO
                // list gives an empty list, and purchase prices below follow the same rule.
                if (item.SaleMultiPrices != null && item.SaleMultiPrices.Count > 0)
                {
                    _saleMultiPrices = item.SaleMultiPrices
                    .Select(info => MultiPriceDateWiseUI.FromSaleMultiPricesInfo(info))
                    .ToList();
                }
                else
                {
                    _saleMultiPrices = new List<MultiPriceDateWiseUI>();
                }

                if (item.PurcMultiPrices != null && item.PurcMultiPrices.Count > 0)
                {
                    _purcMultiPrices = item.PurcMultiPrices
                    .Select(info => MultiPriceDateWiseUI.FromPurcMultiPricesInfo(info))
                    .ToList();
                }
                else
                {
                    _purcMultiPrices = new List<MultiPriceDateWiseUI>();
                }

                // The item aliases are copied into a new list. A null DTO list gives an empty
                // list.
                _multipleItemAliases = item.MultipleItemAliases != null
                ? new List<MultipleAlias>(item.MultipleItemAliases)
                : new List<MultipleAlias>();

                // A null HSN history becomes a new empty list. Otherwise the DTO's list is
                // assigned as it is.
                _dateWiseHSN = item.DateWiseHSNInfo ?? new List<DateWiseHSN>();

                _brokerAssigned = item.BrokerAssigned;
                _brokerName = item.BrokerName ?? "";
                _freezeBroker = item.FreezeBroker;
                _defaultBrokerage = item.DefaultBrokerage;
                _brokerage = item.Brokerage;
                _brokerageMode = item.BrokerageMode;

                _freezeBrokerage = item.FreezeBrokerage;
                _tmpBrokerCode = item.tmpBrokerCode;
                ItemCatCol = item.ItemCatCol ?? "";
                MasterSeriesGroupCol = item.MasterSeriesGroup ?? "";
                // The opening quantities are re-formatted with QtyDecimal, replacing the raw
                // strings set earlier. With QtyDecimal 3, "5" becomes "5.000". An unparsable
                // string is kept as it is. A null string parses as false and shows zero, for
                // example "0.000".
                if (double.TryParse(item.OPStockInMainUnit, out double mainQty))
                {
                    OpStockMainUnit = mainQty.ToString("F" +
                    Controller.Constants.CompSettings.QtyDecimal);
                }
                else
                {OpStockMainUnit = item.OPStockInMainUnit ??
                (0.0).ToString("F" + Controller.Constants.CompSettings.QtyDecimal);
                }

                if (double.TryParse(item.OPStockInAltUnit, out double altQty))
                {
                    OpStockAltUnit = altQty.ToString("F" + Controller.Constants.CompSettings.QtyDecimal);
                }
                else
                {
                    OpStockAltUnit = item.OPStockInAltUnit ??
                (0.0).ToString("F" + Controller.Constants.CompSettings.QtyDecimal);
                }

                // This final assignment formats the opening amount with the currency decimal
                // count. It replaces the unformatted value set earlier.
                OpAmount = item.OPAmount.ToString("F" + Controller.Constants.CompSettings.CurDecimal);

                _masterBlocked = item.MasterBlocked;
                _masterDeactive = item.MasterDeactive;
                // The blocked-status label is refreshed from both the blocked and deactive flags
                // after they are stored.
                UpdateBlockedStatusLabel(_masterBlocked, _masterDeactive);
                _spFromPPLevel = item.SPFromPPLevel;
                _spFromPPMode = item.SPFromPPMode;
                _spFromPPValue = item.SPFromPPValue;
                _spFromPPRoundOffLimit = item.SPFromPPRoundOffLimit;
                _spFromPPRoundOffNearestTo = item.SPFromPPRoundOffNearestTo;
                _spFromPPBasis = item.SPFromPPBasis;
                // Validation is re-enabled only after every field has been filled.
                _suppressValidation = false;
            }
            finally
            {
                // The cursor is cleared on every exit: normal completion, the not-found return, or
                // an exception.
                Mouse.OverrideCursor = null;
            }
        }

        #endregion
    }
}
