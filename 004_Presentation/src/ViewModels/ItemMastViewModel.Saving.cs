/*
 * Turns the item master form into a saved record. Save checks create or modify rights, the unit
 * fields that may not change, any open series-tagging popup, required-field and HSN validation,
 * and ProcessAtSaving, then passes the result of PopulateDTO to SaveRec. PopulateDTO reads the
 * form's bound text and selections plus private fields filled by sub-dialogs, parses numbers, maps
 * choice strings to codes and copies lists into a fresh ItemDTO. The two loaders fill the discount
 * and markup structure name lists from a CBrHelp1 lookup chosen by company settings. The _isSaving
 * flag keeps one Save running at a time.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Domain.Entities;
using Microsoft.VisualBasic;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public partial class ItemMastViewModel : ViewModelBase, IKeyHandler
    {
        /// <summary>
        /// Builds a new ItemDTO on each call; the only view-model state it changes directly is
        /// _addressDTO, which it creates if null.
        /// </summary>
        private ItemDTO PopulateDTO()
        {
            var dto = new ItemDTO();
            dto.MasterType = MasterConstants.ITEM_MAST;
            dto.Name = Name?.Trim();
            dto.Alias = Alias?.Trim();
            dto.PrintName = PrintName?.Trim();
            dto.MainUnitName = SelectedUnit;
            dto.ParentGroup = SelectedGroup;
            dto.TaxCategory = SelectedTaxCategory;
            dto.HSNCode = ItemHSN;
            dto.MainUnit = SelectedUnit;
            dto.AltUnit = SelectedAltUnit;
            dto.OPStockInMainUnit = OpStockMainUnit;
            dto.OPStockInAltUnit = OpStockAltUnit;
            // Each double.TryParse here yields 0 when the text is null, empty or not a number, so
            // such input reaches the DTO as 0; parsing uses the current culture.
            double.TryParse(ConFactor, out var conFactor);
            // In mode 2 the typed factor is stored inverted: ConFactor "12" puts DivideNum(1, 12)
            // in the DTO, while any other mode stores 12 as typed.
            var conFactModeInt = GetCFMode(SelectedConFactType);
            dto.ConFactorType = (short)conFactModeInt;
            if (conFactModeInt == 2)
            {
                dto.ConversionFactor = CommonFnc.DivideNum(1, conFactor);
            }
            else
            {
                dto.ConversionFactor = conFactor;
            }
            double.TryParse(SalesPrice, out var sprice);
            dto.SalePrice = sprice;
            double.TryParse(PurcPrice, out var price);
            dto.PurchasePrice = price;
            double.TryParse(MRP, out var mrp);
            dto.MRP = mrp;
            double.TryParse(MinSalePrice, out var minsaleprice);
            dto.MinSalePrice = minsaleprice;
            dto.PackingUnitReq = PackingUnitReq;
            // Each packaging value prefers the Pkg-prefixed field when it holds non-blank text and
            // otherwise falls back to the PU or Name field, e.g. PkgConFactor "" and ConFactorPU
            // "6" give 6.
            dto.PackingUnitName = !string.IsNullOrWhiteSpace(PackagingUnit) ? PackagingUnit : PackingUnitName;
            double.TryParse(!string.IsNullOrWhiteSpace(PkgConFactor) ? PkgConFactor : ConFactorPU, out var conFactPU);
            dto.ConFactorPU = conFactPU;
            double.TryParse(!string.IsNullOrWhiteSpace(PkgSalesPrice) ? PkgSalesPrice : SalePricePU, out var sprcPU);
            dto.SalePricePU = sprcPU;
            double.TryParse(!string.IsNullOrWhiteSpace(PkgPurcPrice) ? PkgPurcPrice : PurcPricePU, out var prcPU);
            dto.PurcPricePU = prcPU;
            double.TryParse(SelfVal, out var selfVal);
            dto.StockValPrice = selfVal;
            // Text that is not a valid short gives 0.
            short.TryParse(StockValMethod, out var valuationMthd);
            dto.StockValMethod = valuationMthd;
            // Only the exact, case-sensitive text "Automatic" gives 2; anything else, null
            // included, gives 1. BatchDet below follows the same rule.
            dto.ItemSrNoType = SrNoDet == "Automatic" ? (short)2 : (short)1;
            dto.EnableMRPWiseStock = IsMRPDetEnabled;
            dto.EnableMultiParamStock = IsParameterEnabled;
            dto.EnableBCN = IsBCNEnabled;
            dto.tmpCode = _code;
            dto.ItemBatchNoType = BatchDet == "Automatic" ? (short)2 : (short)1;
            dto.ItemAutoSrNum = _itemAutoSrNum;
            dto.ItemSrNoStructure = _itemSrNoStructure;
            dto.ItemSrNoFrequency = _itemSrNoFrequency;
            dto.TrackPurcWarranty = _trackPurcWarranty;
            dto.PurcWarrMonth = _purcWarrMonth;
            dto.TrackSaleWarranty = _trackSaleWarranty;
            dto.SaleWarrMonth = _saleWarrMonth;
            dto.TrackInstallWarranty = _trackInstallWarranty;
            dto.InstallWarrMonth = _installWarrMonth;
            dto.ItemAutoBatchNum = _itemAutoBatchNum;
            dto.ItemBatchNoStructure = _itemBatchNoStructure;
            dto.ItemBatchNoFrequency = _itemBatchNoFrequency;
            double.TryParse(ExpiryDays, out var expDays);
            dto.SavedBatchExpDays = expDays;
            double.TryParse(ParamDet, out var paramPercent);
            dto.PercentOfAmount = paramPercent;
            double.TryParse(OpAmount, out var openingAmt);
            dto.OPAmount = openingAmt;
            dto.PurchaseAccount = AccPostingForPurc;
            dto.SalesAccount = AccPostingForSale;
            dto.HSNCodeGST = ItemHSN?.Trim();
            // Code 1 fixes a sales account, 2 leaves the account to be chosen in the voucher, and
            // 0 clears both flags. Any other code sets neither flag, so the fresh DTO's defaults
            // stay. The purchase block below uses the same mapping.
            var saleSpecifyType = GetSpecifyTypeFromString(AccPostingOptionForSale);
            if (saleSpecifyType == 1)
            {
                dto.SpecifySalesAcc = true;
                dto.SpecifySalesAccInVch = false;
            }
            else if (saleSpecifyType == 0)
            {
                dto.SpecifySalesAcc = false;
                dto.SpecifySalesAccInVch = false;
            }
            else if (saleSpecifyType == 2)
            {
                dto.SpecifySalesAccInVch = true;
                dto.SpecifySalesAcc = false;
            }
            var purcSpecifyType = GetSpecifyTypeFromString(AccPostingOptionForPurc);
            if (purcSpecifyType == 1)
            {
                dto.SpecifyPurcAcc = true;
                dto.SpecifyPurcAccInVch = false;
            }
            else if (purcSpecifyType == 0)
            {
                dto.SpecifyPurcAcc = false;
                dto.SpecifyPurcAccInVch = false;
            }
            else if (purcSpecifyType == 2)
            {
                dto.SpecifyPurcAccInVch = true;
                dto.SpecifyPurcAcc = false;
            }
            dto.BatchByBatchDetails = IsBatchEnabled;
            dto.MaintainSerialNoTracking = IsSerialNoEnabled;
            dto.BatchSpecifyDate = GetBatchMfgExpReqFromString(ExpiryDateReq);
            dto.DefaultPricesAppliedOnSales = (short)GetPricingUnitFromString(SalePriceAppliedOn);
            dto.DefaultPricesAppliedOnPurc = (short)GetPricingUnitFromString(PurcPriceAppliedOn);
            dto.DefaultUnitSales = (short)GetDefaultUnitFromString(DefaultUnitForSale);
            dto.DefaultUnitPurc = (short)GetDefaultUnitFromString(DefaultUnitForPurc);
            double.TryParse(SalePriceDU, out var salePriceDU);
            dto.SalePriceDU = salePriceDU;
            double.TryParse(PurchasePriceDU, out var purchasePriceDU);
            dto.PurchasePriceDU = purchasePriceDU;
            double.TryParse(MinSalePriceDU, out var minSalePriceDU);
            dto.MinSalePriceDU = minSalePriceDU;
            // Only one price set per side is kept. Code 0 keeps the main-unit prices and zeroes
            // the DU ones, and code 1 does the reverse. With SalePrice 100 and SalePriceDU 90,
            // code 0 saves 100 and 0, code 1 saves 0 and 90, and any other code keeps both.
            if (dto.DefaultPricesAppliedOnSales == 0)
            {
                dto.SalePriceDU = 0.0;
                dto.MinSalePriceDU = 0.0;
            }
            else if (dto.DefaultPricesAppliedOnSales == 1)
            {
                dto.SalePrice = 0.0;
                dto.MinSalePrice = 0.0;
            }
            // Purchase follows the same rule, with a single price on each side.
            if (dto.DefaultPricesAppliedOnPurc == 0)
            {
                dto.PurchasePriceDU = 0.0;
            }
            else if (dto.DefaultPricesAppliedOnPurc == 1)
            {
                dto.PurchasePrice = 0.0;
            }
            double.TryParse(SalesDiscount, out var salesDisc);
            dto.SalesDiscount = salesDisc;
            double.TryParse(PurcDiscount, out var purcDisc);
            dto.PurcDiscount = purcDisc;
            // Null compound strings are stored as empty strings.
            dto.CompoundSalesDisc = CompoundSalesDisc ?? "";
            dto.CompoundPurcDisc = CompoundPurcDisc ?? "";
            dto.SpecifyDiscStructureTaggingForSale = IsSaleDiscStructure;
            // A non-blank structure name replaces the whole tagging list with one entry dated
            // today in dd-MM-yyyy form. Otherwise the list already held in SaleDiscStructTagging
            // is reused, or an empty one when it is null. The purchase and markup blocks below
            // follow the same rule.
            if (!string.IsNullOrWhiteSpace(SaleDiscStructure))
            {
                dto.SaleDiscStructTagging =
                [
                    new SaleDiscStructTaggingInfo
                    {
                        WithEffectFrom = DateTime.Now.ToString("dd-MM-yyyy"),
                        StructName = SaleDiscStructure.Trim()
                    }
                ];
            }
            else
            {
                dto.SaleDiscStructTagging = SaleDiscStructTagging ?? [];
            }
            dto.SpecifyDiscStructureTaggingForPurc = IsPurcDiscStructure;
            if (!string.IsNullOrWhiteSpace(PurcDiscStructure))
            {
                dto.PurcDiscStructTagging =
                [
                    new PurcDiscStructTaggingInfo
                    {
                        WithEffectFrom = DateTime.Now.ToString("dd-MM-yyyy"),
                        StructName = PurcDiscStructure.Trim()
                    }
                ];
            }
            else
            {
                dto.PurcDiscStructTagging = PurcDiscStructTagging ?? [];
            }
            double.TryParse(SaleMarkup, out var salemarkup);
            dto.SaleMarkup = salemarkup;
            double.TryParse(PurcMarkup, out var purcmarkup);
            dto.PurcMarkup = purcmarkup;
            dto.CompoundSalesMarkup = CompoundSalesMarkup ?? "";
            dto.CompoundPurcMarkup = CompoundPurcMarkup ?? "";
            dto.SpecifyMarkupStructureTaggingForSale = SpecifyMarkupStructureTaggingForSale;
            if (!string.IsNullOrWhiteSpace(SaleMarkupStructure))
            {
                dto.SaleMarkupStructTagging =
                [
                    new SaleMarkupStructTaggingInfo
                    {
                        WithEffectFrom = DateTime.Now.ToString("dd-MM-yyyy"),
                        StructName = SaleMarkupStructure.Trim()
                    }
                ];
            }
            else
            {
                dto.SaleMarkupStructTagging = SaleMarkupStructTagging ?? [];
            }
            dto.SpecifyMarkupStructureTaggingForPurc = SpecifyMarkupStructureTaggingForPurc;
            if (!string.IsNullOrWhiteSpace(PurcMarkupStructure))
            {
                dto.PurcMarkupStructTagging =
                [
                    new PurcMarkupStructTaggingInfo
                    {
                        WithEffectFrom = DateTime.Now.ToString("dd-MM-yyyy"),
                        StructName = PurcMarkupStructure.Trim()
                    }
                ];
            }
            else
            {
                dto.PurcMarkupStructTagging = PurcMarkupStructTagging ?? [];
            }
            dto.MultiplePriceListForSale = MultiplePriceListForSale;
            dto.TaxInclSalePrice = TaxInclSalePrice;
            dto.TaxInclPurcPrice = TaxInclPurcPrice;
            double.TryParse(TaxRateLocal, out var taxRateLocal);
            dto.TaxRateLocal = taxRateLocal;
            double.TryParse(TaxRateLocal1, out var taxRateLocal1);
            dto.TaxRateLocal1 = taxRateLocal1;
            double.TryParse(TaxRateCentral, out var taxRateCentral);
            dto.TaxRateCentral = taxRateCentral;
            dto.AssignDefaultMC = AssignDefaultMC;
            dto.DefaultMCName = DefaultMCName;
            dto.FreezeDefaultMC = FreezeDefaultMC;
            dto.SkipInGST = SkipInGST;
            dto.DoNotMaintainStkBal = DoNotMaintainStkBal;
            dto.EnableItemSizingInfo = EnableItemSizingInfo;
            dto.SizingInfoAppliedOn = (short)GetSizingInfoAppliedOnFromString(ItemSizingApplicable);
            // Created before UpdateItemDescInUDT runs, so a non-null address object exists for
            // that call and for the assignment below.
            _addressDTO ??= new AddressDTO();
            UpdateItemDescInUDT();
            dto.Address = _addressDTO;
            dto.MasterNotes = _masterNotes;
            dto.CriticalLevels = _criticalLevels;
            dto.MinimumLevel = _minimumLevel;
            dto.ReorderLevel = _reorderLevel;
            dto.MaximumLevel = _maximumLevel;
            dto.MinimumDays = _minimumDays;
            dto.ReorderDays = _reorderDays;
            dto.MaximumDays = _maximumDays;
            // Each spread builds a new list, so later adds or removes on the view-model list don't
            // change the DTO's list; the element objects are still shared. A null source gives an
            // empty list.
            dto.MCWiseCriticalLevel = _mcWiseCriticalLevel != null
                ? [.. _mcWiseCriticalLevel]
                : [];
            dto.MaintainMultiBranchDet = _branchWisePriceInfo != null
                ? [.. _branchWisePriceInfo]
                : [];
            dto.OPStockDetails = _opStockDetails != null
                ? [.. _opStockDetails]
                : [];
            // Multi-price rows are converted one by one with ToSaleMultiPricesInfo instead of
            // being shared.
            dto.SaleMultiPrices = _saleMultiPrices != null
                ? [.. _saleMultiPrices.Select(ui => ui.ToSaleMultiPricesInfo())]
                : [];
            dto.PurcMultiPrices = _purcMultiPrices != null
                ? [.. _purcMultiPrices.Select(ui => ui.ToPurcMultiPricesInfo())]
                : [];
            dto.MultipleItemAliases = _multipleItemAliases != null
                ? [.. _multipleItemAliases]
                : [];
            dto.DateWiseHSNInfo = _dateWiseHSN != null
                ? [.. _dateWiseHSN]
                : [];
            dto.BrokerAssigned = _brokerAssigned;
            dto.BrokerName = _brokerName;
            dto.FreezeBroker = _freezeBroker;
            dto.DefaultBrokerage = _defaultBrokerage;
            dto.Brokerage = _brokerage;
            dto.BrokerageMode = _brokerageMode;
            dto.FreezeBrokerage = _freezeBrokerage;
            dto.tmpBrokerCode = _tmpBrokerCode;
            dto.ItemCatCol = ItemCatCol;
            dto.MasterSeriesGroup = MasterSeriesGroupCol;
            dto.MasterBlocked = _masterBlocked;
            dto.MasterDeactive = _masterDeactive;
            dto.SPFromPPLevel = _spFromPPLevel;
            dto.SPFromPPMode = _spFromPPMode;
            dto.SPFromPPValue = _spFromPPValue;
            dto.SPFromPPRoundOffLimit = _spFromPPRoundOffLimit;
            dto.SPFromPPRoundOffNearestTo = _spFromPPRoundOffNearestTo;
            dto.SPFromPPBasis = _spFromPPBasis;
            return dto;
        }
        /// <summary>
        /// Fills DiscountStructureNames from a CBrHelp1 lookup whose record type depends on
        /// CompSettings.ItemWiseDiscountType. Values 1 or 2 use 24 and 0 uses 501. Any other value
        /// returns and leaves the list untouched.
        /// </summary>
        private void LoadDiscountStructureNames()
        {
            // Any exception is swallowed, so the names list stays as it was, or stays partly
            // filled if the loop was interrupted.
            try
            {
                var brHelp = new CBrHelp1();
                int recType;
                if (CompSettings.ItemWiseDiscountType == 1 || CompSettings.ItemWiseDiscountType == 2)
                {
                    recType = 24;
                }
                else if (CompSettings.ItemWiseDiscountType == 0)
                {
                    recType = 501;
                }
                else
                {
                    return;
                }
                brHelp.RecType = recType;
                brHelp.MaxElmt = 100;
                // The list is cleared only after GetList returns, so a throw inside GetList keeps
                // the old names.
                var nameList = brHelp.GetList("", "", false);
                DiscountStructureNames.Clear();
                // Indexes run from 1 through Count, reading the returned list as 1-based.
                for (int i = 1; i <= nameList.Count; i++)
                {
                    var name = nameList[i].ToString();
                    DiscountStructureNames.Add(name);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Works like the discount loader but fills MarkupStructureNames and is keyed on
        /// CompSettings.ItemWiseMarkupType. Values 1 or 2 use record type 25 and 0 uses 502; any
        /// other value returns with the list unchanged.
        /// </summary>
        private void LoadMarkupStructureNames()
        {
            try
            {
                var brHelp = new CBrHelp1();
                int recType;
                if (CompSettings.ItemWiseMarkupType == 1 || CompSettings.ItemWiseMarkupType == 2)
                {
                    recType = 25;
                }
                else if (CompSettings.ItemWiseMarkupType == 0)
                {
                    recType = 502;
                }
                else
                {
                    return;
                }
                brHelp.RecType = recType;
                brHelp.MaxElmt = 100;
                var nameList = brHelp.GetList("", "", false);
                MarkupStructureNames.Clear();
                for (int i = 1; i <= nameList.Count; i++)
                {
                    var name = nameList[i].ToString();
                    MarkupStructureNames.Add(name);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true unconditionally, so all gating happens in Save's own checks.
        /// </summary>
        private bool CanSave()
        {
            return true;
        }

        /// <summary>
        /// Returns true unless the user is trying to change one of the Unit fields that is
        /// locked while its stock / history exists.
        /// </summary>
        private bool lockedUnitFieldsUnchanged()
        {
            // Null and empty count as equal, and the comparison is ordinal, so "kg" and "KG"
            // differ and would block the save.
            static bool differs(string? a, string? b) =>
                !string.Equals(a ?? "", b ?? "", StringComparison.Ordinal);
            // A blank FieldCantChangeMsg falls back to the built-in text.
            string msg = string.IsNullOrWhiteSpace(FieldCantChangeMsg)
                ? "This field can not be changed." : FieldCantChangeMsg;

            // Checks run in the order unit, alt unit, packaging unit. The first locked field whose
            // value differs from the one recorded on load shows one warning and stops the save. A
            // field that is editable is never compared.
            if (!IsUnitEditable && differs(_lockedUnitOnLoad, SelectedUnit))
            {
                PopupService.Instance.ShowWarning("Can't Proceed !!", msg);
                return false;
            }
            if (!IsAltUnitEditable && differs(_lockedAltUnitOnLoad, SelectedAltUnit))
            {
                PopupService.Instance.ShowWarning("Can't Proceed !!", msg);
                return false;
            }
            if (!IsPackagingUnitEditable && differs(_lockedPackagingUnitOnLoad, PackagingUnit))
            {
                PopupService.Instance.ShowWarning("Can't Proceed !!", msg);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Declared async void so it can await the HSN check; whoever invokes it does not wait for
        /// it to finish.
        /// </summary>
        private async void Save(object obj)
        {
            // Mode 1 is a create and mode 2 a modify, and each needs its own right, checked by
            // invoking a policy delegate. Any other mode skips both checks.
            if (_mode == 1 && !Domain.Users.Policies.MasterPolicy.canCreate(MasterConstants.ITEM_MAST).Invoke())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to create this master.");
                return;
            }

            if (_mode == 2 && !Domain.Users.Policies.MasterPolicy.canModify(MasterConstants.ITEM_MAST).Invoke())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to modify this master.");
                return;
            }

            // A modify also needs canSaveModify for _oldAccName; a false result ends Save here
            // without a message of its own.
            if (_mode == 2 && !HoBoMasterRights.canSaveModify(MasterConstants.ITEM_MAST, _oldAccName))
                return;

            // Runs before the _isSaving guard, so a blocked unit change still warns while another
            // save is in flight.
            if (!lockedUnitFieldsUnchanged())
                return;

            // Blocks re-entrant Saves.
            if (_isSaving)
                return;
            // Set before the try so the finally clears it on every return path. Because Save
            // awaits the HSN check, a second command that arrives during that wait returns at the
            // guard above.
            _isSaving = true;

            PopupForceClosed = false;
            try
            {
                // If the series-tagging popup is still open, its OK command runs first so its
                // choices are taken in. If the popup is still open after that, Save stops and the
                // user stays in it.
                if (CurrentPopupPage is FrmTagMasterSeries addlColsArea)
                {
                    var activeVm = addlColsArea.DataContext as ViewModels.FrmTagMasterSeriesViewModel;
                    if (activeVm != null)
                    {
                        activeVm.OkCommand?.Execute(null);
                        if (CurrentPopupPage != null) return;
                    }
                }
                // Required fields are checked before the DTO is built, and HSN validation runs
                // after, so the DTO is built even when HSN validation then cancels the save.
                if (!ValidateRequiredFields())
                    return;
                var dto = PopulateDTO();

                if (!await runSaveTimeHsnValidation())
                    return;

                // SaveRec runs only when ProcessAtSaving accepts the DTO. ProcessAtSaving sees the
                // DTO before the parameter-stock list below is rebuilt.
                if (ProcessAtSaving(dto))
                {
                    // Collect stock entries from all OPStockDetails into MultiParamStockOpDet
                    if (dto.OPStockDetails != null)
                    {
                        // Replaces any earlier list with one flat list: two opening rows holding 3
                        // and 2 entries give 5. Rows with null or empty entries add nothing.
                        dto.MultiParamStockOpDet = [];
                        foreach (var opInfo in dto.OPStockDetails)
                        {
                            if (opInfo.ParamStockEntries != null && opInfo.ParamStockEntries.Count > 0)
                            {
                                dto.MultiParamStockOpDet.AddRange(opInfo.ParamStockEntries);
                            }
                        }
                    }

                    // When parameter BCN generation is disabled, clear BCN values.
                    if (!dto.EnableBCN && CompSettings.EnableMultiParamStock &&
                        CompSettings.EnableParamBCNGeneration &&
                        dto.EnableMultiParamStock && dto.MultiParamStockOpDet != null)
                    {
                        // These entries are the same objects held in each row's ParamStockEntries,
                        // so clearing BCN here also clears it there.
                        foreach (var entry in dto.MultiParamStockOpDet)
                        {
                            entry.BCN = "";
                        }
                    }

                    SaveRec(dto, obj);
                }
            }
            finally
            {
                _isSaving = false;
                // Clears any cursor override set during the save, on every exit path.
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }
    }
}
