/*
 * Handles edits committed in the item-name, quantity and unit cells of one invoice grid row, and
 * blanks grid rows that scheme removal has freed. The item-name handler first maps an alias, or a
 * name typed in different case, to the item's master name. It then checks that the item is
 * approved for the transaction, reloads the item master and resets unit, quantity and price
 * columns. After that it recomputes amounts and totals, and defers popups or cursor moves through
 * the Dispatcher. The quantity and unit handlers recompute the dependent quantities, discount,
 * markup and amount for their row. All three then pass the 1-based row (p_Row + 1) to
 * removeAppliedScheme and blank the rows it returns. The shared flags m_LoadingDataFromDB and
 * m_LoadingItemGrid suppress recalculation while data is being loaded or the grid is being filled.
 */
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Entities;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class CreateInvoice : Page
    {
        #region Private Methods
        /// <summary>
        /// Entry point for a change in grid column 1 (item name). oldItemNameOverride lets the
        /// caller supply the name the row held before the edit; when it is null, itemVm.ItemName is
        /// taken as the previous name. The work runs in this order: alias and name normalisation,
        /// the approval check, full repopulation of the row if the name or alias changed, a reload
        /// of a missing master, and finally removal of schemes applied to the row.
        /// </summary>
        private void GrdItem_TextChanged_Case1_ItemName(int p_Row, string p_Contents,
            CreateInvoiceViewModel.ItemViewModel itemVm,
            string oldItemNameOverride = null)
        {
            // Re-entry guard: SetGridText at bottom of this method could fire TextChanged
            // again before cell-state updates settle, causing frozen-cell deadlock.
            if (_inCase1ItemNameCommit) return;
            // The flag is set before the try block, so the finally block clears it even if a step
            // throws or an early return is taken. A nested call that hits the guard leaves the
            // flag for the outer call to reset.
            _inCase1ItemNameCommit = true;
            try
            {
            // A null row view model yields an empty previous alias, so aliasChanged below compares
            // against "".
            string prevAliasName = itemVm?.MultiAliasName ?? "";
            //Changes to fetch the code of item from alias.
            //MultiAlias Item
            if (!string.IsNullOrWhiteSpace(p_Contents) && !m_LoadingDataFromDB)
            {
                // Second copy of the incoming alias, used only inside the alias block to restore
                // it when the row's canonical name is committed again.
                string OldMultiAliasName = itemVm?.MultiAliasName ?? "";
                // Reset to an empty record so an alias found for an earlier edit cannot leak into
                // this one; its S1 becomes the row's alias further down.
                m_MultiAliasItemData = new Controller.DTOs.udtGeneral();
                // Cleared so the name normalisation at the next block runs unless an alias is
                // found or restored below.
                if (itemVm != null) itemVm.MultiAliasName = "";

                if (Controller.Constants.CompSettings.MultipleItemAlias)
                {
                    // A non-zero result together with a non-blank ItemName means the typed text is
                    // an alias. For example, typing alias "A" of item "B" stores "A" as the row
                    // alias, rewrites p_Contents to "B" and shows "B" in column 1. The alias
                    // detail record is fetched only when "B" also resolves to an item code.
                    if (Controller.Helpers.MasterHelper.masterMultipleAlias2CodeIfExist(p_Contents, MasterConstants.ITEM_MAST, out string ItemName) != 0 && !string.IsNullOrWhiteSpace(ItemName))
                    {
                        itemVm.MultiAliasName = p_Contents;
                        int itemCodeFromAlias = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(ItemName, MasterConstants.ITEM_MAST);
                        if (itemCodeFromAlias != 0)
                        {
                            m_MultiAliasItemData = Controller.Helpers.MasterHelper.GetDetailsFromMultipleAliasofItem(itemCodeFromAlias, p_Contents);
                        }
                        p_Contents = ItemName;
                        itemVm.ItemName = ItemName;
                        // Writing column 1 can raise TextChanged again, which is why the re-entry
                        // guard at the top is needed.
                        grdItem.SetGridText(p_Row, 1, ItemName);
                    }
                    else if (itemVm != null && !string.IsNullOrWhiteSpace(OldMultiAliasName))
                    {
                        // The typed text is not an alias, but the row had one before, for example
                        // when the already-resolved name is committed again. The old alias is kept
                        // only if the master still returns details with a non-blank S1 for it.
                        int itemCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(p_Contents, MasterConstants.ITEM_MAST);
                        if (itemCode != 0)
                        {
                            var oldAliasDetails = Controller.Helpers.MasterHelper.GetDetailsFromMultipleAliasofItem(itemCode, OldMultiAliasName);
                            if (!string.IsNullOrWhiteSpace(oldAliasDetails?.S1))
                            {
                                m_MultiAliasItemData = oldAliasDetails;
                                itemVm.MultiAliasName = OldMultiAliasName;
                            }
                        }
                    }
                }

                // With no alias in effect, the typed name is replaced by the master's own spelling
                // when the two differ only ignoring case. Example: typing "pen" for master item
                // "Pen" rewrites the cell to "Pen". An exact match writes nothing to the grid.
                if (string.IsNullOrWhiteSpace(itemVm?.MultiAliasName))
                {
                    int itemCodeFromName = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(p_Contents, MasterConstants.ITEM_MAST);
                    if (itemCodeFromName != 0)
                    {
                        string canonicalName = Controller.Helpers.MasterHelper.masterCode2NameIfExist(itemCodeFromName);
                        if (!string.IsNullOrWhiteSpace(canonicalName) &&
                            !string.Equals(p_Contents, canonicalName, StringComparison.OrdinalIgnoreCase))
                        {
                            p_Contents = canonicalName;
                            itemVm.ItemName = canonicalName;
                            grdItem.SetGridText(p_Row, 1, canonicalName);
                        }
                    }
                }
            }

            //item validation for approved item for transaction
            if (!string.IsNullOrWhiteSpace(p_Contents) && !m_LoadingDataFromDB && !m_LoadingItemGrid && viewModel != null && !viewModel.checkItemApprovedForTransaction(p_Contents, out string msg))
            {
                // The approval check is skipped while loading from the database or filling the
                // grid, so saved vouchers are not rejected on reopening. On failure the name and
                // master are blanked, and the editor and the cell are cleared.
                Presentation.Services.PopupService.Instance.FieldInvalidMsg(msg, "Invalid Data !!");
                if (itemVm != null)
                {
                    itemVm.ItemName = "";
                    itemVm.tmpItemMast = new Controller.DTOs.ItemDTO();
                    // View-model rows are addressed 1-based, while grid rows are 0-based, hence
                    // p_Row + 1.
                    viewModel.SetItemDataTmpItemMast(p_Row + 1, itemVm.tmpItemMast);
                }
                grdItem.SetActiveEditorText("");
                grdItem.SetGridText(p_Row, 1, "");

                // The cursor is returned to column 1 at ApplicationIdle priority, so it moves only
                // after the current edit has finished processing.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    grdItem.PositionCursorOnCell(p_Row, 1);
                }), DispatcherPriority.ApplicationIdle);
                // Returning here also skips the scheme removal at the end of the method; the
                // finally block still clears the guard.
                return;
            }
            else if (Controller.Helpers.CommonFnc.CompareStr(grdItem.GetGridText(p_Row, 1), Controller.Helpers.CommonFnc.GetEndOfListStr(), false) != 0 || !Controller.Constants.CompSettings.EnableEndOfList)
            {
                // Only process when item name actually changed
                string oldName = oldItemNameOverride ?? itemVm.ItemName;
                // The alias the row had on entry, saved at the top before the alias lookup cleared
                // or replaced it, so the alias test below compares previous against new.
                string oldAlias = prevAliasName;
                // A non-zero CompareStr result means the texts differ. If the same item "B" is
                // reached through a different alias, nameChanged is false but aliasChanged is
                // true, so the row is still reprocessed and picks up the new alias details.
                bool nameChanged = (Controller.Helpers.CommonFnc.CompareStr(oldName, p_Contents, false) != 0);
                bool aliasChanged = Controller.Constants.CompSettings.MultipleItemAlias &&
                                    (Controller.Helpers.CommonFnc.CompareStr(oldAlias, m_MultiAliasItemData?.S1 ?? "", false) != 0);

                if (nameChanged || aliasChanged)
                {
                    // An item-level MC code chosen for the previous item is dropped.
                    if (m_MCAtItemLevel) itemVm.tmpMCCode = 0;

                    // m_ItemNameChanged is not reset in this method. m_ItemNameChanging is cleared
                    // at the end of the repopulation block, and the unit handler skips repricing
                    // while it is set.
                    m_ItemNameChanged = true;
                    m_ItemNameChanging = true;

                    itemVm.ItemName = p_Contents;
                    itemVm.MultiAliasName = m_MultiAliasItemData?.S1 ?? "";
                    // While loading from the database only the name and alias are stored; the
                    // whole recalculation below is skipped.
                    if (!m_LoadingDataFromDB)
                    {
                        // Serial-number details belonged to the previous item and are discarded.
                        viewModel.ClearItemSerialNoDet(p_Row + 1);

                        // Store item data to the ItemViewModel
                        if (string.IsNullOrWhiteSpace(p_Contents))
                        {
                            // A blank name leaves the row with an empty item master in both the
                            // row and the view model.
                            itemVm.tmpItemMast = new ItemDTO();
                            viewModel.SetItemDataTmpItemMast(p_Row + 1, itemVm.tmpItemMast);
                        }
                        else
                        {
                            var invoiceService = m_InvoiceService;
                            // The voucher date is used for the lookup, falling back to today when
                            // no date is set. A null result leaves the previous master in place.
                            var item = invoiceService.getItemDetails(p_Contents, viewModel.Date ?? DateTime.Today);
                            if (item != null)
                            {
                                itemVm.tmpItemMast = item;
                                viewModel.SetItemDataTmpItemMast(p_Row + 1, item);
                                // re-apply group defaults so MRP/TaxCode from the item win over any group base default
                                viewModel.applyItemMasterDefaults(itemVm);
                            }
                        }

                        // The reference data, the discount and markup structures and their values
                        // are rebuilt for the new item before any price is set.
                        InitUdtReference(itemVm);

                        // A blank ItemDTO stands in when no master was loaded, so the checks below
                        // can read its fields without null tests.
                        var oItem = itemVm.tmpItemMast ?? new ItemDTO();

                        UpdateDiscMarkupStructureInItemData(1, itemVm);
                        UpdateDiscMarkupStructureInItemData(2, itemVm);
                        InitDiscMarkupValueInItemData(itemVm);
                        m_UpdatePriceFromSVM = true;

                        // reset the price value
                        itemVm.SalePrice = 0.0;

                        //block item
                        if (oItem.MasterBlocked)
                        {
                            // A null or empty blocked-type list means the item is blocked for
                            // every voucher type. The warning is shown but the item stays on the
                            // row.
                            if (oItem.BlockedVchTypeCol == null || oItem.BlockedVchTypeCol.Count == 0 || oItem.BlockedVchTypeCol.Contains(_vchType))
                            {
                                PopupService.Instance.ShowWarning(
                                "Item Blocked",
                                $"Item - {itemVm.ItemName} - is blocked. ({oItem.BlockedNotes})");
                            }
                        }
                        itemVm.ConFactorUserEdited = false;

                        // Check unit condition
                        if (!oItem.AltUnitReq)
                        {
                            // Without an alternate unit, the alternate quantity simply mirrors the
                            // main quantity; otherwise it starts at zero.
                            itemVm.AltQty = itemVm.Qty;
                        }
                        else
                        {
                            itemVm.AltQty = 0;
                        }

                        // The existing price is kept only when all three hold: _inputMode is 2,
                        // the row already had an item name, and SkipPriceInModify is on. Otherwise
                        // the price pair for the transaction currency is zeroed, the
                        // alternate-currency pair when alternateCurrency reports the symbol as
                        // alternate.
                        if (_inputMode != 2 ||
   string.IsNullOrWhiteSpace(oldName) ||
   !CompSettings.SkipPriceInModify)
                        {
                            if (Controller.Helpers.CommonFnc.alternateCurrency(viewModel?.TranCurSymbol))
                            {
                                itemVm.PriceAltCur = 0;
                                itemVm.ListPriceAltCur = 0;
                            }
                            else
                            {
                                itemVm.Price = 0;
                                itemVm.ListPrice = 0;
                            }
                        }

                        // MRP, alias, HSN and master MRP columns are refreshed from the new
                        // master.
                        UpdateItemMRPInItemData(oItem.MRP, itemVm, viewModel?.TranCurSymbol);
                        UpdateItemAliasInGrid(p_Row, itemVm);
                        UpdateItemHSNInGrid(p_Row, itemVm);
                        UpdateItemMRPInGridFromMaster(p_Row, itemVm);

                        if (CompSettings.SalesTaxReports)
                        {
                            // Sales-tax information is loaded and its percentage shown only when
                            // SalesTaxReports is enabled.
                            GetItemSTInfo(oItem, itemVm);
                            UpdateItemDataSTPercentInGrid(p_Row, itemVm);
                        }

                        // Totals and bill sundries are recomputed here with the reset prices, and
                        // again at the end of the block once the amounts are final.
                        UpdateTotalQty();
                        UpdateBSAmtsBasedOnAmt();

                        // Unit, alternate unit and conversion-factor columns are set before the
                        // price, because the price and quantity steps below depend on the unit.
                        UpdateUnitInGrid(p_Row, itemVm, oItem);
                        UpdateAltUnitInGrid(p_Row, itemVm);
                        UpdateAltQtyConFactorInGrid(p_Row, itemVm);

                        PricingInfo pd = new PricingInfo();
                        // oldName is passed so the price configuration can tell a new row from a
                        // changed item; pd is filled by reference.
                        UpdatePriceFromConfig(p_Row, oldName, itemVm, ref pd);

                        // Rows whose unit is NONE get quantity 0 in column 5. Other rows get the
                        // configured default quantity when it is non-zero and the row quantity is
                        // zero. Example: DefaultQty 1 with Qty 0 writes 1, formatted to QtyDecimal
                        // places.
                        if (!IfNoneUnit(p_Row, itemVm))
                        {
                            if (!CommonFnc.IfZero(viewModel?.VchConfig?.DefaultQty ?? 0) && CommonFnc.IfZero(itemVm.Qty))
                            {
                                var defaultQty = viewModel?.VchConfig?.DefaultQty ?? 0;
                                setGridTextAndApply(p_Row, 5, CommonFnc.FormatNum(defaultQty, CONTROL_COSTPRICE, Controller.Constants.CompSettings.QtyDecimal, true));
                            }
                            else
                            {
                                // An existing non-zero quantity is re-applied to the main-unit and
                                // alternate quantities of the new item.
                                if (!CommonFnc.IfZero(itemVm.Qty))
                                {
                                    UpdateItemMainUnitQty(p_Row, itemVm);
                                    UpdateAltQtyInGrid(p_Row, itemVm);
                                }
                            }
                        }
                        else
                        {
                            grdItem.SetGridText(p_Row, 5, CommonFnc.FormatNum(0, CONTROL_COSTPRICE, Controller.Constants.CompSettings.QtyDecimal, true));
                        }

                        if ((viewModel?.VchConfig?.ItemwiseDiscount ?? false) || (viewModel?.VchConfig?.ItemwiseMarkup ?? false))
                        {
                            // With itemwise discount or markup, the list price is the base for the
                            // discount. If it is zero but a price exists, the price is copied in.
                            // Example: Price 100 and ListPrice 0 give ListPrice 100, shown with
                            // CurDecimal places.
                            if (CommonFnc.IfZero(itemVm.ListPrice) && !CommonFnc.IfZero(itemVm.Price))
                            {
                                itemVm.ListPrice = itemVm.Price;
                                grdItem.SetGridText(p_Row, CONTROL_PRICE, CommonFnc.FormatNum(itemVm.ListPrice, CONTROL_COSTPRICE, Controller.Constants.CompSettings.CurDecimal, true));
                            }
                        }

                        if (viewModel?.VchConfig?.ItemwiseDiscount == true)
                        {
                            // Default discount and markup percentages come from the item master
                            // and are applied only when that column is enabled in the voucher
                            // config.
                            SetDefaultDiscountFromItemMaster(p_Row, itemVm, oItem);
                            UpdateDiscountValInGrid(p_Row, itemVm);
                        }
                        if (viewModel?.VchConfig?.ItemwiseMarkup == true)
                        {
                            SetDefaultMarkupFromItemMaster(p_Row, itemVm, oItem);
                            UpdateMarkupValInGrid(p_Row, itemVm);
                        }

                        // The amount goes through the discount/markup path when either is itemwise
                        // and through the plain path otherwise; NONE-unit rows are left alone.
                        if (!IfNoneUnit(p_Row, itemVm))
                        {
                            if (viewModel?.VchConfig?.ItemwiseDiscount == true
                                || viewModel?.VchConfig?.ItemwiseMarkup == true)
                            {
                                UpdateAmtAfterDiscMarkupChange(p_Row, itemVm);
                            }
                            else
                            {
                                UpdateAmtInGrid(p_Row, itemVm);
                            }
                        }
                        UpdateBSAmtsBasedOnAmt();
                        // In SkipItemQtyUnitPrice mode, the quantity, unit and price cells show
                        // "---" and the amount cell shows the price. When
                        // IfSkipPriceAmtDueToConsignment holds, the amount cell shows "---" as
                        // well.
                        if (viewModel?.VchConfig?.SkipItemQtyUnitPrice == true)
                        {
                            grdItem.SetGridText(p_Row, 5, "---");
                            grdItem.SetGridText(p_Row, 7, "---");
                            grdItem.SetGridText(p_Row, CONTROL_PRICE, "---");
                            if (!IfSkipPriceAmtDueToConsignment())
                            {
                                grdItem.SetGridText(p_Row, CONTROL_NETTAMT, CommonFnc.FormatNum(itemVm.Price, CONTROL_COSTPRICE, Controller.Constants.CompSettings.CurDecimal, true));
                            }
                            else
                            {
                                grdItem.SetGridText(p_Row, CONTROL_NETTAMT, "---");
                            }
                        }
                        else if (IfSkipPriceAmtDueToConsignment())
                        {
                            grdItem.SetGridText(p_Row, CONTROL_PRICE, "---");
                            grdItem.SetGridText(p_Row, CONTROL_NETTAMT, "---");
                        }
                    }
                    // Cleared before the deferred actions below are queued, so those actions run
                    // with the flag already off.
                    m_ItemNameChanging = false;

                    // After data is populated, auto-trigger popups for columns that have data (e.g., Batch, Serial, JobCard)
                    if (!m_LoadingDataFromDB && !m_CopyPasteActive && itemVm.tmpItemMast != null && !string.IsNullOrWhiteSpace(itemVm.tmpItemMast.Name))
                    {
                        // The row index is copied into a local for the deferred lambdas.
                        int row = p_Row;
                        if (IfNoneUnit(p_Row, itemVm))
                        {
                            // NONE unit: position cursor on the Amount column instead of auto-triggering column popups
                            int amtCol = GetServiceItemEditableAmountColumn();
                            // At Background priority, after the current edit, the selection moves
                            // to the editable amount column of a NONE-unit row. Any exception
                            // raised there is caught and ignored, and a row index past the grid's
                            // item count does nothing.
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    var dg = GetItemGridDataGrid();
                                    if (dg != null && row < dg.Items.Count)
                                    {
                                        dg.SelectedCells.Clear();
                                        dg.CurrentCell = new DataGridCellInfo(dg.Items[row], dg.Columns[amtCol]);
                                        dg.SelectedCells.Add(dg.CurrentCell);
                                        dg.Focus();
                                    }
                                }
                                catch { }
                            }), DispatcherPriority.Background);
                        }
                        else
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // m_ItemPopupsTriggeredForRow marks the row whose popups were
                                // already handled, so a second queued action for the same row does
                                // nothing.
                                if (m_ItemPopupsTriggeredForRow == row) return;
                                TriggerItemColumnPopups(row);
                                // Only move cursor if the trigger opened a popup (flag reset) or there's nothing to open.
                                // If TriggerItemColumnPopups returned early (guard / popup already open), flag is still set — skip move.
                                if (m_ItemPopupsTriggeredForRow != row) return;
                                // The cursor moves only when the marker still equals the row after
                                // the trigger call. It is then reset to -1 so a later row can
                                // trigger again.
                                m_ItemPopupsTriggeredForRow = -1;
                                // The cursor goes to the next tabbable column after column 1. If
                                // there is none, it goes to column 1 of the next row, and it stays
                                // put on the last row.
                                int nextCol = FindNextTabbableItemColumn(1, row);
                                if (nextCol > 0)
                                    grdItem.PositionCursorOnCell(row, nextCol);
                                else if (row + 1 < viewModel.Items.Count)
                                    grdItem.PositionCursorOnCell(row + 1, 1);
                            }), DispatcherPriority.Background);
                        }
                    }
                }

                // While loading saved data, make sure the item master of the row is available.
                if (m_LoadDataFromXML || m_LoadDataFromBDEP)
                {
                    // While loading saved XML or BDEP data, the master is filled in only if it is
                    // missing; it is not pushed to the view model here.
                    if (string.IsNullOrWhiteSpace(itemVm.tmpItemMast?.Name) && !string.IsNullOrWhiteSpace(p_Contents))
                    {
                        var invoiceService = m_InvoiceService;
                        var item = invoiceService.getItemDetails(p_Contents, viewModel.Date ?? DateTime.Today);
                        if (item != null)
                        {
                            itemVm.tmpItemMast = item;
                        }
                    }
                }

                // Reload the item master when it is missing or belongs to a different item
                // than the one now held by the row.
                if (!m_LoadingDataFromDB && !string.IsNullOrWhiteSpace(p_Contents))
                {
                    // A reload is needed when the master is null or holds a different item than
                    // the name now in the row. This runs even when the name did not change, so a
                    // row whose master is missing still gets one.
                    bool needReload = itemVm.tmpItemMast == null
                        || Controller.Helpers.CommonFnc.CompareStr(itemVm.tmpItemMast?.Name ?? "", p_Contents, false) != 0;
                    if (needReload)
                    {
                        var invoiceService = m_InvoiceService;
                        var item = invoiceService.getItemDetails(p_Contents, viewModel.Date ?? DateTime.Today);
                        if (item != null)
                        {
                            itemVm.tmpItemMast = item;
                            viewModel.SetItemDataTmpItemMast(p_Row + 1, item);
                            viewModel.applyItemMasterDefaults(itemVm);
                        }
                    }

                    // Seed ALT pricing columns for this row. When the selected
                    // AltUnit exactly matches the row's current AltUnit, the
                    // Case-3 unit-change handler's `CompareStr != 0` guard would
                    // skip and never populate ALT cost/price/stock — leaving the
                    // user with a unit and quantity but no pricing for the ALT
                    // sub-unit. Always seed here.
                    SeedAltUnitPricingForRow(p_Row, itemVm);

                    // Ensure the unit shown in grid matches the item master.
                    // This handles the case where popup shows AltUnit but user left
                    // without changing it — internal state would still be MainUnit.
                    if (itemVm.tmpItemMast != null)
                    {
                        // Alternate unit when the setting is on and the master has one, otherwise
                        // the main unit; the display name is preferred over the code. Example:
                        // AlternateUnit off, MainUnit set and MainUnitName empty gives the
                        // MainUnit code.
                        string effectiveAltUnit = "";
                        if (Controller.Constants.CompSettings.AlternateUnit && !string.IsNullOrEmpty(itemVm.tmpItemMast.AltUnit))
                        {
                            effectiveAltUnit = !string.IsNullOrEmpty(itemVm.tmpItemMast.AltUnitName)
                                ? itemVm.tmpItemMast.AltUnitName : itemVm.tmpItemMast.AltUnit;
                        }
                        else if (!string.IsNullOrEmpty(itemVm.tmpItemMast.MainUnit))
                        {
                            effectiveAltUnit = !string.IsNullOrEmpty(itemVm.tmpItemMast.MainUnitName)
                                ? itemVm.tmpItemMast.MainUnitName : itemVm.tmpItemMast.MainUnit;
                        }

                        // Column 7 holds the unit. The comparison uses plain string inequality, so
                        // a case difference alone also triggers UpdateUnitInGrid.
                        string currentGridUnit = grdItem.GetGridText(p_Row, 7);
                        // Only update when the grid shows a genuinely different value.
                        // When the QTY controller preset the unit (GrdItem_TextChanged_Case2_Qty),
                        // grid already equals effectiveAltUnit and this branch is a no-op.
                        if (!string.IsNullOrEmpty(effectiveAltUnit) && currentGridUnit != effectiveAltUnit)
                        {
                            var itemMast = itemVm.tmpItemMast ?? new ItemDTO();
                            UpdateUnitInGrid(p_Row, itemVm, itemMast);
                        }
                        else if (string.IsNullOrWhiteSpace(itemVm.Unit) && !string.IsNullOrEmpty(effectiveAltUnit))
                        {
                            var itemMast = itemVm.tmpItemMast ?? new ItemDTO();
                            UpdateUnitInGrid(p_Row, itemVm, itemMast);
                        }
                    }
                }
            }
            else
            {
                // The cell holds the end-of-list marker while EnableEndOfList is on, so the cell
                // is blanked and no item is processed.
                grdItem.SetGridText(p_Row, 1, "");
            }

            // Schemes applied to the row are removed after any name commit except while the grid
            // is being filled, and the rows they freed are blanked.
            if (!m_LoadingItemGrid)
            {
                ClearSchemeFreeRowsInGrid(viewModel?.removeAppliedScheme(p_Row + 1));
            }
            }
            finally
            {
                // Always runs, so a later edit is never blocked by a stale guard.
                _inCase1ItemNameCommit = false;
            }
        }

        /// <summary>
        /// Clears the grid display for a list of row indices (converted to 1-based before passing).
        /// Used by Case1/Case2 after removeAppliedScheme marks min-qty/promo scheme rows.
        /// </summary>
        private void ClearSchemeFreeRowsInGrid(List<int> rows)
        {
            // A null or empty list leaves the grid untouched.
            if (rows == null || rows.Count == 0) return;
            // The previous flag values are saved and restored rather than reset to false, so a
            // call made during loading leaves the loading state as it found it.
            bool savedDataFromDB = m_LoadingDataFromDB;
            bool savedLoadingGrid = m_LoadingItemGrid;
            m_LoadingDataFromDB = true; // prevent cascading TextChanged recalculations
            m_LoadingItemGrid = true;
            try
            {
                foreach (int emptyRowIdx in rows)
                {
                    // Indices are used directly as grid row indices; any index outside 0 to
                    // MAX_ROW_INGRID_ITEM - 1 is skipped.
                    if (emptyRowIdx >= 0 && emptyRowIdx < MAX_ROW_INGRID_ITEM)
                    {
                        grdItem.SetGridText(emptyRowIdx, 1, "");       // Item Name
                        grdItem.SetGridText(emptyRowIdx, 2, "");       // ItemCode
                        grdItem.SetGridText(emptyRowIdx, 3, "");       // Alias
                        grdItem.SetGridText(emptyRowIdx, 4, "");       // QtyEditor
                        grdItem.SetGridText(emptyRowIdx, 5, "");       // Qty / ConFactor
                        grdItem.SetGridText(emptyRowIdx, 7, "");       // Unit
                        grdItem.SetGridText(emptyRowIdx, 8, "");       // AltQty
                        grdItem.SetGridText(emptyRowIdx, 9, "");       // AltUnit
                        grdItem.SetGridText(emptyRowIdx, CONTROL_ALTUNIT, "");       // ConFactorEditor (10)
                        grdItem.SetGridText(emptyRowIdx, 6, "");       // QtyFreePlus
                        grdItem.SetGridText(emptyRowIdx, CONTROL_BATCHNO, "");       // BatchNo (11)
                        grdItem.SetGridText(emptyRowIdx, CONTROL_EXPIRY, "");       // Expiry (12)
                        grdItem.SetGridText(emptyRowIdx, CONTROL_BCN, "");       // BarCode (13)
                        grdItem.SetGridText(emptyRowIdx, CONTROL_SERIALNO, "");       // Serial (14)
                        grdItem.SetGridText(emptyRowIdx, CONTROL_PRICE, "");       // Price (17)
                        grdItem.SetGridText(emptyRowIdx, CONTROL_DISCOUNT, "");       // Disc% (18)
                        grdItem.SetGridText(emptyRowIdx, CONTROL_DISCAMT, "");       // Disc Amt (19)
                        grdItem.SetGridText(emptyRowIdx, CONTROL_MARKUP, "");       // Markup% (20)
                        grdItem.SetGridText(emptyRowIdx, CONTROL_MARKUPAMT, "");       // Markup Amt (21)
                        grdItem.SetGridText(emptyRowIdx, CONTROL_NETTPRICE, "");       // NetPrice (22)
                        grdItem.SetGridText(emptyRowIdx, CONTROL_COSTPRICE, "");       // CostPrc (15)
                        grdItem.SetGridText(emptyRowIdx, CONTROL_MARGIN, "");       // Margin (16)
                        grdItem.SetGridText(emptyRowIdx, CONTROL_TAXABLEAMT, "");       // Taxable Amt (23)
                        grdItem.SetGridText(emptyRowIdx, CONTROL_TAXPERCENT, "");       // Tax% (24)
                        grdItem.SetGridText(emptyRowIdx, CONTROL_TAXAMT, "");       // Tax Amt (25)
                        grdItem.SetGridText(emptyRowIdx, CONTROL_NETTAMT, "");       // Amount (26)
                        // Highlights on the alternate-unit columns are also removed so a blanked
                        // row shows no leftover marking.
                        grdItem.SetCellHighlight(emptyRowIdx, 9, false);
                        grdItem.SetCellHighlight(emptyRowIdx, CONTROL_ALTUNIT, false);
                    }
                }
            }
            finally
            {
                m_LoadingDataFromDB = savedDataFromDB;
                m_LoadingItemGrid = savedLoadingGrid;
            }
        }

        /// <summary>
        /// Handles a change in the quantity column. oldQtyOverride, when not NaN, is put back into
        /// itemVm.Qty first, so the reading step starts from the quantity the row held before the
        /// edit.
        /// </summary>
        private void GrdItem_TextChanged_Case2_Qty(int p_Row, string p_Contents,
            CreateInvoiceViewModel.ItemViewModel itemVm,
            double oldQtyOverride = double.NaN)
        {
            bool bQtyExtracted = false;

            // If the qty val is empty->"" 
            // do nothing
            // else if the val is int or double or fractional string,
            // set the qty in viewmodel and if it was not empty,
            // then update the qty based on alt unit
            if (!double.IsNaN(oldQtyOverride))
                itemVm.Qty = oldQtyOverride;
            // Everything below runs only when ReadQtyFromContents reports through the ref flag
            // that a quantity was read from the cell text.
            ReadQtyFromContents(p_Contents, p_Row, itemVm, ref bQtyExtracted);

            if (bQtyExtracted)
            {
                // While loading from the database the quantity is stored without any
                // recalculation.
                if (!m_LoadingDataFromDB)
                {
                    UpdateItemMainUnitQty(p_Row, itemVm);
                    UpdateAltQtyInGrid(p_Row, itemVm);
                    // Parameter-stock quantities are adjusted only when the global setting and the
                    // item flag are both on and the row already has entries; batch quantities only
                    // for items kept batch by batch.
                    if (Controller.Constants.CompSettings.EnableMultiParamStock && itemVm.tmpItemMast != null
    && itemVm.tmpItemMast.EnableMultiParamStock
    && itemVm.ParamStockEntries != null
    && itemVm.ParamStockEntries.Count > 0)
                    {
                        changeParamQty(p_Row, itemVm);
                    }
                    if (itemVm.tmpItemMast != null && itemVm.tmpItemMast.BatchByBatchDetails)
                    {
                        changeBatchQty(p_Row, itemVm);
                    }

                    // Discount and markup values follow the new quantity before the amount is
                    // recomputed through the matching path.
                    if (viewModel?.VchConfig?.ItemwiseDiscount == true)
                    {
                        UpdateDiscountValInGrid(p_Row, itemVm);
                    }
                    if (viewModel?.VchConfig?.ItemwiseMarkup == true)
                    {
                        UpdateMarkupValInGrid(p_Row, itemVm);
                    }
                    if ((viewModel?.VchConfig?.ItemwiseDiscount ?? false) || (viewModel?.VchConfig?.ItemwiseMarkup ?? false))
                        UpdateAmtAfterDiscMarkupChange(p_Row, itemVm);
                    else
                        UpdateAmtInGrid(p_Row, itemVm);

                    // The quantity-based price update runs in every case except _inputMode 2 on a
                    // material-issue or material-receipt voucher.
                    if (!(_inputMode == 2 && (_vchType == VoucherConstants.MATERIAL_ISSUE || _vchType == VoucherConstants.MATERIAL_RECEIPT)))
                    {
                        UpdatePriceFromQty(p_Row, itemVm);
                    }

                    UpdateTotalQty();
                    if (viewModel?.BillSundries != null)
                    {
                        foreach (var bsViewModel in viewModel.BillSundries)
                        {
                            if (bsViewModel.tmpBSMast != null && !string.IsNullOrWhiteSpace(bsViewModel.BSName))
                            {
                                // Bill sundries with AmountBasis 2, 3 or 5 lose their override
                                // flag before UpdateBSAmtsBasedOnAmt runs; other sundries keep
                                // theirs.
                                int amtBasis = bsViewModel.AmountBasis;
                                if (amtBasis == 2 || amtBasis == 3 || amtBasis == 5)
                                {
                                    bsViewModel.AmtOverridden = false;
                                }
                            }
                        }
                    }
                    UpdateBSAmtsBasedOnAmt();
                    // After updating totals, removeAppliedScheme may have
                    // unset promo rows. Clear the stale grid display for those empty rows.
                    if (!m_LoadingItemGrid)
                    {
                        // After the quantity changes, schemes applied to this row are removed and
                        // the rows they occupied are blanked, unless the grid is being filled.
                        ClearSchemeFreeRowsInGrid(viewModel?.removeAppliedScheme(p_Row + 1));
                    }
                }
            }
        }

        /// <summary>
        /// Handles a change in the unit column. oldUnitOverride, when given, replaces itemVm.Unit
        /// as the previous unit, which is used both to detect a change and to restore the cell when
        /// the new unit is rejected.
        /// </summary>
        private void GrdItem_TextChanged_Case3_Unit(int p_Row, string p_Contents,
            CreateInvoiceViewModel.ItemViewModel itemVm,
            string oldUnitOverride = null)
        {
            var oldUnit = oldUnitOverride ?? itemVm.Unit;
            if (Controller.Helpers.CommonFnc.CompareStr(oldUnit, p_Contents, false) != 0)
            {
                // "---" is the placeholder written to the unit cell in SkipItemQtyUnitPrice mode
                // and is never taken as a unit.
                if (p_Contents != "---")
                {
                    // Validate that selected unit is valid for this item
                    var itemMast = itemVm.tmpItemMast;
                    bool isValidUnit = true;

                    if (itemMast != null)
                    {
                        // The alternate unit name falls back from the master's display name to its
                        // code, and then to the row's own alternate unit.
                        string altUnitName = !string.IsNullOrEmpty(itemMast.AltUnitName)
                            ? itemMast.AltUnitName
                            : (!string.IsNullOrEmpty(itemMast.AltUnit)
                                ? itemMast.AltUnit
                                : (itemVm.AltUnit ?? ""));
                        // When the alternate-unit setting is on and the item requires a separate
                        // alternate unit, entering that unit here is rejected. Other units are
                        // checked against the item's main units; with no master loaded, any unit
                        // is accepted.
                        if (CompSettings.AlternateUnit
                            && itemMast.AltUnitReq
                            && !string.IsNullOrEmpty(altUnitName)
                            && Controller.Helpers.CommonFnc.CompareStr(p_Contents, altUnitName, false) == 0)
                        {
                            // The alternate unit is not accepted in this column when the item requires it separately.
                            isValidUnit = false;
                        }
                        else
                        {
                            isValidUnit = Controller.Helpers.MasterHelper.ValidItemMainUnit(
                                itemVm?.ItemName ?? "", p_Contents, false, itemMast);
                        }
                    }

                    if (isValidUnit)
                    {
                        // m_Unitchanged reports whether the last edit changed the unit; every
                        // rejected or unchanged path below sets it to false.
                        m_Unitchanged = true;
                        itemVm.Unit = p_Contents;
                        // Cache tmpUnitCode in tmpItemMast
                        // for GetUCFactorForUnit to find the correct unit code.
                        if (itemMast != null)
                            itemMast.tmpUnitCode = (int)viewModel.getCachedUnitCode(itemVm.Unit);
                        // The unit-conversion factor is read after tmpUnitCode is cached, since
                        // the lookup depends on it.
                        itemVm.tmpMainUCFactor = CommonFunctions.GetUCFactorForUnit(
                            itemVm.ItemName, itemVm.Unit, itemMast);

                        // Checked before the quantities are recomputed, so a switch to or from the
                        // NONE unit is known first.
                        CheckForNoneUnit(p_Row, itemVm);

                        if (!m_LoadingDataFromDB)
                        {
                            // Main-unit and alternate quantities, parameter-stock and batch
                            // quantities are recomputed with the new factor unless data is loading
                            // from the database.
                            UpdateItemMainUnitQty(p_Row, itemVm);
                            UpdateAltQtyInGrid(p_Row, itemVm);
                            if (Controller.Constants.CompSettings.EnableMultiParamStock
                                && itemMast != null
                                && itemMast.EnableMultiParamStock
                                && itemVm.ParamStockEntries != null
                                && itemVm.ParamStockEntries.Count > 0)
                            {
                                changeParamQty(p_Row, itemVm);
                            }
                            if (itemMast != null && itemMast.BatchByBatchDetails)
                            {
                                changeBatchQty(p_Row, itemVm);
                            }

                            // Repricing is skipped while the grid is filling and while the
                            // item-name handler is repopulating the row, which sets its own
                            // prices.
                            if (!m_LoadingItemGrid && !m_ItemNameChanging)
                            {
                                // Re-apply item-level or estimate-level discount and markup to the updated Qty amount
                                // When unit changes (e.g. BOX → ML), the base amount = Qty × Price may change
                                UpdatePriceFromUnit(p_Row, itemVm, oldUnit);
                                if (viewModel?.VchConfig?.ItemwiseDiscount == true)
                                {
                                    UpdateDiscountValInGrid(p_Row, itemVm);
                                }
                                if (viewModel?.VchConfig?.ItemwiseMarkup == true)
                                {
                                    UpdateMarkupValInGrid(p_Row, itemVm);
                                }
                                if ((viewModel?.VchConfig?.ItemwiseDiscount ?? false) || (viewModel?.VchConfig?.ItemwiseMarkup ?? false))
                                    UpdateAmtAfterDiscMarkupChange(p_Row, itemVm);
                                else
                                    UpdateAmtInGrid(p_Row, itemVm);
                                // Totals are recalculated here directly, unlike the quantity
                                // handler, which updates total quantity and bill sundries.
                                viewModel?.calculateTotals(true);
                            }
                        }
                        if (!m_LoadingItemGrid)
                        {
                            // Schemes are removed even during database loading, but not while the
                            // grid is being filled.
                            ClearSchemeFreeRowsInGrid(viewModel?.removeAppliedScheme(p_Row + 1));
                        }
                    }
                    else
                    {
                        // A rejected unit shows a message and puts the old unit back into both the
                        // cell and the active editor, so the next commit sees no change.
                        PopupService.Instance.FieldInvalidMsg("Invalid item unit.", "Invalid Data !");
                        grdItem.SetGridText(p_Row, 7, oldUnit);
                        grdItem.SetActiveEditorText(oldUnit);
                        m_Unitchanged = false;
                    }
                }
                else
                {
                    // The placeholder is ignored and the row keeps its previous unit.
                    m_Unitchanged = false;
                }
            }
            else
            {
                m_Unitchanged = false;
            }
        }
        #endregion
    }
}
