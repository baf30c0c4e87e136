/*
 * Static helpers used by the item grid and account fields of voucher screens. The three dialog
 * orchestrators follow the same path: they build an input DTO from an ItemDetail row and its item
 * master, open a modal WPF page inside the voucher view model passed as popupOwner, and copy the
 * confirmed result back into that same row and into out parameters. getPriceFromSVM looks up a
 * stock-valuation price. The two validate methods check serial and parameter allocations against
 * each row's grid quantity. The update and caption methods build label strings from CompSettings
 * and service lookups. The class holds no state of its own, so the methods can be called in any
 * order.
 */
#nullable disable
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using static Controller.Helpers.CommonFnc;

namespace Presentation.Helpers
{
    /// <summary>
    /// Has no fields. Each member is static and works only on its arguments, the global
    /// CompSettings, and services it resolves or creates during that call.
    /// </summary>
    public static class StdModule
    {
        // ========================================================================
        // CORE ENTRY POINTS (Orchestrators)
        // ========================================================================

        /// <summary>
        /// Master orchestrator for Multi-Parameter Stock Input.
        /// Handles DTO setup and WPF Modal interactions for parameter and qty details.
        /// </summary>
        public static void getMultipleParamterWiseStockDet(
            ItemDetail itemData,
            int inputMode,
            DateTime vchDate,
            string vchNo,
            long vchCode,
            string mcName,
            bool itemwiseDiscount,
            bool itemwiseMarkup,
            object popupOwner,
            out bool changed,
            long mcCode,
            bool qtyIn,
            bool pickFromBarCode,
            int formWidth,
            List<List<ParamStockDetails>> otherItemsParamStockArr,
            out double paramAmt,
            out double paramMainQty,
            out double paramAltQty,
            int tranType = 0,
            double ucFactorForUnit = 1)
        {
            // The outputs are set first, so each early return below gives changed false and three
            // zero totals, and the row is left as it was.
            changed = false;
            paramAmt = 0.0;
            paramMainQty = 0.0;
            paramAltQty = 0.0;

            // Basic Validations
            if (mcCode == 0L)
            {
                return;
            }

            // A row without an item master cannot give units, prices or codes, so nothing is
            // shown.
            if (itemData == null || itemData.tmpItemMast == null)
            {
                return;
            }

            ItemDTO itemMast = itemData.tmpItemMast;
            var paramData = new MultiParamStockInput();

            // --- 1. Resolve Group and Structure Context ---
            string groupName = itemMast.ParentGroup;
            // ParentGroup wins. ParentGrpName is used only when ParentGroup is null, empty or
            // whitespace. When both are blank, the group lookup below is skipped completely.
            if (string.IsNullOrWhiteSpace(groupName))
                groupName = itemMast.ParentGrpName;

            // Start with global defaults from CompSettings
            var finalColumns = CompSettings.StockParamCol;
            // These are the starting values: the company-wide parameter columns and BCN structure,
            // plus the item's own group code. The group lookup below may replace each of the three
            // on its own, and any it does not replace keeps its default.
            string finalStructure = CompSettings.BCNItemParamStructure ?? string.Empty;
            long finalGroupCode = itemMast.tmpGroupCode;

            // Resolve group-specific settings
            if (!string.IsNullOrWhiteSpace(groupName))
            {
                // Any exception from the group or master lookups is caught and dropped. Overrides
                // applied before the throw are kept, and the rest keep their defaults, so the
                // dialog still opens.
                try
                {
                    var groupService = new GroupService();
                    // The group is looked up by name with a fixed first argument of 5. A null
                    // result leaves all three defaults in place.
                    GroupMastDTO groupMast = groupService.GetGroupByName(5, groupName);

                    if (groupMast != null)
                    {
                        // Handle Parameter Config Overrides
                        if (groupMast.NoOfStockParam > 0)
                        {
                            // Group-specific columns are loaded only when the group declares at
                            // least one stock parameter and its StockParamConfMode is 1 or 2. Any
                            // other mode keeps the company columns, although BCN structure and
                            // group code can still be overridden below.
                            if (groupMast.StockParamConfMode == 1 || groupMast.StockParamConfMode == 2)
                            {
                                var masterService = ServiceRegistry.Resolve<IMasterServiceRepository>();
                                if (masterService != null)
                                {
                                    // The group's numeric code is resolved again by name or alias
                                    // through the master repository. A result of zero or less
                                    // skips the column load. If the repository is not registered,
                                    // the load is skipped as well.
                                    int grpCode = masterService.getMasterCodeByNameOrAlias(groupName, MasterConstants.IGRP_MAST);

                                    if (grpCode > 0)
                                    {
                                        var groupParams = masterService.loadStockParamConfig(grpCode, groupMast.NoOfStockParam);
                                        // A null configuration keeps the company columns instead
                                        // of clearing them.
                                        if (groupParams != null) finalColumns = groupParams;
                                    }
                                }
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(groupMast.BCNStructure))
                            finalStructure = groupMast.BCNStructure;

                        // A group code of zero or less keeps the item master's tmpGroupCode.
                        if (groupMast.Code > 0)
                            finalGroupCode = groupMast.Code;
                    }
                }
                catch
                {
                }
            }

            // --- 2. Populate Input Data DTO ---
            paramData.StockParamCol = finalColumns;
            paramData.BCNStructure = finalStructure;
            paramData.tmpItemGrpCode = finalGroupCode;
            paramData.AltCurUnitName = itemMast.AltUnitName ?? string.Empty;
            // The alternate unit is offered only when both the company AlternateUnit setting and
            // the item's AltUnitReq flag are on.
            paramData.AltCurUnitReq = CompSettings.AlternateUnit && itemMast.AltUnitReq;
            paramData.ApplyPriceOnAltUnit = false;
            paramData.DefaultPricesAppliedOnSales = itemMast.DefaultPricesAppliedOnSales;
            paramData.DefaultPricesAppliedOnPurc = itemMast.DefaultPricesAppliedOnPurc;
            paramData.InputMode = inputMode;
            paramData.MainCurUnitName = itemMast.MainUnitName ?? string.Empty;
            paramData.ItemName = itemData.ItemName ?? string.Empty;
            paramData.ItemAlias = itemMast.Alias ?? string.Empty;
            paramData.MCName = mcName ?? string.Empty;
            paramData.tmpPartyCode = itemData.tmpPartyCode;
            paramData.tmpJobID = itemData.JobID ?? string.Empty;
            paramData.EnableBCN = itemMast.EnableBCN;

            // Handle transaction type nuances
            if (itemData.VchType == VoucherConstants.MATERIAL_ISSUE && tranType == 5) qtyIn = false;
            else if (itemData.VchType == VoucherConstants.MATERIAL_RECEIPT && tranType == 5) paramData.ManualMode = true;

            // qtyIn may have been forced to false just above, for a material issue with tranType
            // 5. This stores the adjusted direction, which also sets the sign of MainQty and
            // AltQty below.
            paramData.QtyIn = qtyIn;

            // Normaize quantities based on direction
            double qtyMainAbs = Math.Abs(itemData.QtyMainUnit);
            // Grid quantities are taken as absolute values and then given a sign by direction. A
            // grid quantity of 10 or -10 becomes MainQty 10 for an inward entry and -10 for an
            // outward one. Free quantities stay positive either way.
            double qtyAltAbs = Math.Abs(itemData.QtyAltUnit);
            double freeMainAbs = Math.Abs(itemData.ItemDescInfo?.FreeQtyMainUnit ?? 0.0);
            double freeAltAbs = Math.Abs(itemData.ItemDescInfo?.FreeQtyAltUnit ?? 0.0);

            paramData.MainQty = qtyIn ? qtyMainAbs : -qtyMainAbs;
            paramData.AltQty = qtyIn ? qtyAltAbs : -qtyAltAbs;
            paramData.MainFreeQty = freeMainAbs;
            paramData.AltFreeQty = freeAltAbs;
            // This is the line amount net of STAmount. It serves only until the main price is
            // known.
            paramData.Amount = itemData.Amt - itemData.STAmount;

            // Resolve Price (Conversion between Main and Alt units)
            bool isAltSelected = (CommonFnc.CompareStr(itemData.UnitName, itemMast.AltUnitName, false) == 0);
            // With item-wise discount or markup the row's ListPrice is used. Otherwise its Price
            // is used.
            double groupPrice = (itemwiseDiscount || itemwiseMarkup) ? itemData.ListPrice : itemData.Price;

            if (isAltSelected)
            {
                // An alternate-unit price is multiplied up to the main unit. For example, AltPrice
                // 20 with ConFactor 12 gives MainPrice 240.
                paramData.AltPrice = groupPrice;
                paramData.MainPrice = groupPrice * itemMast.ConFactor;
            }
            else
            {
                // The grid price is divided by ucFactorForUnit (default 1) to get the main price,
                // then by ConFactor to get the alternate price. For example, price 120, factor 1
                // and ConFactor 12 give MainPrice 120 and AltPrice 10.
                paramData.MainPrice = CommonFnc.DivideNum(groupPrice, ucFactorForUnit);
                paramData.AltPrice = CommonFnc.DivideNum(paramData.MainPrice, itemMast.ConFactor);
            }

            // This replaces the amount set a few lines above. The value is main price times the
            // chargeable main quantity, with free quantity left out. Example: MainPrice 50,
            // MainQty 10, MainFreeQty 2 gives 50 * 8 = 400. For an outward entry MainQty is
            // negative, so MainQty 10 becomes -10, and with MainFreeQty 2 this gives 50 * (-8) =
            // -400.
            paramData.Amount = paramData.MainPrice * (paramData.MainQty - (qtyIn ? paramData.MainFreeQty : -paramData.MainFreeQty));
            paramData.IsReturnQty = itemData.IsReturnQty;
            paramData.PickFromBarCode = pickFromBarCode;
            // A zero MRP on the row falls back to the item master's MRP.
            paramData.ItemMRP = CommonFnc.IfZero(itemData.ItemMRP) ? itemMast.MRP : itemData.ItemMRP;
            // A zero sales price on the row falls back to the master. SalePriceDU is used when
            // DefaultPricesAppliedOnSales is 1, and SalePrice otherwise.
            paramData.SalesPrice = CommonFnc.IfZero(itemData.SalesPrice) ? (itemMast.DefaultPricesAppliedOnSales == 1 ? itemMast.SalePriceDU : itemMast.SalePrice) : itemData.SalesPrice;
            paramData.CFMode = itemMast.CFMode;
            paramData.ConFactor = itemMast.ConFactor;
            paramData.VchDate = vchDate;
            paramData.tmpMCCode = mcCode;
            paramData.VchType = (short)itemData.VchType;
            paramData.VchNo = vchNo ?? string.Empty;
            // tmpCode is preferred. Code is used only when tmpCode is 0.
            paramData.tmpItemCode = (long)(itemMast.tmpCode != 0 ? itemMast.tmpCode : itemMast.Code);
            paramData.VchItemGridSN = itemData.SrNo;
            paramData.FormWidth = formWidth;
            paramData.tranType = tranType;

            // The voucher code is passed only in input mode 2. Other modes leave tmpVchCode at the
            // DTO's default.
            if (inputMode == 2)
                paramData.tmpVchCode = vchCode;

            // Context: Existing data in grid and other items' parameter data
            paramData.MultiParamStockArr = itemData.MultiParamStockDet?.OfType<ParamStockDetails>().ToList() ?? new List<ParamStockDetails>();
            // The other rows' parameter data is passed as the same list reference, with no copy.
            paramData.OtherItemsParamStockArr = otherItemsParamStockArr;

            // --- 3. UI Presentation ---
            var frm = new Views.FrmMultiStockParamInput();
            // The view model comes from the page's DataContext. If it is not a
            // MultiStockParamInputViewModel, nothing is shown and the row stays unchanged.
            var paramVm = frm.DataContext as MultiStockParamInputViewModel;
            if (paramVm == null) return;

            // Rows with RecType 23 or 24 open the dialog read-only.
            bool isReadOnly = (itemData.RecType == 24 || itemData.RecType == 23);
            paramVm.SetDataFromInput(paramData, false, isReadOnly, null);

            // The ResultConfirmed handler stores the dialog result in this local. The local stays
            // null when the dialog is closed without confirming, and the check after the modal
            // call depends on that.
            MultiParamStockResult capturedResult = null;
            paramVm.ResultConfirmed += (s, r) => { capturedResult = r; };

            // Only a stock journal view model can host this dialog. Any other owner returns here,
            // after the page was created but before it is shown.
            var ownerVm = popupOwner as frmStockJournalVchViewModel;
            if (ownerVm == null) return;
            paramVm.RequestClose += (s, ev) => ownerVm.ClosePopup();

            // RequestClose is wired to ClosePopup before the popup opens. Nothing is written back
            // unless OpenPopupModal returns true, based on IsConfirmed, and a result was also
            // captured.
            bool ok = ownerVm.OpenPopupModal(frm, () => paramVm.IsConfirmed);
            if (!ok || capturedResult == null) return;

            // --- 4. Post-UI Data Capture ---
            paramData.MainQty = capturedResult.MainQty;
            paramData.AltQty = capturedResult.AltQty;
            // A zero ConFactor from the dialog keeps the factor that was sent in.
            paramData.ConFactor = capturedResult.ConFactor != 0 ? capturedResult.ConFactor : paramData.ConFactor;
            paramData.Changed = capturedResult.Changed;
            paramData.Amount = capturedResult.Amount;

            // Extract modified parameter list back to ItemDetail
            itemData.MultiParamStockDet = capturedResult.ParamStockList != null
                ? capturedResult.ParamStockList.Cast<object>().ToList()
                : new List<object>();

            // --- 5. Quantity Mismatch Analysis ---
            if (itemMast.AltUnitReq && isAltSelected)
            {
                // The mismatch is checked in the unit the user entered. The alternate quantity is
                // compared when the alternate unit is required and selected; otherwise the main
                // quantity is compared. Signs are ignored on both sides.
                if (!CommonFnc.EqualNums(Math.Abs(paramData.AltQty), Math.Abs(itemData.QtyAltUnit)))
                    paramData.AltQtyMismatch = true;
            }
            else
            {
                if (!CommonFnc.EqualNums(Math.Abs(paramData.MainQty), Math.Abs(itemData.QtyMainUnit)))
                    paramData.QtyMismatch = true;
            }

            // Update Grid Data for Alternate Units
            if (paramData.AltCurUnitReq && !CommonFnc.IfZero(paramData.AltQty))
            {
                // The grid's alternate quantity and factor are overwritten only when the alternate
                // unit is in use, the dialog's alternate quantity is non-zero, and either the
                // dialog reported a change or the row's alternate quantity was zero. For example,
                // a grid alternate quantity of 0 and a dialog value of 5 fills in 5 even without a
                // change.
                if (paramData.Changed || CommonFnc.IfZero(itemData.QtyAltUnit))
                {
                    itemData.QtyAltUnit = paramData.AltQty;
                    itemData.tmpConFactor = paramData.ConFactor;
                }
            }

            // Set finalized output parameters
            paramAmt = paramData.Amount;
            // The totals are returned exactly as the dialog produced them, with no sign adjustment
            // on the way back.
            paramMainQty = paramData.MainQty;
            paramAltQty = paramData.AltQty;
            changed = paramData.Changed;
        }



        // Main orchestrator for Batch Inputs
        public static void getItemWiseMultipleBatchesInVch(
            ItemDetail itemData,
            int inputMode,
            DateTime vchDate,
            string vchNo,
            long vchCode,
            long mcCode,
            string mcName,
            bool usedForRM,
            object popupOwner,
            List<BatchReference> prevRefArr,
            bool qtyIn,
            out bool altQtyChanged,
            bool pickFromBarCode,
            short vchType,
            int tranType = 0,
            int batchDataEntryMode = 0,
            long partyCode = 0L,
            long partyGrpCode = 0L)
        {
            // Set first, so that each early return reports no alternate-quantity change.
            altQtyChanged = false;

            // Basic Validations
            if (mcCode == 0L || itemData == null || itemData.tmpItemMast == null) return;

            // Before the item code check, a non-zero AltQtyConfactor on the row is written into
            // the item master object held by this row. Later readers of that master then see the
            // overridden ConFactor.
            ItemDTO itemMast = itemData.tmpItemMast;

            // Override Conversion Factor
            if (!itemData.AltQtyConfactor.IfZero()) itemMast.ConFactor = itemData.AltQtyConfactor;

            // The item code is tmpCode, or Code when tmpCode is 0. A zero code, or an item without
            // BatchByBatchDetails, skips the dialog.
            int itemCode = itemMast.tmpCode != 0 ? itemMast.tmpCode : itemMast.Code;
            if (itemCode == 0 || itemMast.BatchByBatchDetails == false) return;

            // The DTO pairs the item and mcCode as master 1 and master 2, in both names and codes.
            // Units fall back from display names to unit codes, and then to an empty string.
            var batchParam = new BatchInputData
            {
                tmpVchCode = vchCode,
                VchDate = vchDate,
                VchNo = vchNo ?? string.Empty,
                AltCurUnitReq = itemMast.AltUnitReq,
                AltCurUnitName = itemMast.AltUnitName ?? itemMast.AltUnit ?? string.Empty,
                InputMode = inputMode,
                MainCurUnitName = itemMast.MainUnitName ?? itemMast.MainUnit ?? string.Empty,
                MasterName1 = itemMast.Name ?? string.Empty,
                MasterName2 = mcName ?? string.Empty,
                UsedForRM = usedForRM,
                ItemSrNo = itemData.SrNo,
                DefaultPricesAppliedOnSales = itemMast.DefaultPricesAppliedOnSales,
                DefaultPricesAppliedOnPurc = itemMast.DefaultPricesAppliedOnPurc,
                tmpMasterCode1 = itemCode,
                tmpMasterCode2 = mcCode,
                tmpBatchSpecifyDate = itemMast.BatchSpecifyDate,
                tmpVchType = vchType,
                TranType = tranType,
                tmpBatchDataEntryMode = batchDataEntryMode,
                CFMode = itemMast.CFMode
            };

            // Expiry settings
            if (CompSettings.BatchExpDateFormat != 2)
            {
                // BatchExpDateFormat 0 passes expiry in days. Any other value except 2 converts
                // saved days to whole months by dividing by 30 and taking the floor, so 95 days
                // gives 3 months. Format 2 sends zero days and no month.
                if (CompSettings.BatchExpDateFormat == 0)
                    batchParam.tmpExpDays = (int)itemMast.SavedBatchExpDays;
                else
                    batchParam.tmpExpMonth = (int)Math.Floor(itemMast.SavedBatchExpDays / 30.0);
            }
            else
            {
                batchParam.tmpExpDays = 0;
            }

            double mainUnitAbs = Math.Abs(itemData.QtyMainUnit);
            double altUnitAbs = Math.Abs(itemData.QtyAltUnit);

            // The same sign rule as the parameter dialog applies: absolute grid quantities turn
            // negative for outward entries, so 8 becomes -8 when qtyIn is false.
            batchParam.Value1 = qtyIn ? mainUnitAbs : -mainUnitAbs;
            batchParam.Value2 = qtyIn ? altUnitAbs : -altUnitAbs;
            // TotalAmt is the full line amount. Unlike the parameter dialog, STAmount is not
            // subtracted here.
            batchParam.TotalAmt = itemData.Amt;

            // A non-zero alt factor on the grid line takes priority. After that the conversion
            // factor falls back in this order: ConversionFactor, then ConFactor, then 1.
            batchParam.ConFactor = !itemData.AltQtyConfactor.IfZero()
                ? itemData.AltQtyConfactor
                : (itemMast.ConversionFactor > 0
                    ? itemMast.ConversionFactor
                    : (itemMast.ConFactor > 0 ? itemMast.ConFactor : 1.0));

            // Zero MRP or sales price on the row falls back to the master. In this method
            // SalePrice is used directly, without the DefaultPricesAppliedOnSales choice.
            batchParam.ItemMRP = itemData.ItemMRP.IfZero() ? itemMast.MRP : itemData.ItemMRP;
            batchParam.SalesPrice = itemData.SalesPrice.IfZero() ? itemMast.SalePrice : itemData.SalesPrice;

            // Auto-numbering check
            if (itemMast.ItemBatchNoType == 2)
            {
                // The auto-numbering fields are filled only when ItemBatchNoType is 2. Any other
                // type turns auto-numbering off and leaves those fields at their defaults.
                batchParam.AutoNumReq = true;
                batchParam.AutoNumVal = (long)itemMast.ItemAutoBatchNum;
                batchParam.AutoNumFreq = itemMast.ItemBatchNoFrequency;
                batchParam.AutoNumStructure = itemMast.ItemBatchNoStructure;
                batchParam.ListPrice = itemData.Price;
                batchParam.tmpIGRPCode = itemMast.tmpGroupCode;
                // tmpMasterCode2 is assigned mcCode again, the same value already set in the
                // initializer.
                batchParam.tmpMasterCode2 = mcCode;
                batchParam.tmpPartyCode = partyCode;
                batchParam.tmpPGRPCode = partyGrpCode;
                batchParam.ItemAlias = itemMast.Alias ?? string.Empty;
            }
            else
            {
                batchParam.AutoNumReq = false;
            }

            // The row's existing batch rows go in by reference. Null becomes a new empty list, so
            // the dialog always gets a list.
            batchParam.References = itemData.tmpItemBatchesDet ?? new List<BatchReference>();
            batchParam.tmpPrevRefArr = prevRefArr;

            // UI Bridge
            if (!(popupOwner is frmStockJournalVchViewModel || popupOwner is CreateInvoiceViewModel)) return;

            var batchPage = new Presentation.Views.BatchAtItemEntry();
            // The data is handed to the page's view model before any handlers are attached or the
            // popup opens.
            batchPage.ViewModel.SetDataForVoucher(batchParam, qtyIn);

            // Stays null unless the view model raises ResultConfirmed. That decides, together with
            // the modal return value, whether anything is written back.
            List<BatchReference> capturedResult = null;
            batchPage.ViewModel.ResultConfirmed += (s, r) => { capturedResult = r; };

            // The lambda subscribes the owner's ClosePopup to the page's RequestClose before the
            // popup opens. IsConfirmed gives the return value.
            bool ok = openInOwner(popupOwner, batchPage, close => batchPage.ViewModel.RequestClose += (s, ev) => close(), () => batchPage.ViewModel.IsConfirmed);
            if (!ok || capturedResult == null) return;

            // Data Capture
            var result = batchPage.ViewModel.GetBatchInputDataResult(batchParam);
            // A null result from GetBatchInputDataResult counts as no alternate-quantity change.
            batchParam.AltQtyChanged = result?.AltQtyChanged ?? false;

            // The confirmed batch list replaces the row's batch details, including any rows
            // removed in the dialog.
            itemData.tmpItemBatchesDet = capturedResult ?? batchParam.References ?? new List<BatchReference>();
            altQtyChanged = batchParam.AltQtyChanged;

            // The conversion factor that was sent to the dialog is stored on the row when the
            // alternate quantity changed, or when the row has no alternate quantity or no amount
            // yet. In any other case the row's tmpConFactor stays as it was.
            if (altQtyChanged || itemData.QtyAltUnit.IfZero() || itemData.Amt.IfZero())
            {
                itemData.tmpConFactor = batchParam.ConFactor;
            }
        }

        /// <summary>
        /// Shows an item popup modally in the voucher screen that owns it (the stock journal's or the
        /// invoice's view model), closed when the page asks (onRequestClose hooks that); what result reads.
        /// </summary>
        private static bool openInOwner(object owner, System.Windows.Controls.Page page, Action<Action> onRequestClose, Func<bool> result)
        {
            // Any owner that is not a stock journal view model is cast to CreateInvoiceViewModel.
            // Another type throws InvalidCastException, so callers check the type first, as both
            // callers here do.
            if (owner is frmStockJournalVchViewModel journal)
            {
                // The close hook is registered before the popup opens, so a RequestClose raised
                // while it is shown closes the popup on this owner.
                onRequestClose(journal.ClosePopup);
                return journal.OpenPopupModal(page, result);
            }
            var invoice = (CreateInvoiceViewModel)owner;
            onRequestClose(invoice.ClosePopup);
            return invoice.OpenPopupModal(page, result);
        }

        // Main orchestrator for Serial Number Inputs
        public static void getItemSerialNumberWiseDet(
            ItemDetail itemData,
            int inputMode,
            DateTime vchDate,
            string vchNo,
            long vchCode,
            string mcName,
            object popupOwner,
            VchConfigDTO vchConfig,
            bool qtyIn,
            List<ItemSerialNoDataDTO> lastSerialNo,
            out bool serialNoChanged,
            long mcCode,
            long partyCode,
            bool pickFromBarCode,
            string party,
            int tranType = 0)
        {
            serialNoChanged = false;
            // Returns with serialNoChanged false and the row untouched when mcCode is zero or the
            // row has no item master.
            if (mcCode == 0L) return;

            if (itemData == null || itemData.tmpItemMast == null) return;

            // Quantities and amount go to the dialog as absolute values. Unlike the parameter and
            // batch dialogs, direction is not carried in the sign but in which form opens, inward
            // or outward.
            ItemDTO itemMast = itemData.tmpItemMast;

            // 1. Prepare the Input DTO
            var serialData = new ItemSerialNoInputDTO
            {
                AltCurUnitName = itemMast.AltUnitName ?? itemMast.AltUnit ?? string.Empty,
                AltCurUnitReq = CompSettings.AlternateUnit && itemMast.AltUnitReq,
                InputMode = inputMode,
                MainCurUnitName = itemMast.MainUnitName ?? itemMast.MainUnit ?? string.Empty,
                ItemName = itemData.ItemName ?? string.Empty,
                MCName = mcName ?? string.Empty,
                ItemAlias = itemMast.Alias ?? string.Empty,
                MainQty = Math.Abs(itemData.QtyMainUnit),
                AltQty = Math.Abs(itemData.QtyAltUnit),
                Amount = Math.Abs(itemData.Amt),
                PickFromBarCode = pickFromBarCode,
                DefaultPricesAppliedOnPurc = (int)itemMast.DefaultPricesAppliedOnPurc,
                DefaultPricesAppliedOnSales = (int)itemMast.DefaultPricesAppliedOnSales
            };

            // Material receipts with tranType 5 switch the dialog to manual numbering.
            if (itemData.VchType == VoucherConstants.MATERIAL_RECEIPT && tranType == 5)
                serialData.ManualNumbering = true;

            // 2. Logic branching for Inward (QtyIn) vs Outward
            if (qtyIn)
            {
                // Auto-Numbering logic
                if (itemMast.ItemSrNoType == 2 &&
                   itemData.VchType != VoucherConstants.SALE_RETURN &&
                  !(itemData.VchType == VoucherConstants.MATERIAL_RECEIPT && tranType == 4))
                {
                    // Auto-numbering applies only to inward entries of items with ItemSrNoType 2.
                    // Sale returns and material receipts with tranType 4 are excluded.
                    serialData.AutoNumReq = true;
                    serialData.AutoNumVal = (long)itemMast.ItemAutoSrNum;
                    serialData.AutoNumFreq = itemMast.ItemSrNoFrequency;
                    serialData.AutoNumStructure = itemMast.ItemSrNoStructure ?? string.Empty;
                    serialData.tmpIGRPCode = itemMast.tmpGroupCode;

                    // The party code is passed only when the party name is not blank.
                    if (!party.BlankStr()) serialData.tmpPartyCode = partyCode;
                }
                else
                {
                    serialData.AutoNumReq = false;
                }

                // Inward entries always take MRP and sales price from the master, not from the
                // grid row.
                serialData.ItemMRP = itemMast.MRP;
                serialData.SalesPrice = itemMast.SalePrice;
                // Warranty is asked for on inward entries only when the item tracks purchase
                // warranty and the company keeps serial-number warranty.
                serialData.WarrantyRequired = itemMast.TrackPurcWarranty &&
                                              CompSettings.MaintainItemSNWarrantyAlso;

                if ((itemData.VchType == VoucherConstants.PURCHASE && tranType == 0) ||
                    (itemData.VchType == VoucherConstants.MATERIAL_RECEIPT && tranType == 3))
                {
                    // Warranty months are filled in only for a purchase with tranType 0 or a
                    // material receipt with tranType 3. Every other inward voucher sends 0.
                    serialData.WarrantyMonths = itemMast.WarrantyMonths;
                }
                else
                {
                    serialData.WarrantyMonths = 0;
                }
            }
            else
            {
                // Outward entries use the item's sale-warranty flag together with the same company
                // setting.
                serialData.WarrantyRequired = itemMast.TrackSaleWarranty &&
                                              CompSettings.MaintainItemSNWarrantyAlso;

                if ((itemData.VchType == VoucherConstants.SALE && tranType == 0) ||
                    (itemData.VchType == VoucherConstants.MATERIAL_ISSUE && tranType == 3))
                {
                    // Warranty months are filled in only for a sale with tranType 0 or a material
                    // issue with tranType 3. Otherwise 0 is sent.
                    serialData.WarrantyMonths = itemMast.WarrantyMonths;
                }
                else
                {
                    serialData.WarrantyMonths = 0;
                }
            }

            if (itemData.VchType == VoucherConstants.PRODUCTION ||
                itemData.VchType == VoucherConstants.STOCK_JOURNAL ||
                itemData.VchType == VoucherConstants.UNASSEMBLE)
            {
                // This runs after both branches, so production, stock journal and unassemble
                // vouchers never ask for warranty, whatever the item flags say.
                serialData.WarrantyRequired = false;
            }

            serialData.CFMode = itemMast.CFMode;
            // A null list of last serial numbers becomes an empty list.
            serialData.LastSerialNo = lastSerialNo ?? new List<ItemSerialNoDataDTO>();

            // The factor is chosen in order: a non-zero row factor, then a positive
            // ConversionFactor, then a positive ConFactor, then 1. For example, with the row at 0,
            // ConversionFactor 0 and ConFactor 6, the result is 6. When all are zero the result is
            // 1.
            serialData.ConFactor = !itemData.AltQtyConfactor.IfZero()
                ? itemData.AltQtyConfactor
                : (itemMast.ConversionFactor > 0 ? itemMast.ConversionFactor : (itemMast.ConFactor > 0 ? itemMast.ConFactor : 1.0));

            serialData.VchDate = vchDate;
            serialData.tmpMCCode = mcCode;
            serialData.VchType = itemData.VchType;
            serialData.VchNo = vchNo ?? string.Empty;
            serialData.tmpItemCode = (long)(itemMast.tmpCode != 0 ? itemMast.tmpCode : itemMast.Code);
            serialData.VchItemSN = itemData.SrNo;

            if (inputMode == 2) serialData.tmpVchCode = vchCode;

            // Copied into a new list, so adding or removing entries in the dialog does not change
            // the row's list until the result is written back. The element objects themselves are
            // shared.
            serialData.ItemSerialNoArr = itemData.ItemSerialNoDet != null ? new List<ItemSerialNoDataDTO>(itemData.ItemSerialNoDet) : new List<ItemSerialNoDataDTO>();

            // 3. UI Orchestration
            if (!(popupOwner is frmStockJournalVchViewModel || popupOwner is CreateInvoiceViewModel)) return;

            // Resolved from the registry and handed to whichever form opens.
            var masterService = ServiceRegistry.Resolve<IMasterServiceRepository>();
            // Both captures start empty. Each stays that way when the page's DataContext is not
            // the expected view model, and then the method returns without changes.
            bool dialogOk = false;
            List<ItemSerialNoDataDTO> capturedDetail = null;
            ItemSerialNoInputDTO capturedInput = null;

            if (qtyIn)
            {
                // Inward entries use FrmItemSNQtyIn and outward entries use FrmItemSNQtyOut. Both
                // take the same input DTO, item master, voucher configuration and repository.
                var frm = new Views.FrmItemSNQtyIn(serialData, itemMast, vchConfig, masterService);
                if (frm.DataContext is Presentation.ViewModels.ItemSNQtyInViewModel snVm)
                {
                    // The popup reports success through EntryDone. Only after a true return is
                    // GetData read.
                    dialogOk = openInOwner(popupOwner, frm, close => snVm.RequestClose += (s, ev) => close(), () => snVm.EntryDone);
                    // GetData returns the serial list and, through its out parameter, the edited
                    // input DTO. Both feed the write-back below.
                    if (dialogOk) capturedDetail = snVm.GetData(out capturedInput);
                }
            }
            else
            {
                var frm = new Views.FrmItemSNQtyOut(serialData, itemMast, vchConfig, masterService);
                if (frm.DataContext is Presentation.ViewModels.ItemSNQtyOutViewModel snVm)
                {
                    dialogOk = openInOwner(popupOwner, frm, close => snVm.RequestClose += (s, ev) => close(), () => snVm.EntryDone);
                    if (dialogOk) capturedDetail = snVm.GetData(out capturedInput);
                }
            }

            // Nothing is written unless the dialog succeeded and returned an input DTO.
            if (!dialogOk || capturedInput == null) return;

            // 4. Data Post-Processing
            itemData.ItemSerialNoDet = capturedDetail ?? capturedInput.ItemSerialNoArr ?? new List<ItemSerialNoDataDTO>();

            // The grid's alternate quantity and factor are updated only when all of these hold:
            // the alternate unit is required, the company keeps serial numbers in the alternate
            // unit too, the dialog's alternate quantity is non-zero, and the serial numbers
            // changed.
            if (capturedInput.AltCurUnitReq && CompSettings.MaintainItemSNAltUnitAlso &&
               !capturedInput.AltQty.IfZero() && capturedInput.SerialNoChanged)
            {
                itemData.QtyAltUnit = capturedInput.AltQty;
                itemData.tmpConFactor = capturedInput.ConFactor;
            }

            // The main quantity and change flag from the dialog are stored on the row on every
            // confirmed entry.
            itemData.tmpSrNoMainQty = capturedInput.MainQty;
            serialNoChanged = capturedInput.SerialNoChanged;
            itemData.tmpSerialNoChanged = capturedInput.SerialNoChanged;
        }




        // Determine item price from stock valuation method (SVM)
        public static void getPriceFromSVM(
            ItemDetail p_ItemData,
            long p_MCCode,
            List<ItemDetail> p_VchData_ItemEntries,
            List<ItemDetail> p_VchData_ItemEntries1,
            int p_InputMode,
            long p_Vchcode,
            DateTime p_VchDate,
            int p_VchType,
            int p_TranType,
            out double p_Price,
            out int p_SVM,
            bool p_Grid2Entries = false)
        {
            int svmCode;
            double qtyInVch;
            double mcQty;
            double price;

            // Initialize defaults
            svmCode = 0;
            qtyInVch = 0.0;
            mcQty = 0.0;
            price = 0.0;

            // The outputs default to a zero price and SVM 0, which is what callers get on every
            // early return.
            p_Price = 0.0;
            p_SVM = 0;

            // Basic validation
            if (p_ItemData == null || p_ItemData.tmpItemMast == null)
                return;

            // Only tmpCode is checked here. Unlike the dialog helpers, Code is not used as a
            // fallback, so a zero tmpCode returns with zero outputs.
            ItemDTO itemMast = p_ItemData.tmpItemMast;

            // Skip if item not found (item code = 0)
            if (itemMast.tmpCode == 0)
                return;

            // No price for this transaction type
            if (p_TranType == 5)
            {
                // tranType 5 returns a zero price with p_SVM still 0, before the valuation method
                // is read.
                p_Price = 0.0;
                return;
            }

            // Determine SVM for item
            svmCode = CommonFnc.getSVMForItem(itemMast.StockValMethod);
            // p_SVM is set before branching, so callers see the method code even when the lookups
            // below give a zero price.
            p_SVM = svmCode;

            // Any method other than codes 6 and 7 takes a price from the dashboard repository, at
            // the item, mcCode and date. If that repository is not registered, the price stays 0.
            if (svmCode != 7 &&
                svmCode != 6)
            {
                // Get service from registry
                IDashboardRepository dashboardService = ServiceRegistry.Resolve<IDashboardRepository>();

                if (dashboardService != null)
                {
                    price = dashboardService.getItemMCPrice(
                        itemMast.tmpCode,
                        (int)p_MCCode,
                        p_VchDate,
                        itemMast.StockValMethod,
                        itemMast.StockValPrice,
                        0.0,
                        0);
                }
            }
            else
            {
                qtyInVch = 0.0;
                mcQty = 0.0;

                // The closing balance is computed only when modifying (input mode 2) with
                // SkipPriceInModify off. Otherwise mcQty stays 0 when it is passed to
                // getItemMCPriceForQty.
                if (p_InputMode == 2 &&
                    CompSettings.SkipPriceInModify == false)
                {
                    // Get qty in voucher being modified
                    if (p_Grid2Entries)
                    {
                        // p_Grid2Entries chooses which list of the voucher's entries is summed for
                        // this item's quantity.
                        var otherServices1 = new OtherServices();
                        qtyInVch = otherServices1.getItemQtyInVch(itemMast.tmpCode,
                            p_VchData_ItemEntries1, true);
                    }
                    else
                    {
                        var otherServices2 = new OtherServices();
                        qtyInVch = otherServices2.getItemQtyInVch(itemMast.tmpCode,
                            p_VchData_ItemEntries, true);
                    }

                    // Handle transaction type adjustments
                    if (p_VchType == VoucherConstants.MATERIAL_RECEIPT &&
                        (p_TranType == 0 ||
                         p_TranType == 2))
                    {
                        // For a material receipt with tranType 0 or 2, the voucher quantity is
                        // passed through forceNegative before it is added.
                        qtyInVch = CommonFnc.forceNegative(qtyInVch);
                    }

                    // Get current closing balance and add qty of this voucher
                    double tmpQty = 0.0;
                    // The current closing balance plus this voucher's quantity becomes the
                    // quantity passed for pricing. For example, a balance of 40 and a voucher
                    // quantity of 10 give mcQty 50. The alternate balance returned through tmpQty
                    // is discarded.
                    mcQty = CommonFnc.GetItemMCClosingBals(itemMast.tmpCode, p_MCCode,
                                                p_VchDate, ref tmpQty, 0) + qtyInVch;
                }

                // Get price using current voucher's final qty
                price = new TranServices().getItemMCPriceForQty(
                    itemMast.tmpCode,
                    p_MCCode,
                    p_VchDate,
                    itemMast.StockValMethod,
                    mcQty,
                    p_ItemData.QtyMainUnit,
                    p_Vchcode);

                // Convert price to the selected unit
                bool isProductionOrUnassemble = (p_VchType == VoucherConstants.PRODUCTION ||
                                   p_VchType == VoucherConstants.UNASSEMBLE);

                // The price is converted only for production and unassemble vouchers, when the
                // row's unit differs from the main unit and the item uses an alternate or packing
                // unit. For example, main price 5 with tmpMainUCFactor 12 gives 60.
                if (isProductionOrUnassemble &&
                    CommonFnc.CompareStr(p_ItemData.UnitName, itemMast.MainUnitName, false) != 0)
                {
                    if (itemMast.AltUnitReq || itemMast.PackingUnitReq)
                    {
                        price *= p_ItemData.tmpMainUCFactor;
                    }
                }
            }

            // Both branches end here. A lookup that was skipped leaves the price at 0.
            p_Price = price;
        }


        // Validate total SerialNo detail with current item grid qty
        public static bool validateItemSerialNoDet(List<ItemDetail> p_ItemCol, DateTime p_VchDate, out string p_StrError, bool p_IfProduction = false)
        {
            // Empty means no error. A null collection is treated as valid.
            p_StrError = string.Empty;

            // Handle null input
            if (p_ItemCol == null)
                return true;

            // Rows are checked in order, and the first failing row ends the scan with its message.
            // Null rows, rows without a master, and items without serial tracking are skipped.
            foreach (ItemDetail itemData in p_ItemCol)
            {
                // Null check for itemData and tmpItemMast
                if (itemData?.tmpItemMast != null && itemData.tmpItemMast.MaintainItemSrNoTracking)
                {
                    double sumOfQty = 0.0;

                    // Sum absolute quantities of serial numbers
                    if (itemData.ItemSerialNoDet != null)
                    {
                        foreach (var serial in itemData.ItemSerialNoDet)
                        {
                            // Serial quantities are summed as absolute values, so inward and
                            // outward rows compare the same way with the absolute grid quantity.
                            sumOfQty += Math.Abs(serial.MainQty);
                        }
                    }

                    double itemGridQty = Math.Abs(itemData.QtyMainUnit);

                    // 1. Validation: Sum cannot exceed Grid Qty
                    if (sumOfQty > itemGridQty)
                    {
                        // Too many serial numbers always fails, whatever the company settings say.
                        p_StrError = "Item - Serial Number Quantity can not be more than grid quantity.";
                        return false;
                    }

                    // 2. Validation: Enforce full allocation if required
                    if (sumOfQty < itemGridQty && CompSettings.EnforceFullQtyAllocationSrNo)
                    {
                        // In production, a shortfall within the EqualNums tolerance passes.
                        // Outside production, any sum below the grid quantity fails when full
                        // allocation is enforced.
                        if (p_IfProduction)
                        {
                            // The direction comes from the sign of the grid quantity. A value
                            // below 1e-9, which includes zero, is reported as consumed; anything
                            // else is reported as generated.
                            if (!itemGridQty.EqualNums(sumOfQty))
                            {
                                // Production direction check (< 0 or > 0)
                                p_StrError = itemData.QtyMainUnit < 1e-9
                                    ? "Please allocate full Qty. to Serial Number of Item Consumed at S.No - " + itemData.SrNo.ToString()
                                    : "Please allocate full Qty. to Serial Number of Item Generated at S.No - " + itemData.SrNo.ToString();
                                return false;
                            }
                        }
                        else
                        {
                            p_StrError = "Please allocate full Qty. to Serial Number of Item at S.No - " + itemData.SrNo.ToString();
                            return false;
                        }
                    }

                    // 3. Validation: Auto-Numbering Date/Month constraints
                    if (itemData.QtyMainUnit > 0.0 &&
                        itemData.tmpItemMast.ItemSrNoType == 2 &&
                        itemData.ItemSerialNoDet != null &&
                        itemData.ItemSerialNoDet.Count > 0)
                    {
                        // Only the first serial row is checked for its generation date. The check
                        // applies only to positive (inward) rows whose item uses auto serial
                        // numbering and whose first entry has a non-zero AutoSrNo.
                        ItemSerialNoDataDTO snData = itemData.ItemSerialNoDet[0];

                        if (snData.AutoSrNo != 0L)
                        {
                            // 1: Day-wise, 2: Month-wise
                            int freq = itemData.tmpItemMast.ItemSrNoFrequency;

                            if (freq == 1) // DayWise
                            {
                                // Day-wise numbering needs the same calendar date. The time of day
                                // is ignored.
                                if (p_VchDate.Date != snData.Date.Date)
                                {
                                    p_StrError = "Item Serial Number has been generated for some other date. Kindly regenerate Serial Number.";
                                    return false;
                                }
                            }
                            else if (freq == 2) // MonthWise
                            {
                                // Month-wise numbering needs the same month and year. A voucher in
                                // March fails against a serial made in February, and also against
                                // one made in March of another year.
                                if (p_VchDate.Month != snData.Date.Month || p_VchDate.Year != snData.Date.Year)
                                {
                                    p_StrError = "Item Serial Number has been generated for some other date. Kindly regenerate Serial Number.";
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            return true; // All validations passed
        }


        // Validate total StockParam detail with current item grid qty
        public static bool validateParamDet(List<ItemDetail> p_ItemCol, out string p_ErrMsg, bool p_IfProduction = false)
        {
            // Empty means no error. A null collection is treated as valid.
            p_ErrMsg = string.Empty;

            // Handle null input
            if (p_ItemCol == null)
                return true;

            // The first failing row ends the scan. Only rows whose item has EnableMultiParamStock
            // are checked.
            foreach (ItemDetail itemData in p_ItemCol)
            {
                // Null check for itemData and tmpItemMast
                if (itemData?.tmpItemMast != null && itemData.tmpItemMast.EnableMultiParamStock)
                {
                    double sumOfQty = 0.0;

                    // Sum absolute main quantities from parameter stock details
                    if (itemData.MultiParamStockDet != null)
                    {
                        foreach (object t in itemData.MultiParamStockDet)
                        {
                            // Only ParamStockDetails elements count toward the sum. Any other
                            // object in the list is ignored.
                            if (t is ParamStockDetails paramStock)
                            {
                                sumOfQty += Math.Abs(paramStock.MainQty);
                            }
                        }
                    }

                    double itemGridQty = Math.Abs(itemData.QtyMainUnit);

                    // 1. Validation: Check if sum matches Grid Qty (Handles equality and decimal precision)
                    if (!CommonFnc.EqualNums(itemGridQty, sumOfQty))
                    {
                        // Reached only when the sum and grid quantity differ beyond EqualNums
                        // tolerance. diff is the sum minus the grid quantity. For example, grid 10
                        // and sum 12 give diff 2, which fails as over-allocation. A sum of 8 gives
                        // -2, which fails only when full allocation is enforced.
                        double diff = sumOfQty - itemGridQty;

                        // Over-allocation check
                        if (diff > 1e-9)
                        {
                            p_ErrMsg = "Parameter combination Quantity can not be more than grid quantity.";
                            return false;
                        }

                        // Under-allocation check (if sum is less than grid qty but enforcement is on)
                        if (diff < 1e-9 && CompSettings.EnforceFullQtyAllocationParam)
                        {
                            // As with serial numbers, a grid quantity below 1e-9 is reported as
                            // consumed, and any other value as generated.
                            if (p_IfProduction)
                            {
                                // Direction check for production (Negative = Consumed, Positive = Generated)
                                p_ErrMsg = itemData.QtyMainUnit < 1e-9
                                    ? "Please allocate full Qty. to Parameter of Item Consumed at S.No - " + itemData.SrNo.ToString()
                                    : "Please allocate full Qty. to Parameter of Item Generated at S.No - " + itemData.SrNo.ToString();
                            }
                            else
                            {
                                p_ErrMsg = "Please allocate full Qty. to Parameters of Item at S.No - " + itemData.SrNo.ToString();
                            }
                            return false;
                        }
                    }
                }
            }

            return true; // All parameter validations passed
        }



        // Update account current balance depending upon flags and return account current balance string to be displayed in the screen label
        public static string updateAccCurBal(AccountDTO p_AccMast, DateTime p_Date, double p_OldAmt, double p_OldAmt1, bool AltCur, string p_CurName, long p_Vchcode, out double p_CurBal, out double p_CurBal1, int p_VchType = 0, int p_TranType = 0)
        {
            p_CurBal = 0.0;
            p_CurBal1 = 0.0;
            string s = "";

            // Returns an empty string when ShowAccCurBal is off or the account is missing or has
            // code 0. The out balances then stay 0.
            if (CompSettings.ShowAccCurBal)
            {
                if (p_AccMast != null && p_AccMast.Code != 0L)
                {
                    // A non-zero branch code for the current user switches to branch-wise closing
                    // balances. Zero uses the company-wide lookup.
                    long branchCode = MasterHelper.getBranchCodeForCurUser();

                    if (AltCur)
                    {
                        double estimatedBal = 0.0;
                        double currentBalance = 0.0;

                        // Resolve closing balance
                        if (branchCode != 0L)
                        {
                            currentBalance = MasterHelper.getAccClosingBalForBranch(
                                p_AccMast.Code, branchCode, p_Date, p_Vchcode, true, false, 0L);
                        }
                        else
                        {
                            currentBalance = MasterHelper.getAccClosingBals(
                                p_AccMast.Code, p_Date, ref estimatedBal, p_Vchcode, false, true);
                        }

                        // In alternate-currency mode, p_OldAmt1 is added to the base balance and
                        // p_OldAmt to the currency balance. In plain mode, p_OldAmt goes to the
                        // base balance.
                        currentBalance += p_OldAmt1;
                        p_CurBal = currentBalance;
                        // The caption starts as "( Cur. Bal. : " followed by the currency symbol
                        // and the amount formatted with debit or credit. The closing bracket is
                        // added only at the end.
                        s = "( Cur. Bal. : " + CompSettings.CurSymbol + " " +
                            currentBalance.formatAmountWithDC(16, CompSettings.CurDecimal, false, true, false);

                        // Check for secondary currency balance
                        if (!string.IsNullOrEmpty(p_CurName))
                        {
                            // The currency name is turned into its master code. The currency
                            // balance is read through the branch-wise or plain lookup, the same
                            // choice used for the base balance.
                            long curCode = MasterHelper.masterName2CodeIfExist(p_CurName, MasterConstants.CUR_MAST);
                            double unused = 0.0;
                            double secondaryBalance = 0.0;

                            if (branchCode != 0L)
                            {
                                secondaryBalance = MasterHelper.getAccClosingBalForBranchAndCur(
                                    p_AccMast.Code, branchCode, curCode, p_Date, ref unused, p_Vchcode, true, 0L);
                            }
                            else
                            {
                                secondaryBalance = MasterHelper.getAccClosingBalForCur(
                                    p_AccMast.Code, curCode, p_Date, ref unused, p_Vchcode, 0L, 0L);
                            }

                            secondaryBalance += p_OldAmt;
                            p_CurBal1 = secondaryBalance;
                            // The currency part is appended after a comma, as the currency name
                            // followed by its amount.
                            s += ",  " + p_CurName + " " + secondaryBalance.formatAmountWithDC(16, CompSettings.CurDecimal, false, true, false);
                        }
                    }
                    else
                    {
                        double estimatedBal = 0.0;
                        double currentBalance = 0.0;

                        if (branchCode != 0L)
                        {
                            currentBalance = MasterHelper.getAccClosingBalForBranch(
                                p_AccMast.Code, branchCode, p_Date, p_Vchcode, true, false, 0L);
                        }
                        else
                        {
                            currentBalance = MasterHelper.getAccClosingBals(
                                p_AccMast.Code, p_Date, ref estimatedBal, p_Vchcode, false, true);
                        }

                        currentBalance += p_OldAmt;
                        p_CurBal = currentBalance;

                        s = "( Cur. Bal. : " + CompSettings.CurSymbol + " " +
                            currentBalance.formatAmountWithDC(16, CompSettings.CurDecimal, false,true, false);
                    }

                    // One closing bracket closes whichever form of caption was built above.
                    s += " )";
                }
                else
                {
                    s = "";
                }
            }

            return s;
        }

        // Update account current balance depending upon flags and return account current balance string to be displayed in the Sub-Account Voucher screen label
        public static string updateSubAccCurBal(AccountDTO p_AccMast, DateTime p_Date, double p_OldAmt, double p_OldAmt1, bool AltCur, string p_CurName, long p_Vchcode, out double p_CurBal, out double p_CurBal1, int p_VchType = 0, int p_TranType = 0)
        {
            p_CurBal = 0.0;
            p_CurBal1 = 0.0;
            string s = "";

            // Instantiate Sub-Ledger Service once
            var service = new SubLedgerService();

            // The sub-ledger service above is created on every call, even when this setting is
            // off.
            if (CompSettings.ShowAccCurBal)
            {
                if (p_AccMast != null && p_AccMast.Code != 0L)
                {
                    long branchCode = MasterHelper.getBranchCodeForCurUser();

                    if (AltCur)
                    {
                        double estimatedBal = 0.0;
                        double currentBalance = 0.0;

                        if (branchCode != 0L)
                        {
                            currentBalance = service.getSubAccClosingBalForBranch(
                                p_AccMast.Code, branchCode, p_Date, p_Vchcode, true, false);
                        }
                        else
                        {
                            currentBalance = service.GetSubAccClosingBals(
                                p_AccMast.Code, p_Date, ref estimatedBal, p_Vchcode, false);
                        }

                        currentBalance += p_OldAmt1;
                        p_CurBal = currentBalance;
                        // Sub-account captions use "=" where account captions use ":". In
                        // alternate-currency mode there is no second currency part and no tax
                        // information.
                        s = "( Cur. Bal. = " + CompSettings.CurSymbol + " " +
                            currentBalance.formatAmountWithDC(16, CompSettings.CurDecimal, false, true, false);
                    }
                    else
                    {
                        double estimatedBal = 0.0;
                        double currentBalance = 0.0;

                        if (branchCode != 0L)
                        {
                            currentBalance = service.getSubAccClosingBalForBranch(
                                p_AccMast.Code, branchCode, p_Date, p_Vchcode, true, false);
                        }
                        else
                        {
                            currentBalance = service.GetSubAccClosingBals(
                                p_AccMast.Code, p_Date, ref estimatedBal, p_Vchcode, false);
                        }

                        currentBalance += p_OldAmt;
                        p_CurBal = currentBalance;

                        // This is the plain sub-account caption. Only this mode goes on to append
                        // TCS and TDS totals.
                        s = "( Cur. Bal. = " + CompSettings.CurSymbol + " " +
                            currentBalance.formatAmountWithDC(16, CompSettings.CurDecimal, false, true, false);

                        // Handle Tax Threshold Info (TCS/TDS)
                        long accGLCode = MasterHelper.masterName2CodeIfExist(p_AccMast.GLName ?? string.Empty, MasterConstants.ACC_MAST);

                        // Resolve ITPAN
                        var tdsService = ServiceRegistry.Resolve<ITDSRepository>();
                        // The PAN lookup uses the account's GL code. A missing repository or a
                        // null answer gives an empty PAN, which is still passed on.
                        string itPan = tdsService?.getITPANForMastercode(accGLCode) ?? string.Empty;

                        // Initialize trackers
                        double totSale, totRcpt;
                        // Both tax helpers take the caption and return it extended, TCS first and
                        // then TDS. The totals and threshold flags they return are not used
                        // further here.
                        bool isTCSThresholdReached;

                        // TCS info
                        s = updateTotalRcptSalesInAccCurLabel(
                            accGLCode, itPan, p_Vchcode, p_Date, s,
                            p_VchType, out totSale, out totRcpt, out isTCSThresholdReached,
                            p_TranType);

                        // TDS info
                        double totPurc, totPymt;
                        bool isTDSThresholdReached;

                        s = updateTotalPymtPurcInAccCurLabel(
                            accGLCode, itPan, p_Vchcode, p_Date, s,
                            p_VchType, out totPurc, out totPymt, out isTDSThresholdReached,
                            p_TranType);
                    }

                    s += " )";
                }
                else
                {
                    s = "";
                }
            }

            return s;
        }


        // Update the label with party's PAN / TIN / GST No
        public static string updatePartyTinInAccCurBalLbl(AccountDTO p_AccMast, string p_lblAccCurBalCaption)
        {
            // 1. Guard clause for Sales Tax reports setting
            if (CompSettings.SalesTaxReports == false)
                return p_lblAccCurBalCaption;

            // 2. Logic to determine Tax Identification Number (TIN / GSTIN)
            var otherServices = new OtherServices();
            // The caption is returned unchanged when sales tax reports are off. Otherwise a
            // bracketed tax-number part is always appended.
            string localCaption = p_lblAccCurBalCaption;
            string tinString = "";
            // Only "VAT" and "GST" pick a number from the account address. Any other tax type, or
            // an account without an address, leaves the number empty.
            string taxType = otherServices.getSalesTaxTypeNo2Str(CompSettings.SalesTaxType);

            if (taxType == "VAT")
            {
                tinString = (p_AccMast != null && p_AccMast.Address != null)
                    ? p_AccMast.Address.TINNo ?? ""
                    : "";
            }
            else if (taxType == "GST")
            {
                tinString = (p_AccMast != null && p_AccMast.Address != null)
                    ? p_AccMast.Address.GSTNo ?? ""
                    : "";
            }

            // 3. Format the caption for display
            if (taxType == "VAT")
            {
                // VAT captions are labelled "TIN", for example: caption + " ( TIN : " + TINNo + "
                // )".
                return localCaption + " ( TIN : " + tinString + " )";
            }
            else
            {
                // Non-VAT captions use the "GSTIN / UIN" label when ApplicableGSTIndia is set.
                // Otherwise the tax type name itself becomes the label, with the possibly empty
                // number after it.
                if (CompSettings.ApplicableGSTIndia)
                    return localCaption + " ( GSTIN / UIN : " + tinString + " )";
                else
                    return localCaption + " ( " + taxType + " : " + tinString + " )";
            }
        }


        // Update the label with Total Receipt and Sale amount
        public static string updateTotalRcptSalesInAccCurLabel(long p_AccCode, string p_ITPAN, long p_Vchcode, DateTime p_VchDate, string p_lblAccCurBalCaption, int p_VchType, out double p_TotSale, out double p_TotRcpt, out bool p_IfTCSEligibiltyFoundInPrevYr, int p_TranType)
        {
            double totalSale = 0.0;
            bool isPrevYr = false;

            p_TotSale = 0.0;
            p_TotRcpt = 0.0;
            // The outputs stay zero and false, and the caption is returned unchanged, unless every
            // condition below holds.
            p_IfTCSEligibiltyFoundInPrevYr = false;

            string s = p_lblAccCurBalCaption;

            // 1. Check TCS Eligibility based on Company Settings and Fiscal Year
            if (CompSettings.TCSReports)
            {
                // Further checks run only when the current financial year passes this year test.
                if (CompSettings.CurFY.Year >= 2020)
                {
                    // Sale-side vouchers (sale, sale return, their challans, sale order and
                    // quotation) qualify only with ShowTCSWarningInSale on. Receipts need
                    // ShowTCSWarningInRcpt.
                    bool req1 = (p_VchType == VoucherConstants.SALE ||
                                 p_VchType == VoucherConstants.SALE_RETURN ||
                                 Controller.Helpers.VchHelper.ifSaleChallan(p_VchType, p_TranType) ||
                                 Controller.Helpers.VchHelper.ifSRChallan(p_VchType, p_TranType) ||
                                 p_VchType == VoucherConstants.SALE_ORDER ||
                                 p_VchType == VoucherConstants.SALE_QUOTATION)
                                 && CompSettings.ShowTCSWarningInSale;

                    bool req2 = (p_VchType == VoucherConstants.RECEIPT) && CompSettings.ShowTCSWarningInRcpt;

                    // 2. Verify if Account is a Party
                    if ((req1 || req2) && MasterHelper.ifParty(p_AccCode))
                    {
                        // Call Service to calculate Total Sale and Rcpt depending on PAN
                        double totalRcptPAN = new TranServices().getTotalSaleAndRcptDependingUponPAN(
                            p_AccCode,
                            p_ITPAN,
                            p_Vchcode,
                            p_VchDate,
                            ref totalSale,
                            ref isPrevYr,
                            false
                        );

                        // The service returns the receipt total directly and fills the sale total
                        // and previous-year flag through ref.
                        p_IfTCSEligibiltyFoundInPrevYr = isPrevYr;

                        string statusInfo;
                        // Labels get a "(P.Y.)" suffix when the totals come from the previous
                        // year.
                        if (isPrevYr)
                        {
                            statusInfo = "Nett. Sale (P.Y.) : " + CommonFnc.FormatNum(totalSale, 16, CompSettings.CurDecimal, true, false);
                            statusInfo += ", Gross Rcpt (P.Y.) : " + CommonFnc.FormatNum(totalRcptPAN, 16, CompSettings.CurDecimal, true, false);
                        }
                        else
                        {
                            statusInfo = "Nett. Sale : " + CommonFnc.FormatNum(totalSale, 16, CompSettings.CurDecimal, true, false);
                            statusInfo += ", Gross Rcpt : " + CommonFnc.FormatNum(totalRcptPAN, 16, CompSettings.CurDecimal, true, false);
                        }

                        // Format based on VchType (14 uses Newline)
                        if (p_VchType == VoucherConstants.RECEIPT)
                            s = s + "\n" + statusInfo;
                        else
                            s = s + ", " + statusInfo;

                        // Assign out parameters
                        p_TotSale = totalSale;
                        // The out totals are set only when the service was called.
                        p_TotRcpt = totalRcptPAN;
                    }
                }
            }

            return s;
        }

        // Update the label with Purchase and Payment amount
        public static string updateTotalPymtPurcInAccCurLabel(long p_AccCode, string p_ITPAN, long p_Vchcode, DateTime p_VchDate, string p_lblAccCurBalCaption, int p_VchType, out double p_TotPurc, out double p_TotPymt, out bool p_IfTDSEligibiltyFoundInPrevYr, int p_TranType)
        {
            bool isPrevYear = false;
            double totalPurc = 0.0;

            p_TotPurc = 0.0;
            p_TotPymt = 0.0;
            p_IfTDSEligibiltyFoundInPrevYr = false;

            // The caption is returned unchanged, with zero totals and a false flag, unless the
            // voucher, settings, year and account checks all pass.
            string s = p_lblAccCurBalCaption;

            // 1. Check if VchType is Purchase or Payment
            // VchType 2, 10, 13, 27, or Purchase / PR Challan
            bool isPurcOrPRC = (p_VchType == VoucherConstants.PURCHASE ||
                                p_VchType == VoucherConstants.PURCHASE_RETURN ||
                                p_VchType == VoucherConstants.PURCHASE_ORDER ||
                                p_VchType == VoucherConstants.PURCHASE_QUOTATION ||
                                Controller.Helpers.VchHelper.ifPurcChallan(p_VchType, p_TranType) ||
                                Controller.Helpers.VchHelper.ifPRChallan(p_VchType, p_TranType)) &&
                               CompSettings.ShowTDSWarningInPurc;

            // Purchase-side vouchers and payments each need their own warning setting on, and both
            // also need TDSReports.
            bool isPymt = (p_VchType == VoucherConstants.PAYMENT) && CompSettings.ShowTDSWarningInPymt;

            // 2. Check Company Settings and Fiscal Year
            if ((isPurcOrPRC || isPymt) && CompSettings.TDSReports)
            {
                if (CompSettings.CurFY.Year >= 2020)
                {
                    // 3. Verify Master is Party and NOT Loan
                    if (MasterHelper.ifPartyLoanWithoutBankOD(p_AccCode))
                    {
                        // 4. Call Service to calculate Total Purc and Pymt depending upon PAN
                        double totalPymtPAN = new TranServices().getTotalPurcAndPymtDependingUponPAN(
                            p_AccCode,
                            p_ITPAN,
                            p_Vchcode,
                            p_VchDate,
                            ref totalPurc,
                            ref isPrevYear,
                            false
                        );
                        // The payment total is returned directly. The purchase total and
                        // previous-year flag come back through ref.
                        p_IfTDSEligibiltyFoundInPrevYr = isPrevYear;

                        // 5. Format info string
                        string statusInfo;
                        if (isPrevYear)
                        {
                            statusInfo = "Nett. Purc (P.Y.): " + CommonFnc.FormatNum(totalPurc, 16, CompSettings.CurDecimal, true, false);
                            statusInfo += ", Gross Pymt : " + CommonFnc.FormatNum(totalPymtPAN, 16, CompSettings.CurDecimal, true, false);
                        }
                        else
                        {
                            statusInfo = "Nett. Purc : " + CommonFnc.FormatNum(totalPurc, 16, CompSettings.CurDecimal, true, false);
                            statusInfo += ", Gross Pymt : " + CommonFnc.FormatNum(totalPymtPAN, 16, CompSettings.CurDecimal, true, false);
                        }

                        // 6. Apply Format based on VchType (19 uses Newline)
                        if (p_VchType == VoucherConstants.PAYMENT)
                            s = s + "\n" + statusInfo;
                        else
                            s = s + ", " + statusInfo;

                        // 7. Assign to out params
                        p_TotPurc = totalPurc;
                        // The out totals are set only when the service was called. Otherwise they
                        // stay zero.
                        p_TotPymt = totalPymtPAN;
                    }
                }
            }

            return s;
        }


        // Update Item current balance depending upon flags and return item current balance string to be displayed in the screen label
        public static string updateItemCurBal(ItemDTO p_ItemMast, long p_MCCode, DateTime p_Date, double p_ItemMrp, long p_Vchcode, out string p_targetCaption, string p_SourceMC = "", long p_TargetMCCode = 0L)
        {
            // The target caption stays empty unless a target mcCode is given and the item is
            // valid.
            p_targetCaption = "";
            string s = "";

            // 1. Check Setting Enabled
            if (CompSettings.ShowItemCurBal == false)
            {
                // With item balances turned off, neither caption is built.
                return "";
            }

            // 2. Validate Item and MC
            if (p_ItemMast != null && p_ItemMast.tmpCode != 0 && p_MCCode != 0L)
            {
                var otherService = new OtherServices();

                // 3. Calculate Source MC Balance
                if (p_ItemMast.DoNotMaintainStkBal == false)
                {
                    double sourceBalAlt = 0.0;
                    // The closing main quantity is returned, and the alternate-unit balance comes
                    // back through ref. Both are read for the source mcCode at the given date,
                    // with p_Vchcode passed through.
                    double sourceMainQty = CommonFnc.GetItemMCClosingBals(p_ItemMast.tmpCode, p_MCCode, p_Date, ref sourceBalAlt, p_Vchcode);

                    string sourcePackUnit = otherService.getPackagingUnitStr(
                        p_ItemMast.tmpCode,
                        sourceMainQty,
                        p_ItemMast.MainUnitName,
                        p_ItemMast.PackingUnitName);

                    // Display Title
                    if (p_TargetMCCode != 0L)
                        s = "( Cur. Stock (Source MC) = " + CommonFnc.FormatNum(sourceMainQty, 16, CompSettings.QtyDecimal, false, false);
                    else
                        s = "( Cur. Stock = " + CommonFnc.FormatNum(sourceMainQty, 16, CompSettings.QtyDecimal, false, false);

                    // The unit name follows the formatted quantity after two spaces. The packing
                    // and alternate-unit parts are appended only when both the company setting and
                    // the item flag are on.
                    s += "  " + p_ItemMast.MainUnitName; // ("  " + MainUnitName)

                    // Packaging
                    if (CompSettings.PackagingUnit && p_ItemMast.PackingUnitReq)
                    {
                        s += " (" + sourcePackUnit + ")";
                    }

                    // Alt Unit
                    if (p_ItemMast.AltUnitReq && CompSettings.AlternateUnit)
                    {
                        s += ",  " + p_ItemMast.AltUnitName + " " +
                             CommonFnc.FormatNum(sourceBalAlt, 16, CompSettings.QtyDecimal, false, false);
                    }
                }
                else
                {
                    s = "";
                }

                // MRP Check
                if (CommonFnc.ifZero(p_ItemMrp) == false && CompSettings.EnableMRPWiseStock)
                {
                    // An MRP part is added only for a non-zero MRP with MRP-wise stock enabled. It
                    // is appended even when no stock text was built.
                    s += " , MRP=" + CommonFnc.FormatNum(p_ItemMrp, 16, CompSettings.CurDecimal, true, false);
                }

                // Close Brace
                if (s != "")
                {
                    // The closing bracket is added only when something was written.
                    s += " )";
                }

                // 4. Calculate Target MC Balance (Comparison Mode)
                if (p_TargetMCCode != 0L)
                {
                    double targetBalAlt = 0.0;
                    // The target mcCode balance is built the same way as the source caption and is
                    // returned through p_targetCaption, separate from the return value.
                    double targetMainQty = CommonFnc.GetItemMCClosingBals(p_ItemMast.tmpCode, p_TargetMCCode, p_Date, ref targetBalAlt, p_Vchcode);

                    string targetPackUnit = otherService.getPackagingUnitStr(
                        p_ItemMast.tmpCode,
                        targetMainQty,
                        p_ItemMast.MainUnitName,
                        p_ItemMast.PackingUnitName);

                    // The target caption always gets the "(Target MC)" title. It has no MRP part,
                    // and its stock part is not skipped for items flagged DoNotMaintainStkBal.
                    p_targetCaption = "( Cur. Stock (Target MC) = " + CommonFnc.FormatNum(targetMainQty, 16, CompSettings.QtyDecimal, false, false);
                    p_targetCaption += "  " + p_ItemMast.MainUnitName;

                    if (CompSettings.PackagingUnit && p_ItemMast.PackingUnitReq)
                    {
                        p_targetCaption += " (" + targetPackUnit + ")";
                    }

                    if (p_ItemMast.AltUnitReq && CompSettings.AlternateUnit)
                    {
                        p_targetCaption += ",  " + p_ItemMast.AltUnitName + " " +
                                           CommonFnc.FormatNum(targetBalAlt, 16, CompSettings.QtyDecimal, false, false);
                    }

                    p_targetCaption += " )";
                }
            }
            else
            {
                s = "";
            }

            return s;
        }


        // Creates info string for Created By & Stamp and Approval Status and Approver / Rejector name and stamp, as per flags, to be displayed in the item page screen label at the bottom
        public static string getCheckListAndApprovalInLabelCaption(ApprovalDetailsDTO p_udtData, bool p_ApprovalInfoReq = true)
        {
            // A null record gives an empty caption.
            if (p_udtData == null)
            {
                return "";
            }

            // 1. Settings Checks
            bool useDateOnly = CompSettings.DateType == 2;
            bool showApprovalSetting = CompSettings.ShowApprovalDet && p_ApprovalInfoReq;
            bool showVchAuditSetting = CompSettings.EnableVchAudit && CompSettings.ShowVchAuditDetails;

            // If all settings are off, return empty immediately
            if (!CompSettings.ShowCheckListDet && !showApprovalSetting && !showVchAuditSetting)
            {
                // Empty when the checklist, approval and audit display settings are all off.
                return "";
            }

            // hasInfo tracks whether a checklist part was written, so the approval part is
            // prefixed with " ;" only after it.
            string resultString = "( ";
            bool hasInfo = false;

            // 2. Checklist Info (Created / Modified)
            if (CompSettings.ShowCheckListDet)
            {
                if (!p_udtData.CreatedBy.BlankStr())
                {
                    resultString += "Created By : " + p_udtData.CreatedBy +
                                    " (" + fmtStamp(p_udtData.CreationTime, useDateOnly) + ")";
                    hasInfo = true;
                }

                if (p_udtData.ModifiedBy.BlankStr() == false)
                {
                    // Modified details are always prefixed with " ; ", even when no Created By
                    // part came before.
                    resultString += " ; Modified By : " + p_udtData.ModifiedBy +
                                    " (" + fmtStamp(p_udtData.ModificationTime, useDateOnly) + ")";
                    hasInfo = true;
                }
            }

            // 3. Approval Status Info
            if (showApprovalSetting)
            {
                if (hasInfo) resultString += " ;";

                // ApprovalStatus 1 = Approved
                if (p_udtData.ApprovalStatus == 1)
                {
                    // With date-only stamps, approved entries always show approver and stamp.
                    // Otherwise, a zero approval time shows just "Approved " with no name.
                    if (useDateOnly)
                    {
                        resultString += " Approved By : " + p_udtData.ApprovedBy +
                                        " (" + fmtStamp(p_udtData.ApprovalTime, true) + ")";
                        hasInfo = true;
                    }
                    else
                    {
                        if (p_udtData.ApprovalTime.ifZeroDate())
                        {
                            resultString += "Approved ";
                        }
                        else
                        {
                            resultString += " Approved By : " + p_udtData.ApprovedBy +
                                            " (" + fmtStamp(p_udtData.ApprovalTime, false) + ")";
                        }
                        hasInfo = true;
                    }
                }
                // 0 = Not Required
                else if (p_udtData.ApprovalStatus == 0)
                {
                    resultString += " Approval Not Required";
                    hasInfo = true;
                }
                // 2 = Rejected or pending approval
                else if (p_udtData.ApprovalStatus == 2)
                {
                    // A status of 2 with a non-zero RejectionStatus shows the rejector and stamp.
                    // Otherwise it shows "To be Approved".
                    if (p_udtData.RejectionStatus != 0)
                    {
                        resultString += " Rejected By :" + p_udtData.RejectedBy +
                                        " (" + fmtStamp(p_udtData.RejectionTime, true) + ")";
                    }
                    else
                    {
                        resultString += " To be Approved";
                    }
                }
            }

            // The caption is closed here, so it always ends with " )" once any setting is on, even
            // when no part was written.
            resultString += " )";
            return resultString;
        }

        // HELPER FUNCTIONS

        private static string fmtStamp(DateTime stamp, bool p_UseDateValue)
        {
            // For date-only stamps the date is formatted from stamp.Date, but the time text is
            // still taken from the full stamp. Both forms end with HH:mm:ss.
            return (p_UseDateValue ? stamp.Date : stamp).formatDate(true) + " " + stamp.ToString("HH:mm:ss");
        }

    }
}
