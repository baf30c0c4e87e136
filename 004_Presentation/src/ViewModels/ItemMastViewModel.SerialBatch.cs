/*
 * Collects an item's opening stock details for serial numbers, batch numbers, broker fields and
 * per-warehouse quantities by showing popups one after another over the item master screen. Each
 * popup is put in CurrentPopupPage, IsPopupOverlayOpen is set, and the page's RequestClose handler
 * records the result and calls ClosePopup. The "Sync" methods then wait in a nested dispatcher
 * loop until that handler sets a completion flag or PopupForceClosed turns true. The other methods
 * return at once and report the close through an onClose callback. The serial and batch loops walk
 * dto.OPStockDetails in order, write the popup results back into each warehouse row, and stop at
 * the first cancel.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Presentation.ViewModels
{
    public partial class ItemMastViewModel : ViewModelBase, IKeyHandler
    {
        // =============================================
        // ParamStockEntries collection helper
        // =============================================

        private void CollectParamStockEntriesFromMCs(ItemDTO dto)
        {
            // A null OPStockDetails leaves both MultiParamStockOpDet and _multiParamStockOpDet as
            // they were, not emptied.
            if (dto.OPStockDetails == null) return;
            // Starts a new list on each call, so calling this twice does not add the same entries
            // twice.
            dto.MultiParamStockOpDet = new List<ParamStockDetails>();
            foreach (var mc in dto.OPStockDetails)
            {
                if (mc.ParamStockEntries != null)
                    dto.MultiParamStockOpDet.AddRange(mc.ParamStockEntries);
            }
            // The view model keeps its own list copy, so later Add or Remove on
            // dto.MultiParamStockOpDet does not change _multiParamStockOpDet.
            _multiParamStockOpDet = new List<ParamStockDetails>(dto.MultiParamStockOpDet);
        }

        // =============================================
        // SerialNo / BatchNo Type Sync Popups
        // =============================================

        /// <summary>
        /// Synchronous popup to choose Serial No Type (Automatic/Manual) via Template C.
        /// Returns true if user confirmed, false if cancelled.
        /// </summary>
        private bool showItemSrNoTypeSync(ItemDTO dto)
        {
            // The two flags are captured by the close handler below: isComplete ends the wait
            // loop, and isConfirmed is the return value.
            bool isComplete = false;
            bool isConfirmed = false;

            var snTypePage = new frmItemSNType();
            // usedForBatch false makes the shared type page work on the serial number setting of
            // the same dto object, which is read back after close.
            snTypePage.SetItemDTO(dto, usedForBatch: false, inputMode: _mode);

            if (snTypePage.ViewModel != null)
            {
                snTypePage.ViewModel.IsPopupMode = true;
                // When an existing item is being modified (_code > 0 with a saved name),
                // renumbering puts back each warehouse's saved serial entries, replacing what the
                // user had edited in this session.
                snTypePage.ViewModel.SerialNumbersRenumbered += (s, e) =>
                {
                    // Restore the serial number entries of each warehouse from the saved item record
                    if (_code > 0 && !string.IsNullOrEmpty(_modifyName))
                    {
                        // The saved record is loaded again by its old name, so a rename in this
                        // session does not affect the lookup.
                        var oldItem = _itemService.getItemByName(_modifyName);
                        if (oldItem != null && oldItem.OPStockDetails != null && dto.OPStockDetails != null)
                        {
                            foreach (var mcStock in dto.OPStockDetails)
                            {
                                // Find the corresponding mcStock in the old item record by name
                                var oldMc = oldItem.OPStockDetails.FirstOrDefault(m => string.Equals(m.MCName, mcStock.MCName, StringComparison.OrdinalIgnoreCase));
                                // A warehouse that has no match in the saved record keeps its
                                // current entries unchanged.
                                if (oldMc != null)
                                {
                                    mcStock.ItemSerialNoEntries = oldMc.ItemSerialNoEntries;
                                }
                            }
                        }
                    }
                };

                // Without a view model no handler is attached, and the wait loop below can then
                // end only through PopupForceClosed.
                snTypePage.ViewModel.RequestClose += (s, e) =>
                {
                    if (snTypePage.IsConfirmed)
                    {
                        // The label is taken from dto.ItemSrNoType after the popup has closed, so
                        // it shows the type the popup wrote into the dto; any value other than
                        // Automatic shows "Manual".
                        SrNoDet = dto.ItemSrNoType == (short)ADa.ItemSNType.Automatic ? "Automatic" : "Manual";
                        isConfirmed = true;
                    }
                    ClosePopup();
                    isComplete = true;
                };
            }

            // The page is shown before the wait starts; setting the overlay flag is what makes it
            // visible.
            CurrentPopupPage = snTypePage;
            IsPopupOverlayOpen = true;

            // Re-entrant loop to keep UI responsive (doesn't freeze)
            while (!isComplete && !PopupForceClosed)
            {
                // Invoke at Background priority runs a nested dispatcher frame that first handles
                // queued input and rendering, so the popup stays usable while this method waits;
                // each pass through the loop processes one round of that work.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            // A forced close leaves isConfirmed false, so the caller treats it the same as a
            // cancel.
            return isConfirmed;
        }

        // =============================================
        // Serial Number Input flow (Template E)
        // =============================================

        /// <summary>
        /// Synchronous per-MC serial number collection.
        /// For each MC with stock between 1 and 30,000: opens FrmItemSNQtyIn (Template E) as main content.
        /// For automatic type, numbering continues from the last serial number of the previous MC.
        /// Returns false if the user cancels a popup or a serial number is repeated.
        /// </summary>
        private bool getItemSerialNumberWiseOpDet(ItemDTO dto)
        {
            bool success = true;

            // With no warehouse rows there is nothing to collect, and this counts as success.
            if (dto.OPStockDetails == null || dto.OPStockDetails.Count == 0)
                return true;

            for (int i = 0; i < dto.OPStockDetails.Count; i++)
            {
                var mcStock = dto.OPStockDetails[i];

                // Warehouse names that do not resolve give code 0, and such rows are skipped
                // without a message.
                long mcCode = MasterHelper.masterName2CodeIfExist(mcStock.MCName, (int)ADa.MasterType.MisParty);
                List<ItemSerialNoDetail> lastSerialNoList = new List<ItemSerialNoDetail>();

                // Quantity has to be from 1 to 30,000 main units. A zero quantity is skipped
                // silently, and above 30,000 the warning branch below runs but the loop goes on
                // with success still true.
                if (mcCode != 0 && mcStock.OPStockMainUnit > 0 && mcStock.OPStockMainUnit <= 30000)
                {
                    bool resetSrNos = false;
                    if (mcStock.ItemSerialNoEntries == null)
                        mcStock.ItemSerialNoEntries = new List<ItemSerialNoDetail>();

                    List<ItemSerialNoDetail> existingSerialNos = new List<ItemSerialNoDetail>();
                    // A row that already has entries is marked for replacement. The entries are
                    // copied into a separate list, so the Clear further down does not empty the
                    // list handed to the popup.
                    if (mcStock.ItemSerialNoEntries.Count > 0)
                    {
                        resetSrNos = true;
                        existingSerialNos.AddRange(mcStock.ItemSerialNoEntries);
                    }

                    // Build serial number input
                    if (dto.ItemSrNoType == (short)ADa.ItemSNType.Automatic)
                    {
                        // Continuity comes from the entries of the row just before. Because the
                        // loop runs in order, these are the entries that were written on the
                        // previous pass, or the old ones when that row was skipped.
                        if (i > 0)
                        {
                            // Continue numbering from previous MC
                            var prevMC = dto.OPStockDetails[i - 1];
                            if (prevMC.ItemSerialNoEntries != null && prevMC.ItemSerialNoEntries.Count > 0)
                            {
                                // Only the last entry is passed. For example, if warehouse A ended
                                // at serial 25, warehouse B's popup receives that one entry to
                                // continue after it.
                                lastSerialNoList.Add(prevMC.ItemSerialNoEntries[prevMC.ItemSerialNoEntries.Count - 1]);
                            }
                        }
                        // i == 0: no last serial number for the first MC
                    }

                    // Unit names, quantities and the amount come from the current warehouse row
                    // and the screen fields. AltCurUnitReq is true only when alternate units are
                    // enabled and the two unit names differ.
                    var srNoInput = new ItemSerialNoInput
                    {
                        AltCurUnitName = SelectedAltUnit ?? "",
                        AltCurUnitReq = CompSettings.AlternateUnit && CommonFunctions.CompareStr(SelectedUnit, SelectedAltUnit, false) != 0,
                        InputMode = _mode,
                        MainCurUnitName = SelectedUnit ?? "",
                        ItemName = Name ?? "",
                        MCName = mcStock.MCName ?? "",
                        ItemAlias = Alias?.Trim() ?? "",
                        MainQty = mcStock.OPStockMainUnit,
                        AltQty = mcStock.OPStockAltUnit,
                        Amount = mcStock.Amount,
                        VchDate = CompSettings.CurFY,
                        tmpMCCode = (int)mcCode,
                        VchType = (short)ADa.VchType.OpeningConfirmation,
                        LastSerialNo = lastSerialNoList
                    };

                    // A conversion factor that does not parse becomes 0.
                    int cfMode = GetCFMode(SelectedConFactType);
                    double.TryParse(ConFactor, out double conFactorVal);
                    srNoInput.CFMode = cfMode;
                    // In Devide mode the factor is inverted, for example ConFactor "4" becomes
                    // 0.25, so the popup always receives a factor to multiply by.
                    srNoInput.ConFactor = cfMode == (int)ADa.CFType.Devide
                        ? CommonFnc.DivideNum(1.0, conFactorVal, -1)
                        : conFactorVal;

                    if (dto.ItemSrNoType == (short)ADa.ItemSNType.Automatic)
                    {
                        srNoInput.AutoNumReq = true;
                        srNoInput.AutoNumVal = dto.ItemAutoSrNum;
                        srNoInput.AutoNumFreq = dto.ItemSrNoFrequency;
                        srNoInput.AutoNumStructure = dto.ItemSrNoStructure ?? "";
                        srNoInput.tmpIGRPCode = MasterHelper.masterName2CodeIfExist(SelectedGroup, (int)ADa.MasterType.ItemGroup);
                    }
                    else
                    {
                        srNoInput.AutoNumReq = false;
                    }

                    // MRP and SalesPrice 
                    double.TryParse(MRP, out double mrpVal);
                    srNoInput.ItemMRP = mrpVal;
                    double.TryParse(SalesPrice, out double salePriceVal);
                    double.TryParse(SaleDisc, out double discVal);
                    // A flat discount takes priority over the compound discount string. For
                    // example, SalesPrice "100" with SaleDisc "5" gives 95, and with no discounts
                    // the price is used unchanged.
                    if (discVal != 0)
                    {
                        srNoInput.SalesPrice = salePriceVal - discVal;
                    }
                    else if (!CommonFnc.blankStr(CompoundSalesDisc))
                    {
                        // A compound discount is turned into a single amount by getDiscAmtFromStr
                        // before it is subtracted.
                        double disc = getDiscAmtFromStr(CompoundSalesDisc);
                        srNoInput.SalesPrice = salePriceVal - disc;
                    }
                    else
                    {
                        srNoInput.SalesPrice = salePriceVal;
                    }

                    // Purchase warranty
                    if (CompSettings.BegFY == CompSettings.CurFY)
                    {
                        // Warranty is only set up when the current financial year is the first
                        // one; in any other year these fields are left at their defaults.
                        srNoInput.WarrantyRequired = CompSettings.MaintainItemSNWarrantyAlso && dto.TrackPurcWarranty;
                        srNoInput.WarrantyMonths = dto.PurcWarrMonth;
                    }

                    if (_mode == (int)ADa.ModeType.Modify)
                    {
                        // In modify mode the popup gets the item's code together with voucher code
                        // 0.
                        srNoInput.tmpVchCode = 0; // Treat as new vch
                        srNoInput.tmpItemCode = _code;
                    }

                    // The popup gets the copy of the existing entries. On confirm, the helper
                    // returns whatever list ItemSerialNoArr holds at that point.
                    srNoInput.ItemSerialNoArr = existingSerialNos;

                    if (dto.ItemSrNoType == (short)ADa.ItemSNType.Manual)
                    {
                        srNoInput.PickFromBarCode = false;
                    }

                    // Run the synchronous popup for this MC
                    if (!getItemSerialNumberDetSync(srNoInput, mcStock, dto, existingSerialNos, out var resultRefs))
                    {
                        // On cancel this row's entries stay as they were, the remaining rows are
                        // not visited, and the duplicate check below is skipped.
                        success = false;
                        break;
                    }

                    // Save results: replace existing entries
                    if (resetSrNos)
                    {
                        // The clear happens only after a confirmed popup, so a cancel never leaves
                        // a row emptied.
                        mcStock.ItemSerialNoEntries.Clear();
                    }
                    if (resultRefs != null && resultRefs.Count > 0)
                    {
                        // Each returned entry is stamped with the item code, the warehouse code
                        // and the opening voucher type before it is stored on the row.
                        long itemCode = MasterHelper.masterName2CodeIfExist(Name, (int)ADa.MasterType.Item);
                        foreach (var r in resultRefs)
                        {
                            r.tmpItemCode = (int)itemCode;
                            r.tmpMCCode = (int)mcCode;
                            r.VchType = (short)ADa.VchType.OpeningConfirmation;
                            mcStock.ItemSerialNoEntries.Add(r);
                        }
                    }
                }
                else if (mcStock.OPStockMainUnit > 30000)
                {
                    // The warning does not stop the loop; this row's entries are left untouched
                    // and the next warehouse is handled.
                    PopupService.Instance.ShowWarning(
                        "Can't Generate Item - Serial No.",
                        $"Item - Serial Numbers can not be generated more than 30,000 for WH - '{mcStock.MCName}'.",
                        null);
                }
            }

            // Cross-check duplicates after all entries collected
            if (success && dto.OPStockDetails != null)
            {
                // Track all serial numbers seen so far: serialNo -> MCName
                var seenSerials = new Dictionary<string, string>();

                foreach (var mcSt in dto.OPStockDetails)
                {
                    if (mcSt.ItemSerialNoEntries == null) continue;

                    foreach (var snDetail in mcSt.ItemSerialNoEntries)
                    {
                        if (string.IsNullOrWhiteSpace(snDetail.SerialNo)) continue;

                        // The first repeat found stops the check and names both warehouses. For
                        // example, "S1" in A and again in B gives one warning that names A and B.
                        if (seenSerials.ContainsKey(snDetail.SerialNo))
                        {
                            var originalMCName = seenSerials[snDetail.SerialNo];
                            PopupService.Instance.ShowWarning(
                                "Can't Generate Item - Serial No.",
                                $"Item - Serial Number '{snDetail.SerialNo}' of Warehouse - '{originalMCName}' is repeated at Warehouse - '{mcSt.MCName}'.",
                                null);
                            success = false;
                            break;
                        }

                        // Blank serial numbers are not recorded, so several empty entries never
                        // count as repeats.
                        seenSerials[snDetail.SerialNo] = mcSt.MCName;
                    }

                    // Leaves the outer loop as well, so only one warning is shown.
                    if (!success) break;
                }
            }

            return success;
        }

        /// <summary>
        /// Single-window sync popup wrapping FrmItemSNQtyIn (Template E RequestClose returns result).
        /// </summary>
        private bool getItemSerialNumberDetSync(ItemSerialNoInput srNoInput, OPMCStockDetail mcStock, ItemDTO dto, List<ItemSerialNoDetail> existingRefs, out List<ItemSerialNoDetail> resultRefs)
        {
            bool isComplete = false;
            bool isConfirmed = false;
            // Stays null unless the popup is confirmed; below it is turned into an empty list, so
            // callers never get null.
            List<ItemSerialNoDetail> popupResult = null;

            // The page is built with the master service repository taken from ServiceRegistry.
            var page = new FrmItemSNQtyIn(ServiceRegistry.Resolve<IMasterServiceRepository>());

            // Use the ViewModel's SetData to populate after page creation
            var viewModel = page.DataContext as ItemSNQtyInViewModel;
            // The grid refresh and column visibility update come after SetData, because the grid
            // is filled from the view model's data.
            if (viewModel != null)
            {
                viewModel.SetData(srNoInput, dto);

                // Update grid from ViewModel after SetData
                page.RefreshGridFromViewModel();
                page.UpdateColumnVisibility();

                // On cancel or forced close, popupResult stays null and isConfirmed stays false.
                viewModel.RequestClose += (s, e) =>
                {
                    if (viewModel.IsConfirmed)
                    {
                        // The result is read from the input object's ItemSerialNoArr at close time
                        // rather than from the view model.
                        popupResult = srNoInput.ItemSerialNoArr;
                        isConfirmed = true;
                    }
                    ClosePopup();
                    isComplete = true;
                };
            }

            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;

            // Same nested dispatcher wait as in the type popup; it ends on close or when
            // PopupForceClosed is set.
            while (!isComplete && !PopupForceClosed)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            // An empty list is returned both for a cancel and for a confirm that came back with no
            // entries; only the return value tells them apart.
            resultRefs = popupResult ?? new List<ItemSerialNoDetail>();
            return isConfirmed;
        }

        /// <summary>
        /// Synchronous popup to choose Batch Number Type (Automatic/Manual) via Template C.
        /// </summary>
        private bool showItemBatchNoTypeSync(ItemDTO dto)
        {
            bool isComplete = false;
            bool isConfirmed = false;

            var snTypePage = new frmItemSNType();
            // usedForBatch true makes the same type page edit the dto's batch number setting
            // instead of the serial number setting.
            snTypePage.SetItemDTO(dto, usedForBatch: true, inputMode: _mode);

            if (snTypePage.ViewModel != null)
            {
                snTypePage.ViewModel.IsPopupMode = true;
                snTypePage.ViewModel.RequestClose += (s, e) =>
                {
                    if (snTypePage.IsConfirmed)
                    {
                        // The label is read from dto.ItemBatchNoType after close, with any
                        // non-Automatic value shown as "Manual".
                        BatchDet = dto.ItemBatchNoType == (short)ADa.ItemBatchNoType.Automatic ? "Automatic" : "Manual";
                        isConfirmed = true;
                    }
                    ClosePopup();
                    isComplete = true;
                };
            }

            CurrentPopupPage = snTypePage;
            IsPopupOverlayOpen = true;

            // Re-entrant loop to keep UI responsive (doesn't freeze)
            while (!isComplete && !PopupForceClosed)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            // Returns false on cancel or on a forced close.
            return isConfirmed;
        }

        // =============================================
        // Batch Number Input flow (Template D)
        // =============================================

        /// <summary>
        /// Synchronous per-MC batch number collection.
        /// For each MC: opens BatchAtItemEntry (Template D) as main content, or generates
        /// automatic batch numbers directly when the batch window is skipped.
        /// Returns false if the user aborts.
        /// </summary>
        private bool getBatchWiseDetSync(ItemDTO dto)
        {
            bool success = true;

            if (dto.OPStockDetails == null || dto.OPStockDetails.Count == 0)
                return true;

            for (int i = 0; i < dto.OPStockDetails.Count; i++)
            {
                var mcStock = dto.OPStockDetails[i];

                long mcCode = MasterHelper.masterName2CodeIfExist(mcStock.MCName, (int)ADa.MasterType.MisParty);
                List<BatchReference> lastBatchNoList = new List<BatchReference>();

                // Unlike the serial flow there is no quantity limit here; only rows whose
                // warehouse name does not resolve are skipped.
                if (mcCode != 0)
                {
                    bool resetBatchNos = false;
                    if (mcStock.PendingBatches == null)
                        mcStock.PendingBatches = new List<BatchReference>();

                    List<BatchReference> existingBatchRefs = new List<BatchReference>();
                    // Existing batches are copied before the row is changed, and they are cleared
                    // only after a confirmed result.
                    if (mcStock.PendingBatches.Count > 0)
                    {
                        resetBatchNos = true;
                        existingBatchRefs.AddRange(mcStock.PendingBatches);
                    }

                    // Build batch input
                    if (dto.ItemBatchNoType == (short)ADa.ItemBatchNoType.Automatic)
                    {
                        // For automatic numbering the last existing batch of this same warehouse
                        // is the seed, not the previous warehouse's batch as in the serial flow.
                        if (mcStock.PendingBatches.Count > 0)
                        {
                            lastBatchNoList.Clear();
                            if (existingBatchRefs.Count > 0)
                            {
                                lastBatchNoList.Add(existingBatchRefs[existingBatchRefs.Count - 1]);
                            }
                            else if (mcStock.PendingBatches.Count > 0)
                            {
                                lastBatchNoList.Add(mcStock.PendingBatches[mcStock.PendingBatches.Count - 1]);
                            }
                        }
                    }

                    // These settings are written onto the warehouse row itself, because the row is
                    // the input object given to the batch popup and to the automatic generator.
                    mcStock.MainCurUnitName = SelectedUnit;
                    mcStock.AltCurUnitName = SelectedAltUnit;
                    mcStock.AltCurUnitReq = CompSettings.AlternateUnit && CommonFunctions.CompareStr(SelectedUnit, SelectedAltUnit, false) != 0;
                    mcStock.InputMode = _mode;
                    mcStock.VchDate = CompSettings.CurFY;
                    mcStock.ItemAlias = Alias?.Trim() ?? "";
                    mcStock.tmpMCCode = mcCode;
                    int cfMode = GetCFMode(SelectedConFactType);
                    double.TryParse(ConFactor, out double conFactorVal);
                    if (cfMode == (int)ADa.CFType.Devide)
                    {
                        CommonFnc.DivideNum(1.0, conFactorVal, -1);
                    }

                    if (dto.ItemBatchNoType == (short)ADa.ItemBatchNoType.Automatic)
                    {
                        mcStock.AutoNumReq = true;
                        // The automatic start number from the dto is cast to long before it is
                        // stored on the row.
                        mcStock.AutoNumVal = (long)dto.ItemAutoBatchNum;
                        mcStock.AutoNumFreq = dto.ItemBatchNoFrequency;
                        mcStock.AutoNumStructure = dto.ItemBatchNoStructure ?? "";
                        mcStock.tmpIGRPCode = MasterHelper.masterName2CodeIfExist(SelectedGroup, (int)ADa.MasterType.ItemGroup);
                        mcStock.ListPrice = dto.SalePrice;
                    }
                    else
                    {
                        mcStock.AutoNumReq = false;
                    }

                    mcStock.BatchSpecifyDate = dto.BatchSpecifyDate;
                    // Expiry days are cast to int before they are stored on the row.
                    mcStock.ExpDays = (int)dto.SavedBatchExpDays;

                    // MRP and SalesPrice
                    double.TryParse(MRP, out double mrpVal);
                    double.TryParse(SalesPrice, out double salePriceVal);
                    mcStock.ItemMRP = mrpVal;
                    mcStock.SalesPrice = salePriceVal;

                    mcStock.LastBatchNo = lastBatchNoList;
                    mcStock.tmpBatchDataEntryMode = (int)ADa.BatchDataEntryMode.None;

                    // The popup gets its own copy of the existing batches, so clearing
                    // PendingBatches later does not affect what it was given.
                    var existingRefs = mcStock.PendingBatches != null
                        ? new List<BatchReference>(mcStock.PendingBatches)
                        : new List<BatchReference>();

                    List<BatchReference> resultRefs;

                    // Skip window for automatic batches when SkipWindowForBatchQtyIn is enabled
                    if (dto.SkipWindowForBatchQtyIn && dto.ItemBatchNoType == (short)ADa.ItemBatchNoType.Automatic)
                    {
                        // When the window is skipped, the batches are made from the row's
                        // quantities and settings with no user step, so this path cannot be
                        // cancelled.
                        var batchInput = new BatchInputData
                        {
                            AutoNumStructure = mcStock.AutoNumStructure,
                            ItemAlias = mcStock.ItemAlias,
                            tmpIGRPCode = mcStock.tmpIGRPCode,
                            tmpMasterCode2 = mcCode,
                            ListPrice = mcStock.ListPrice,
                            Value1 = mcStock.OPStockMainUnit,
                            Value2 = mcStock.OPStockAltUnit,
                            VchDate = mcStock.VchDate
                        };

                        var service = new MasterService();
                        // The generated list is processed by the same save code below as a popup
                        // result.
                        resultRefs = service.getAutoGeneratedItemBatchNumbers(batchInput);
                    }
                    else if (!getItemWiseMultipleBatchSync(mcStock, dto, Name, existingRefs, out resultRefs))
                    {
                        success = false;
                        break;
                    }

                    // Save results
                    if (resetBatchNos)
                    {
                        // The clear is reached only after a result has been produced, so a cancel
                        // leaves the stored batches as they were.
                        mcStock.PendingBatches.Clear();
                    }
                    if (resultRefs != null && resultRefs.Count > 0)
                    {
                        long itemCode = MasterHelper.masterName2CodeIfExist(Name, (int)ADa.MasterType.Item);
                        foreach (var r in resultRefs)
                        {
                            // A single returned batch is stamped with the warehouse's full quantity
                            // and amount. With several batches each keeps its own split.
                            r.MasterCode1 = itemCode;
                            r.MasterCode2 = mcCode;
                            // For example, stock of 50 with an amount of 500 and one returned
                            // batch stores Value1 50 and TotalAmt 500 on that batch.
                            if (resultRefs.Count == 1)
                            {
                                r.Value1 = mcStock.OPStockMainUnit;
                                r.Value2 = mcStock.OPStockAltUnit;
                                r.TotalAmt = mcStock.Amount;
                            }

                            r.VchType = (short)ADa.VchType.OpeningConfirmation;

                            mcStock.PendingBatches.Add(r);
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Shows the batch entry page for one warehouse and blocks in a nested dispatcher loop
        /// until it closes. Returns true with the page's batch references only when the user
        /// confirmed.
        /// </summary>
        private bool getItemWiseMultipleBatchSync(OPMCStockDetail mcStock, ItemDTO dto, string itemName, List<BatchReference> existingRefs, out List<BatchReference> resultRefs)
        {
            bool isComplete = false;
            bool isConfirmed = false;
            List<BatchReference> popupResult = null;

            var page = new BatchAtItemEntry();

            // Populate via ViewModel.SetData (sync)
            var viewModel = page.DataContext as BatchAtItemEntryViewModel;
            if (viewModel != null)
            {
                viewModel.IsPopupMode = true;
                // The view model is given the prepared row, the item name, the opening voucher
                // type, the warehouse code, the copied existing batches and the item code.
                viewModel.SetData(mcStock, itemName, (short)ADa.VchType.OpeningConfirmation, mcStock.tmpMCCode, existingRefs, dto.Code);

                viewModel.RequestClose += (s, e) =>
                {
                    if (viewModel.IsConfirmed)
                    {
                        // Batches are taken from the view model only on confirm; on cancel or
                        // forced close the caller receives an empty list and false.
                        popupResult = viewModel.GetBatchReferences();
                        isConfirmed = true;
                    }
                    ClosePopup();
                    isComplete = true;
                };
            }

            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;

            while (!isComplete && !PopupForceClosed)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            // The result is never null, so the caller's count check is enough.
            resultRefs = popupResult ?? new List<BatchReference>();
            return isConfirmed;
        }

        // =============================================
        // Broker Details popup management
        // =============================================

        private void ShowBrokerDetailsIfNeeded(ItemDTO dto, Action onClose)
        {
            // When brokers are off or brokerage is not kept at item level, no popup is shown and
            // onClose runs at once, so callers always get their callback on this path.
            if (!CompSettings.Brokers || CompSettings.BrokerageLevel != (int)ADa.BrokerLevelType.ItemLevel)
            {
                onClose?.Invoke();
                return;
            }

            var brokerPage = new FrmBrokerDetails();
            // The page is filled from the dto and the current mode before the handlers are
            // attached.
            brokerPage.setDataForItemMast(dto, _mode);

            if (brokerPage.DataContext is FrmBrokerDetailsViewModel vm)
            {
                // RequestClose copies the edited broker data into the dto and the view model
                // fields, then closes the popup and runs onClose.
                vm.RequestClose += (s, e) =>
                {
                    // Retrieve updated data back into ItemDTO
                    brokerPage.getDataForItemMast(dto);
                    // Buffer broker fields into VM fields
                    _brokerAssigned = dto.BrokerAssigned;
                    _brokerName = dto.BrokerName ?? "";
                    _freezeBroker = dto.FreezeBroker;
                    _defaultBrokerage = dto.DefaultBrokerage;
                    _brokerage = dto.Brokerage;
                    _brokerageMode = dto.BrokerageMode;
                    _freezeBrokerage = dto.FreezeBrokerage;
                    ClosePopup();
                    onClose?.Invoke();
                };

                // CloseRequested only closes the popup: nothing is copied back and onClose is not
                // called.
                vm.CloseRequested += (s, e) =>
                {
                    ClosePopup();
                };
            }

            // Returns straight away; the caller goes on only through onClose.
            CurrentPopupPage = brokerPage;
            IsPopupOverlayOpen = true;
        }

        // =============================================
        // MC Opening Stock popup management
        // =============================================

        /// <summary>
        /// Synchronous MC Opening Stock popup using re-entrant WPF message loop.
        /// Keeps UI responsive while blocking the calling method until popup closes.
        /// Returns true if user confirmed or no popup was needed, false if cancelled.
        /// </summary>
        private bool GetMCOpStockDetailsSync(ItemDTO dto)
        {
            // Text that does not parse counts as zero quantity.
            double.TryParse(dto.OPStockInMainUnit, out double mainVal);
            double.TryParse(dto.OPStockInAltUnit, out double altVal);

            bool isSingleMC = MasterHelper.IfSingleMC();
            // Nonzero main or alternate quantity counts as a change. For example, main "10" and
            // alt "0" gives true.
            bool isQtyChanged = !CommonFnc.IfZero(mainVal) || !CommonFnc.IfZero(altVal);
            // isBegFY is true when the current financial year differs from the first one.
            bool isBegFY = CompSettings.CurFY != CompSettings.BegFY;
            int oldMCStockCount = dto.OPStockDetails?.Count ?? 0;

            // Set alt unit ConFactor conversion
            dto.AltUnitReq = false;
            // Alternate unit data is kept only when alternate units are enabled and the unit names
            // differ. Otherwise the main unit is reused with factor 1 in Multiply mode.
            if (CompSettings.AlternateUnit && CommonFunctions.CompareStr(SelectedUnit, SelectedAltUnit, false) != 0)
            {
                dto.AltUnitReq = true;
                dto.AltUnit = SelectedAltUnit;
                dto.OPStockInAltUnit = altVal.ToString();
                int cfMode = GetCFMode(SelectedConFactType);
                dto.ConFactorType = (short)cfMode;
                double.TryParse(ConFactor, out double conFactorVal);
                // The factor is stored inverted in Devide mode, the same as for the serial input.
                dto.ConversionFactor = cfMode == (int)ADa.CFType.Devide
                    ? CommonFnc.DivideNum(1.0, conFactorVal, -1)
                    : conFactorVal;
            }
            else
            {
                dto.AltUnit = SelectedUnit;
                dto.ConversionFactor = 1;
                dto.ConFactorType = (short)ADa.CFType.Multiply;
            }

            // The dto gets the screen's unit, name, code and opening amount before it is passed to
            // the warehouse popup.
            dto.MainUnit = SelectedUnit;
            dto.Name = Name;
            dto.Code = _code;
            dto.OPStockInMainUnit = mainVal.ToString();
            double.TryParse(OpAmount, out double taVal);
            dto.OPAmount = taVal;

            if (!isSingleMC)
            {
                // With several warehouses, the popup opens when a quantity was entered, or when
                // the current year is not the first one and rows already exist. Otherwise nothing
                // changes and the call succeeds.
                if (isQtyChanged || (isBegFY && oldMCStockCount > 0))
                {
                    bool isComplete = false;
                    bool isConfirmed = false;

                    var page = new MCOpStock();
                    var vm = page.DataContext as MCOpStockViewModel;
                    if (vm != null)
                    {
                        vm.IsPopupMode = true;
                        vm.SetItemDTO(dto);

                        vm.RequestClose += (s, e) =>
                        {
                            if (vm.IsConfirmed)
                            {
                                // On confirm a copy of the rows written by the popup is kept in
                                // _opStockDetails.
                                _opStockDetails = dto.OPStockDetails != null
                                    ? new List<OPMCStockDetail>(dto.OPStockDetails)
                                    : new List<OPMCStockDetail>();
                                isConfirmed = true;
                            }
                            ClosePopup();
                            isComplete = true;
                        };
                    }

                    CurrentPopupPage = page;
                    IsPopupOverlayOpen = true;

                    while (!isComplete && !PopupForceClosed)
                    {
                        System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
                    }

                    // False on cancel or forced close; dto.OPStockDetails may still hold whatever
                    // the popup wrote into it.
                    return isConfirmed;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // Single MC: rebuild opening details in the beginning financial year
                if (CompSettings.CurFY == CompSettings.BegFY)
                {
                    // The first row's sub-lists are saved before the list is replaced, so the
                    // rebuilt row keeps them.
                    var paramArr = dto.OPStockDetails?.FirstOrDefault()?.ParamStockEntries;
                    var srNoArr = dto.OPStockDetails?.FirstOrDefault()?.ItemSerialNoEntries;
                    var batchArr = dto.OPStockDetails?.FirstOrDefault()?.PendingBatches;
                    var multiMrpArr = dto.OPStockDetails?.FirstOrDefault()?.MRPOpStockDet;
                    // In the first year the rows are always rebuilt; with zero quantity the list
                    // is left empty.
                    dto.OPStockDetails = new List<OPMCStockDetail>();
                    if (isQtyChanged)
                    {
                        string name = MasterHelper.masterCode2NameIfExist(201L);
                        // The single row uses the fixed code 201L and its name. When no alternate
                        // unit is kept, its alternate quantity equals the main quantity.
                        dto.OPStockDetails.Add(new OPMCStockDetail
                        {
                            SrNo = 1,
                            MCName = name,
                            tmpMCCode = 201L,
                            OPStockMainUnit = mainVal,
                            OPStockAltUnit = dto.AltUnitReq ? altVal : mainVal,
                            Amount = dto.OPAmount,
                            ParamStockEntries = paramArr,
                            ItemSerialNoEntries = srNoArr,
                            PendingBatches = batchArr,
                            MRPOpStockDet = multiMrpArr
                        });
                    }
                }
                // In the single-warehouse case no dialog can be cancelled, so this path always
                // succeeds; outside the first year the rows are not changed.
                return true;
            }
        }

        /// <summary>
        /// MC Opening Stock popup that calls back when closed instead of blocking.
        /// </summary>
        private void ShowMCOpStockPopupIfNeeded(ItemDTO dto, Action onClose)
        {
            // Same decision as the blocking version, but the dto's unit fields and opening amount
            // are not set here, so dto.AltUnitReq is used as it already stands.
            double.TryParse(dto.OPStockInMainUnit, out double mainVal);
            double.TryParse(dto.OPStockInAltUnit, out double altVal);

            bool isSingleMC = MasterHelper.IfSingleMC();
            bool isQtyChanged = !CommonFnc.IfZero(mainVal) || !CommonFnc.IfZero(altVal);
            bool isBegFY = CompSettings.CurFY != CompSettings.BegFY;
            int oldMCStockCount = dto.OPStockDetails?.Count ?? 0;

            // With several warehouses the method either shows the popup and returns, or calls
            // onClose at once.
            if (!isSingleMC)
            {
                if (isQtyChanged || (isBegFY && oldMCStockCount > 0))
                {
                    var page = new MCOpStock();
                    var vm = page.DataContext as MCOpStockViewModel;
                    if (vm != null)
                    {
                        vm.IsPopupMode = true;
                        vm.SetItemDTO(dto);

                        vm.RequestClose += (s, e) =>
                        {
                            if (vm.IsConfirmed)
                            {
                                // On confirm the rows are copied into _opStockDetails; in both
                                // cases the popup then closes and onClose runs.
                                _opStockDetails = dto.OPStockDetails != null
                                    ? new List<OPMCStockDetail>(dto.OPStockDetails)
                                    : new List<OPMCStockDetail>();
                            }
                            ClosePopup();
                            onClose?.Invoke();
                        };
                    }

                    CurrentPopupPage = page;
                    IsPopupOverlayOpen = true;
                    return;
                }

                // No popup was needed, so the callback runs at once.
                onClose?.Invoke();
                return;
            }

            // Single MC: rebuild opening details in the beginning financial year
            if (CompSettings.CurFY == CompSettings.BegFY)
            {
                // The first row's sub-lists are saved before the list is replaced, in the same way
                // as the blocking version.
                var paramArr = dto.OPStockDetails?.FirstOrDefault()?.ParamStockEntries;
                var srNoArr = dto.OPStockDetails?.FirstOrDefault()?.ItemSerialNoEntries;
                var batchArr = dto.OPStockDetails?.FirstOrDefault()?.PendingBatches;
                // Like the synchronous version, this rebuild carries MRPOpStockDet over to the
                // new row.
                var multiMrpArr = dto.OPStockDetails?.FirstOrDefault()?.MRPOpStockDet;
                // With zero quantity the list stays empty after this.
                dto.OPStockDetails = new List<OPMCStockDetail>();
                if (isQtyChanged)
                {
                    string name = MasterHelper.masterCode2NameIfExist(201L);
                    dto.OPStockDetails.Add(new OPMCStockDetail
                    {
                        SrNo = 1,
                        MCName = name,
                        tmpMCCode = 201L,
                        OPStockMainUnit = mainVal,
                        OPStockAltUnit = dto.AltUnitReq ? altVal : mainVal,
                        Amount = dto.OPAmount,
                        ParamStockEntries = paramArr,
                        ItemSerialNoEntries = srNoArr,
                        PendingBatches = batchArr,
                        MRPOpStockDet = multiMrpArr
                    });
                }
            }

            // Runs whether or not the rows were rebuilt.
            onClose?.Invoke();
        }

    }
}
