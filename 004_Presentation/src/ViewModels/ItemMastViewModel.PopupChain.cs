/*
 * Drives the popups that gather an item's extra details: MRP-wise, multi-parameter and batch
 * opening stock, notes, multiple aliases, multiple prices and date-wise prices. Each Show method
 * either calls onClose at once, when its company setting or item flag is off, or puts a page in
 * the shared overlay through CurrentPopupPage and IsPopupOverlayOpen. A caller chains steps by
 * passing the next step as onClose, and each close handler calls ClosePopup before onClose so only
 * one page is open at a time. The per-MC methods walk dto.OPStockDetails with a self-calling
 * closure, opening one popup per stock row. The two Sync variants instead block by pumping the
 * dispatcher until their popup closes or PopupForceClosed is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Controller.DTOs;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public partial class ItemMastViewModel : ViewModelBase, Presentation.Services.IKeyHandler
    {
        /// <summary>
        /// Opens one MRP-wise opening stock popup per MC stock row, in list order, and calls
        /// onClose after the last row. The chain starts only when the company setting, the item's
        /// own flag and a nonzero opening stock all hold. Each close handler advances the shared
        /// index and calls the closure again. If the user cancels any popup, that popup is closed
        /// and the chain ends there without calling onClose.
        /// </summary>
        private void ShowMrpWiseStockPopupIfNeeded(ItemDTO dto, Action onClose)
        {
            bool enableMRPWiseStock = Controller.Constants.CompSettings.EnableMRPWiseStock;
            // A failed parse leaves 0, so a blank or non-numeric opening stock counts as zero and
            // no popup is shown.
            double.TryParse(dto.OPStockInMainUnit, out double opStockInMainUnit);
            bool enableMRPWiseDet = dto.EnableMRPWiseStock;

            bool shouldShowMRPPopup = enableMRPWiseStock
                && opStockInMainUnit != 0
                && enableMRPWiseDet;

            // When the item flag is off, stale MRP lines are removed from every MC row. When only
            // the company setting or a zero stock blocks the popup, existing lines are left
            // untouched.
            if (!shouldShowMRPPopup)
            {
                // If MRP wise det disabled, clear MRP data
                if (!enableMRPWiseDet && dto.OPStockDetails != null)
                {
                    foreach (var mcStock in dto.OPStockDetails)
                        mcStock.MRPOpStockDet = null;
                }
                onClose?.Invoke();
                return;
            }

            // A null list is treated like an empty one. With no rows there is nothing to ask, so
            // the chain ends at once.
            var mcStockDetails = dto.OPStockDetails ?? new List<OPMCStockDetail>();
            if (mcStockDetails.Count == 0)
            {
                onClose?.Invoke();
                return;
            }

            int currentMCIndex = 0;
            // The delegate is set to null first so that the lambda can call itself. currentMCIndex
            // is captured by the closure and shared by every step of the chain.
            Action showNextMCPopup = null;
            showNextMCPopup = () =>
            {
                // This is the end of the chain: once the index passes the last row, onClose runs.
                if (currentMCIndex >= mcStockDetails.Count)
                {
                    onClose?.Invoke();
                    return;
                }

                var mcStock = mcStockDetails[currentMCIndex];

                // Resolve MC name to code
                long tmpMCCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(mcStock.MCName, MasterConstants.MC_MAST);
                // The resolved code is stored on the row because GetDefaultMRPWiseStockDet reads
                // it back when it builds a default line.
                mcStock.tmpMCCode = tmpMCCode;

                // A row whose MC name does not resolve (code 0), or that has no opening stock,
                // gets no popup. A zero-stock row also loses its MRP lines. Skipping recurses
                // straight to the next row.
                if (tmpMCCode == 0 || mcStock.OPStockMainUnit == 0)
                {
                    if (mcStock.OPStockMainUnit == 0)
                        mcStock.MRPOpStockDet = null;
                    currentMCIndex++;
                    showNextMCPopup();
                    return;
                }

                var mrpStockArr = mcStock.MRPOpStockDet ?? new List<MRPDetails>();

                // With no lines yet, one default line carries the whole MC stock. With exactly one
                // line, that line is forced to match the row's quantity and amount: if the MC
                // stock changed from 10 to 12, the line becomes 12. With two or more lines, the
                // split is left as the user made it.
                if (mrpStockArr.Count == 0)
                {
                    mrpStockArr = GetDefaultMRPWiseStockDet(mcStock);
                }
                else if (mrpStockArr.Count == 1)
                {
                    if (mrpStockArr[0].QtyInMainUnit != mcStock.OPStockMainUnit ||
                        mrpStockArr[0].Amount != mcStock.Amount)
                    {
                        mrpStockArr[0].QtyInMainUnit = mcStock.OPStockMainUnit;
                        mrpStockArr[0].QtyInAltUnit = mcStock.OPStockAltUnit;
                        mrpStockArr[0].Amount = mcStock.Amount;
                    }
                }

                // mrpInput holds the list by reference. On confirm, mrpInput.MRPStockArr is what
                // is written back to the row.
                var mrpInput = new MrpDetInput
                {
                    ItemName = Name,
                    MCName = mcStock.MCName,
                    OpQtyInMainUnit = mcStock.OPStockMainUnit,
                    OpQtyInAltUnit = mcStock.OPStockAltUnit,
                    OpAmount = mcStock.Amount,
                    MainCurUnitName = SelectedUnit,
                    AltCurUnitName = SelectedAltUnit,
                    AltCurUnitReq = Controller.Constants.CompSettings.AlternateUnit
                                    && !string.Equals(SelectedUnit, SelectedAltUnit, StringComparison.OrdinalIgnoreCase),
                    ConFactor = GetCFMode(SelectedConFactType) == 2 ? Controller.Helpers.CommonFnc.DivideNum(1, GetConFactor(), -1) : GetConFactor(),
                    CFMode = GetCFMode(SelectedConFactType),
                    InputMode = _mode,
                    RecType = 6, // Closing stock
                    tmpMCCode = tmpMCCode,
                    tmpItemCode = _code,
                    MRPStockArr = mrpStockArr
                };

                var mrpPage = new MrpWiseStockPage();
                if (mrpPage.DataContext is MrpWiseStockViewModel vm)
                {
                    vm.IsPopupMode = true;
                    vm.SetData(mrpInput);
                    // The handler closes this page before building the next row's page, so the
                    // overlay always holds the current row's popup.
                    vm.RequestClose += (s, e) =>
                    {
                        if (vm.IsConfirmed)
                        {
                            // Only a confirmed popup replaces the row's MRP lines. A default or
                            // synced list built above is otherwise not stored on the row.
                            mcStock.MRPOpStockDet = mrpInput.MRPStockArr;
                        }
                        else
                        {
                            // On cancel the index is not advanced and onClose is not called, so
                            // the rest of the chain does not run.
                            ClosePopup();
                            return;
                        }

                        ClosePopup();
                        currentMCIndex++;
                        showNextMCPopup();
                    };
                }

                // These two properties are all that opening a popup takes here. The view shows
                // whatever CurrentPopupPage holds while the overlay flag is true.
                CurrentPopupPage = mrpPage;
                IsPopupOverlayOpen = true;
            };

            showNextMCPopup();
        }

        /// <summary>
        /// Synchronous version of ShowMrpWiseStockPopupIfNeeded.
        /// Blocks until all MRP stock popups have been confirmed (or cancelled).
        /// Returns false if user cancels.
        /// </summary>
        private bool GetMRPWiseDetSync(ItemDTO dto)
        {
            // Unlike the chained version, this method checks no company or item setting and clears
            // no lines; the caller decides whether it runs. An empty list returns true because
            // there is nothing to cancel.
            var mcStockDetails = dto.OPStockDetails ?? new List<OPMCStockDetail>();
            if (mcStockDetails.Count == 0) return true;

            for (int i = 0; i < mcStockDetails.Count; i++)
            {
                var mcStock = mcStockDetails[i];

                long tmpMCCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(mcStock.MCName, MasterConstants.MC_MAST);
                mcStock.tmpMCCode = tmpMCCode;

                // The skip rules are the same as in the chained version. A skipped row does not
                // count as a cancel.
                if (tmpMCCode == 0 || mcStock.OPStockMainUnit == 0)
                {
                    if (mcStock.OPStockMainUnit == 0)
                        mcStock.MRPOpStockDet = null;
                    continue;
                }

                var mrpStockArr = mcStock.MRPOpStockDet ?? new List<MRPDetails>();

                if (mrpStockArr.Count == 0)
                {
                    mrpStockArr = GetDefaultMRPWiseStockDet(mcStock);
                }
                else if (mrpStockArr.Count == 1)
                {
                    if (mrpStockArr[0].QtyInMainUnit != mcStock.OPStockMainUnit ||
                        mrpStockArr[0].Amount != mcStock.Amount)
                    {
                        mrpStockArr[0].QtyInMainUnit = mcStock.OPStockMainUnit;
                        mrpStockArr[0].QtyInAltUnit = mcStock.OPStockAltUnit;
                        mrpStockArr[0].Amount = mcStock.Amount;
                    }
                }

                // An alternate unit is only asked for when the company allows it and CompareStr
                // reports the two unit names as different.
                bool altUnitReq = Controller.Constants.CompSettings.AlternateUnit
                                  && CommonFunctions.CompareStr(SelectedUnit, SelectedAltUnit, false) != 0;
                int cfMode = GetCFMode(SelectedConFactType);
                double cfVal = GetConFactor();
                // In mode 2 the entered factor runs the other way, so it is inverted before use.
                // For example, an entered 12 becomes 1/12 ≈ 0.0833. The chained version applies
                // the same inversion.
                double conFactor = cfMode == 2 ? Controller.Helpers.CommonFnc.DivideNum(1, cfVal, -1) : cfVal;

                var mrpInput = new MrpDetInput
                {
                    ItemName = Name,
                    MCName = mcStock.MCName,
                    OpQtyInMainUnit = mcStock.OPStockMainUnit,
                    OpQtyInAltUnit = mcStock.OPStockAltUnit,
                    OpAmount = mcStock.Amount,
                    MainCurUnitName = SelectedUnit,
                    AltCurUnitName = SelectedAltUnit,
                    AltCurUnitReq = altUnitReq,
                    ConFactor = conFactor,
                    CFMode = cfMode,
                    InputMode = _mode,
                    RecType = 6, // Closing stock
                    tmpMCCode = tmpMCCode,
                    tmpItemCode = (long)_code,
                    MRPStockArr = mrpStockArr
                };

                // Both flags are captured by the close handler. isComplete ends the wait below,
                // and isConfirmed records the answer for this row.
                bool isComplete = false;
                bool isConfirmed = false;

                var mrpPage = new MrpWiseStockPage();
                if (mrpPage.DataContext is MrpWiseStockViewModel vm)
                {
                    vm.IsPopupMode = true;
                    vm.SetData(mrpInput);
                    vm.RequestClose += (s, e) =>
                    {
                        if (vm.IsConfirmed)
                        {
                            mcStock.MRPOpStockDet = mrpInput.MRPStockArr;
                            isConfirmed = true;
                        }
                        ClosePopup();
                        isComplete = true;
                    };
                }

                CurrentPopupPage = mrpPage;
                IsPopupOverlayOpen = true;

                // This is a nested message loop. Each empty Invoke at Background priority lets the
                // dispatcher first process pending input and rendering, so the popup stays usable
                // while this method waits. The loop also exits when PopupForceClosed is set;
                // isConfirmed is then still false, and the method returns false.
                while (!isComplete && !PopupForceClosed)
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() => { }));

                // The first unconfirmed row stops the loop, so later rows are never shown. Rows
                // already confirmed keep their new MRP lines.
                if (!isConfirmed)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the single default MRP line for an MC row from the item's MRP and SalesPrice
        /// text. The line uses the row's quantities and amount and RecType 6. The row's long
        /// tmpMCCode is narrowed to int.
        /// </summary>
        private List<MRPDetails> GetDefaultMRPWiseStockDet(OPMCStockDetail mcStock)
        {
            // Unparsable or blank text leaves 0, which triggers the fallbacks below.
            double.TryParse(MRP, out double mrp);
            double.TryParse(SalesPrice, out double salesPrice);

            // Each price falls back to the other when it is zero. MRP "0" with sale "95" gives MRP
            // 95 and sale 95. MRP "120" with a blank sale gives 120 and 120. If both are zero,
            // both stay 0.
            double defaultMRP = mrp;
            if (Controller.Helpers.CommonFnc.IfZero(mrp) && Controller.Helpers.CommonFnc.ifNotZero(salesPrice))
                defaultMRP = salesPrice;

            double defaultSalesPrice = salesPrice;
            // This test uses the parsed salesPrice but copies defaultMRP, which may already hold
            // the sales-price fallback.
            if (Controller.Helpers.CommonFnc.IfZero(salesPrice))
                defaultSalesPrice = defaultMRP;

            return new List<MRPDetails>
            {
                new MRPDetails
                {
                    SrNo = 1,
                    ItemMRP = defaultMRP,
                    SalesPrice = defaultSalesPrice,
                    QtyInMainUnit = mcStock.OPStockMainUnit,
                    QtyInAltUnit = mcStock.OPStockAltUnit,
                    Amount = mcStock.Amount,
                    RecType = 6,
                    MCName = mcStock.MCName,
                    tmpMCCode = (int)mcStock.tmpMCCode,
                    ItemName = Name,
                    tmpItemCode = _code
                }
            };
        }

        /// <summary>
        /// A missing, non-numeric or zero factor becomes 1. This keeps the 1/cf inversion in mode 2
        /// away from a zero divisor, and a factor of 1 leaves quantities unchanged. For example,
        /// "2.5" gives 2.5 and "" gives 1.
        /// </summary>
        private double GetConFactor()
        {
            double.TryParse(ConFactor, out double cf);
            return cf != 0 ? cf : 1;
        }

        /// <summary>
        /// Returns 2 when the selected factor type reads the opposite way from alt/main, and 1
        /// otherwise. With main "Box" and alt "Pcs", the expected text is "Pcs/Box": type "Pcs/Box"
        /// gives 1 and "Box/Pcs" gives 2. A blank type, or units that CompareStr treats as equal,
        /// give 1.
        /// </summary>
        private int GetCFMode(string conFactType)
        {
            if (string.IsNullOrEmpty(conFactType)) return 1;
            if (CommonFunctions.CompareStr(SelectedUnit, SelectedAltUnit, false) != 0)
            {
                string expected = SelectedAltUnit + "/" + SelectedUnit;
                return CommonFunctions.CompareStr(conFactType, expected, false) == 0 ? 1 : 2;
            }
            return 1;
        }

        /// <summary>
        /// Parse a discount string such as "70.00 + 50.00 + 20.00" and return the total amount.
        /// </summary>
        private double getDiscAmtFromStr(string discStr)
        {
            // Blank input returns 0 before any splitting.
            if (Controller.Helpers.CommonFnc.blankStr(discStr)) return 0;

            double discAmt = 0;
            string[] parts = discStr.Split('+');
            foreach (string part in parts)
            {
                // Pieces that do not parse are skipped rather than rejected. "10 + abc + 5" gives
                // 15, and a lone "+" gives 0.
                if (double.TryParse(part.Trim(), out double val))
                    discAmt += val;
            }
            return discAmt;
        }

        /// <summary>
        /// Uses the same chained pattern for multi-parameter opening stock, one popup per MC row.
        /// Every close advances, with no confirm check. After the last row,
        /// CollectParamStockEntriesFromMCs runs on dto and then onClose.
        /// </summary>
        private void ShowMultiParamStockPopupIfNeeded(ItemDTO dto, Action onClose)
        {
            bool enableMultiParamStock = Controller.Constants.CompSettings.EnableMultiParamStock;
            double.TryParse(dto.OPStockInMainUnit, out double opStockInMainUnit);
            bool isParameterEnabled = IsParameterEnabled;
            bool opStockNotZero = opStockInMainUnit != 0;
            // A financial year other than the first one lets existing parameter rows bring up the
            // popup even when the opening stock is zero.
            bool isNewFY = Controller.Constants.CompSettings.CurFY != Controller.Constants.CompSettings.BegFY;
            bool hasExistingParamData = _multiParamStockOpDet.Count > 0;

            bool shouldShowMultiParamPopup = enableMultiParamStock
                && isParameterEnabled
                && (opStockNotZero || (isNewFY && hasExistingParamData));

            if (!shouldShowMultiParamPopup)
            {
                // Only turning off the item's parameter flag discards the collected rows. The
                // other reasons to skip keep them.
                if (!isParameterEnabled)
                    _multiParamStockOpDet.Clear();

                onClose?.Invoke();
                return;
            }

            var mcStockDetails = dto.OPStockDetails ?? new List<OPMCStockDetail>();
            if (mcStockDetails.Count == 0)
            {
                onClose?.Invoke();
                return;
            }

            int currentMCIndex = 0;
            Action showNextMCPopup = null;
            showNextMCPopup = () =>
            {
                if (currentMCIndex >= mcStockDetails.Count)
                {
                    // All MC popups done
                    CollectParamStockEntriesFromMCs(dto);
                    onClose?.Invoke();
                    return;
                }

                var mcStock = mcStockDetails[currentMCIndex];
                // Unlike the MRP chain, this method does not store the resolved code on the row.
                // The skip rule is the same.
                long tmpMCCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(mcStock.MCName, MasterConstants.MC_MAST);

                if (tmpMCCode == 0 || mcStock.OPStockMainUnit == 0)
                {
                    currentMCIndex++;
                    showNextMCPopup();
                    return;
                }

                // These fields give the popup the item's current units, prices mode, alias, group
                // and date, all carried on the row itself.
                mcStock.MainCurUnitName = SelectedUnit;
                mcStock.AltCurUnitName = SelectedAltUnit;
                mcStock.AltCurUnitReq = Controller.Constants.CompSettings.AlternateUnit
                                        && !string.IsNullOrEmpty(SelectedAltUnit)
                                        && !string.Equals(SelectedUnit, SelectedAltUnit, StringComparison.OrdinalIgnoreCase);
                mcStock.DefaultPricesAppliedOnSales = DefaultPricesAppliedOnSales;
                mcStock.ItemAlias = Alias ?? "";
                mcStock.tmpIGRPCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(SelectedGroup, MasterConstants.IGRP_MAST);
                mcStock.VchDate = Controller.Constants.CompSettings.CurFY;

                int cfMode = GetCFMode(SelectedConFactType);
                double cfVal = GetConFactor();
                // The factor is inverted in mode 2, as in the MRP popups.
                mcStock.ConFactor = cfMode == 2 ? Controller.Helpers.CommonFnc.DivideNum(1, cfVal, -1) : cfVal;
                mcStock.CFMode = cfMode;

                var multiPage = new FrmMultiStockParamInput();
                if (multiPage.DataContext is MultiStockParamInputViewModel vm)
                {
                    vm.IsPopupMode = true;

                    double.TryParse(MRP, out double mrp);
                    double.TryParse(SalesPrice, out double salesPrice);

                    // The parameter entries already held by every other MC row are passed to the
                    // popup, so it can see what those rows contain. The current row is excluded,
                    // and rows with null or empty entries add nothing.
                    var tmpStkParamDet = new List<List<ParamStockDetails>>();
                    for (int i = 0; i < mcStockDetails.Count; i++)
                    {
                        if (i != currentMCIndex)
                        {
                            var prevMC = mcStockDetails[i];
                            if (prevMC.ParamStockEntries != null && prevMC.ParamStockEntries.Count > 0)
                                tmpStkParamDet.Add(prevMC.ParamStockEntries);
                        }
                    }
                    vm.SetTmpItemMastArr(tmpStkParamDet);

                    vm.SetData(mcStock, Name, 1, tmpMCCode, IsBCNEnabled, null, false, false, true, mrp, salesPrice);
                    // Every close advances. Whatever the popup left on the row is kept.
                    vm.RequestClose += (s, e) =>
                    {
                        ClosePopup();
                        currentMCIndex++;
                        showNextMCPopup();
                    };
                }

                CurrentPopupPage = multiPage;
                IsPopupOverlayOpen = true;
            };

            showNextMCPopup();
        }

        /// <summary>
        /// Distribute the flat param stock entries list back to each OPMCStockDetail
        /// based on MCCode in the param stock entries.
        /// </summary>
        private void DistributeParamStockEntriesToMCs(ItemDTO dto)
        {
            // Works in the reverse direction: it splits the flat _multiParamStockOpDet list back
            // onto the MC rows by code. Nothing happens when either list is null or the entry list
            // is empty.
            if (_multiParamStockOpDet == null || _multiParamStockOpDet.Count == 0)
                return;
            if (dto.OPStockDetails == null)
                return;

            // Assign tmpMCCode to OPMCStockDetails if not already set
            foreach (var mcStock in dto.OPStockDetails)
            {
                // Codes are resolved only for rows that lack one, so a code already set on a row
                // is kept.
                if (mcStock.tmpMCCode == 0 && !string.IsNullOrEmpty(mcStock.MCName))
                    mcStock.tmpMCCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(mcStock.MCName, MasterConstants.MC_MAST);
            }

            // Group param stock entries by MCCode and assign to matching OPMCStockDetail
            var groupedByMC = _multiParamStockOpDet.GroupBy(p => p.MCCode);
            // For example, take entries with MCCode 3, 3 and 7 and rows coded 3 and 5. Row 3 gets
            // both code-3 entries, row 5 keeps what it had, and the code-7 entries go to no row.
            // When two rows share a code, only the first one receives the group.
            foreach (var grp in groupedByMC)
            {
                long mcCode = grp.Key;
                var entriesForMC = grp.ToList();

                var matchingMC = dto.OPStockDetails.FirstOrDefault(mc => mc.tmpMCCode == mcCode);
                if (matchingMC != null)
                {
                    // The row's list is replaced, not merged.
                    matchingMC.ParamStockEntries = entriesForMC;
                }
            }
        }

        /// <summary>
        /// Show Notes popup (FrmNotes).
        /// After popup closes, save notes to masterNotes variable.
        /// </summary>
        private void ShowNotes(ItemDTO dto, Action onClose)
        {
            // ClosePopup runs before onClose, so the next step can open its own page.
            var notesView = new FrmNotes(_mode, Name);
            if (notesView.DataContext is FrmNotesViewModel vm)
            {
                vm.IsPopupMode = true;
                vm.MaxCharPerLine = Controller.Constants.CompSettings.MaxCharForItemMastNotes;
                vm.SetItemDTO(dto);
                vm.RequestClose += (s, e) =>
                {
                    // Whatever dto.MasterNotes holds when the popup closes is taken, with no
                    // confirm check.
                    _masterNotes = dto.MasterNotes;
                    ClosePopup();
                    onClose?.Invoke();
                };
            }

            CurrentPopupPage = notesView;
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Synchronous version of ShowNotes.
        /// Blocks until notes popup has been closed.
        /// </summary>
        private void showNotesSync(ItemDTO dto)
        {
            var notesView = new FrmNotes(_mode, Name);
            bool isComplete = false;

            if (notesView.DataContext is FrmNotesViewModel vm)
            {
                vm.IsPopupMode = true;
                vm.MaxCharPerLine = Controller.Constants.CompSettings.MaxCharForItemMastNotes;
                vm.SetItemDTO(dto);
                vm.RequestClose += (s, e) =>
                {
                    _masterNotes = dto.MasterNotes;
                    ClosePopup();
                    isComplete = true;
                };
            }

            CurrentPopupPage = notesView;
            IsPopupOverlayOpen = true;

            // This uses the same wait loop as the MRP sync version. A forced close only ends the
            // wait; the notes are not copied.
            while (!isComplete && !PopupForceClosed)
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() => { }));
        }

        /// <summary>
        /// Show Batch Wise Opening popup for each OP MC stock.
        /// After the last MC popup closes, calls onClose callback.
        /// </summary>
        private void ShowBatchAtItemEntryIfNeeded(ItemDTO dto, Action onClose)
        {
            // Runs the batch opening chain, one popup per MC row, only when both the company and
            // item batch flags are on. Every close advances, with no confirm check, and onClose
            // runs after the last row.
            bool batchByBatchEnabled = Controller.Constants.CompSettings.BatchByBatch;
            bool isItemBatchEnabled = IsBatchEnabled;

            if (!batchByBatchEnabled || !isItemBatchEnabled)
            {
                onClose?.Invoke();
                return;
            }

            var mcStockDetails = dto.OPStockDetails ?? new List<OPMCStockDetail>();
            if (mcStockDetails.Count == 0)
            {
                onClose?.Invoke();
                return;
            }

            int currentMCIndex = 0;
            Action showNextMCBatchPopup = null;
            showNextMCBatchPopup = () =>
            {
                if (currentMCIndex >= mcStockDetails.Count)
                {
                    onClose?.Invoke();
                    return;
                }

                var mcStock = mcStockDetails[currentMCIndex];
                long tmpMCCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(mcStock.MCName, MasterConstants.MC_MAST);

                if (tmpMCCode == 0 || mcStock.OPStockMainUnit == 0)
                {
                    currentMCIndex++;
                    showNextMCBatchPopup();
                    return;
                }

                mcStock.MainCurUnitName = SelectedUnit;
                mcStock.AltCurUnitName = SelectedAltUnit;
                mcStock.AltCurUnitReq = Controller.Constants.CompSettings.AlternateUnit
                                        && !string.IsNullOrEmpty(SelectedAltUnit)
                                        && !string.Equals(SelectedUnit, SelectedAltUnit, StringComparison.OrdinalIgnoreCase);
                mcStock.DefaultPricesAppliedOnSales = DefaultPricesAppliedOnSales;
                // Batch numbers are automatic only for ItemBatchNoType 2. The structure, counter
                // and frequency for them come from the dto.
                mcStock.AutoNumReq = dto.ItemBatchNoType == 2;
                mcStock.AutoNumStructure = dto.ItemBatchNoStructure ?? "";
                mcStock.AutoNumVal = (long)dto.ItemAutoBatchNum;
                mcStock.AutoNumFreq = dto.ItemBatchNoFrequency;
                mcStock.ItemAlias = Alias ?? "";
                mcStock.tmpIGRPCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(SelectedGroup, MasterConstants.IGRP_MAST);
                mcStock.InputMode = _mode;
                mcStock.tmpBatchDataEntryMode = 1; // Multiple/opening batch entry

                // Opening Stock Date
                mcStock.VchDate = Controller.Constants.CompSettings.CurFY;

                // SalesPrice text feeds both ListPrice and SalesPrice. A failed parse gives 0.
                double.TryParse(SalesPrice, out double listPrice);
                double.TryParse(MRP, out double itemMRP);
                mcStock.ListPrice = listPrice;
                mcStock.ItemMRP = itemMRP;
                mcStock.SalesPrice = listPrice;

                // The expiry days are narrowed to int, just as the auto number above is cast to
                // long.
                mcStock.ExpDays = (int)dto.SavedBatchExpDays;
                mcStock.BatchSpecifyDate = dto.BatchSpecifyDate;

                var batchPage = new BatchAtItemEntry();
                if (batchPage.DataContext is BatchAtItemEntryViewModel vm)
                {
                    vm.IsPopupMode = true;
                    // The row's PendingBatches are passed in, so the popup sees the batches
                    // already entered for this MC.
                    vm.SetData(mcStock, Name, 1, tmpMCCode, mcStock.PendingBatches, (long)_code);
                    vm.RequestClose += (s, e) =>
                    {
                        ClosePopup();
                        currentMCIndex++;
                        showNextMCBatchPopup();
                    };
                }

                CurrentPopupPage = batchPage;
                IsPopupOverlayOpen = true;
            };

            showNextMCBatchPopup();
        }

        /// <summary>
        /// Show multiple item aliases popup if MultipleItemAlias setting is enabled.
        /// Uses FrmItemAddAlias as a dialog.
        /// </summary>
        private void ShowItemAddAliasPopupIfNeeded(ItemDTO dto, Action onClose)
        {
            // Shows a single alias popup for the whole item, not one per MC row.
            if (!Controller.Constants.CompSettings.MultipleItemAlias)
            {
                onClose?.Invoke();
                return;
            }

            var itemAddAliasPage = new FrmItemAddAlias();

            // The barcode-reading preference is read from the master service here and written back
            // only on confirm.
            bool enableBarcodeReading = _masterService.getEnableBarcodeReadingForMultipleAlias();

            // Unit names prefer the display name fields and fall back to MainUnit and AltUnit when
            // those are null.
            var aliasInput = new ItemAddAliasInput
            {
                ItemName = dto.Name,
                MasterAlias = dto.Alias,
                MainUnitName = dto.MainUnitName ?? dto.MainUnit,
                AltUnitName = dto.AltUnitName ?? dto.AltUnit,
                PackingUnitName = dto.PackingUnitName,
                EnableBarcodeReading = enableBarcodeReading,
                SelectOptions = "None",
                MultipleAliases = _multipleItemAliases ?? new List<MultipleAlias>()
            };

            // Initialize SelectOptions from existing basis if entries exist
            if (aliasInput.MultipleAliases.Count > 0)
            {
                // The basis of the first existing alias decides the starting option. With no
                // aliases, the option stays "None".
                int existingBasis = aliasInput.MultipleAliases[0].MultipleAliasBasis;
                aliasInput.SelectOptions = FrmItemAddAliasViewModel.GetSelectOptionFromBasis(existingBasis);
            }

            // Here the data goes in through the page rather than the view model, and it is read
            // back from the page on confirm.
            itemAddAliasPage.SetData(aliasInput);

            if (itemAddAliasPage.DataContext is FrmItemAddAliasViewModel vm)
            {
                vm.RequestClose += (s, e) =>
                {
                    if (vm.IsConfirmed)
                    {
                        var result = itemAddAliasPage.GetData();
                        // The result is copied into a new list. The dto then shares that same list
                        // with the field.
                        _multipleItemAliases = result.MultipleAliases != null
                            ? new List<MultipleAlias>(result.MultipleAliases)
                            : new List<MultipleAlias>();
                        dto.MultipleItemAliases = _multipleItemAliases;

                        _masterService.updateEnableBarcodeReadingForMultipleAlias(result.EnableBarcodeReading);
                    }

                    // Cancel and confirm both close the popup and continue the chain.
                    ClosePopup();
                    onClose?.Invoke();
                };
            }

            CurrentPopupPage = itemAddAliasPage;
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Show multiple item prices popup for Sale or Purchase.
        /// saleOrPurc: 9 = Sales, otherwise Purchase.
        /// </summary>
        private void ShowItemPricesPopupIfNeeded(ItemDTO dto, int saleOrPurc, Action onClose = null)
        {
            bool multiPriceListEnabled = false;
            // A value of 9 picks the sales setting and the sales price list. Any other value picks
            // the purchase ones.
            bool isSale = saleOrPurc == 9;

            if (isSale)
            {
                multiPriceListEnabled = Controller.Constants.CompSettings.MultiplePriceList;
            }
            else
            {
                multiPriceListEnabled = Controller.Constants.CompSettings.MultiplePriceListForPurc;
            }

            if (!multiPriceListEnabled)
            {
                onClose?.Invoke();
                return;
            }

            int pricingModeApplicableTo = CommonFunctions.GetPricingModeApplicableToVal(saleOrPurc, 0);

            // The stored sale or purchase list is handed to the popup. When that field is null,
            // the popup gets a new empty list.
            var inputData = new ItemPricesInput
            {
                SaleOrPurc = saleOrPurc,
                PricingAppliedOnSales = (int)dto.DefaultPricesAppliedOnSales,
                PricingAppliedOnPurc = (int)dto.DefaultPricesAppliedOnPurc,
                MainUnitName = dto.MainUnit ?? dto.MainUnitName ?? "",
                DualUnitName = dto.AltUnit ?? dto.AltUnitName ?? "",
                PackingUnitName = dto.PackingUnitName ?? "",
                ItemName = dto.Name ?? "",
                PricingModeApplicableTo = pricingModeApplicableTo,
                MultiPricesDateWiseCol = isSale
                    ? (_saleMultiPrices ?? new List<MultiPriceDateWiseUI>())
                    : (_purcMultiPrices ?? new List<MultiPriceDateWiseUI>())
            };

            var itemPricesPage = new FrmItemPrices();
            if (itemPricesPage.DataContext is FrmItemPricesViewModel vm)
            {
                vm.IsPopupMode = true;
                vm.SetData(inputData);
                vm.RequestClose += (s, e) =>
                {
                    if (vm.IsConfirmed)
                    {
                        if (isSale)
                        {
                            // On confirm, the popup's list is copied into the field and converted
                            // into the DTO's sale price records.
                            _saleMultiPrices = inputData.MultiPricesDateWiseCol != null
                                ? new List<MultiPriceDateWiseUI>(inputData.MultiPricesDateWiseCol)
                                : new List<MultiPriceDateWiseUI>();
                            dto.SaleMultiPrices = _saleMultiPrices
                                .Select(ui => ui.ToSaleMultiPricesInfo())
                                .ToList();
                        }
                        else
                        {
                            // The purchase branch does the same thing with the purchase field and
                            // its records.
                            _purcMultiPrices = inputData.MultiPricesDateWiseCol != null
                                ? new List<MultiPriceDateWiseUI>(inputData.MultiPricesDateWiseCol)
                                : new List<MultiPriceDateWiseUI>();
                            dto.PurcMultiPrices = _purcMultiPrices
                                .Select(ui => ui.ToPurcMultiPricesInfo())
                                .ToList();
                        }

                        // After either branch, the master service is called with the updated dto
                        // and a default DateTime.
                        _masterService.getUpdatedItemMastMultiPricesDateWise(dto, default(DateTime));
                    }

                    // The popup is closed and the chain continues whether or not the user
                    // confirmed.
                    ClosePopup();
                    onClose?.Invoke();
                };
            }

            CurrentPopupPage = itemPricesPage;
            IsPopupOverlayOpen = true;
        }

        private void ShowDateWiseItemPricePopup(ItemDTO dto, Action onClose)
        {
            var dateWiseItemPricePage = new DateWiseItemPrice();
            if (dateWiseItemPricePage.DataContext is DateWiseItemPriceViewModel vm)
            {
                vm.IsPopupMode = true;
                vm.SetItemDTO(dto);
                vm.RequestClose += (s, e) =>
                {
                    // Only on confirm are the branch-wise rows copied from dto into a new list, to
                    // be kept for later.
                    if (vm.IsConfirmed)
                    {
                        // Store branch-wise price info for later update
                        _branchWisePriceInfo = dto.MaintainMultiBranchDet != null
                            ? new List<BranchWisePriceInfo>(dto.MaintainMultiBranchDet)
                            : new List<BranchWisePriceInfo>();
                    }

                    ClosePopup();
                    onClose?.Invoke();
                };
            }

            CurrentPopupPage = dateWiseItemPricePage;
            IsPopupOverlayOpen = true;
        }
    }
}
