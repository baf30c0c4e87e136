/*
 * Reorders the invoice's item rows and runs the pre-save checks for the invoice page. Sorting
 * takes the rows that have an item name, orders them by the chosen key and renumbers SrNo. It then
 * pads the list with blank rows and redraws the grid and totals from the view model. Each Validate
 * method returns true to let the save go on, or false after one popup for the first problem it
 * meets. Most checks skip rows with a blank item name, and they pass when the view model or the
 * config they read is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using BusyGrid = Presentation.Controls.BusyGrid;
using QuaraNex = Presentation.Controls.QuaraNex;

namespace Presentation.Views
{
    public partial class CreateInvoice : Page
    {
        // Sorting method
        private void getSortedItem(int sortedType)
        {
            // An absent or empty item list gives nothing to sort, so the grid is left as it is.
            if (viewModel?.Items == null || viewModel.Items.Count == 0)
                return;

            // Only named rows take part. Rows with a blank name are dropped here and come back at
            // the end as fresh empty rows.
            List<CreateInvoiceViewModel.ItemViewModel> sortList = viewModel.Items
                .Where(i => !string.IsNullOrWhiteSpace(i.ItemName))
                .ToList();

            // A single named row can't change order, so the rebuild, grid refresh and totals
            // recalculation are skipped.
            if (sortList.Count <= 1)
                return;

            // Every text key uses an ordinal ignore-case comparer, so "apple" and "Apple" sort
            // together whatever the current culture is.
            var comparer = StringComparer.OrdinalIgnoreCase;
            List<CreateInvoiceViewModel.ItemViewModel> sortedList;

            switch (sortedType)
            {
                case 1:
                    sortedList = sortList.OrderBy(i => i.ItemName ?? "", comparer).ToList();
                    break;
                case 9:
                    sortedList = sortList.OrderBy(i => i.Alias ?? "", comparer).ToList();
                    break;
                case 2:
                    // This orders by group name, with item name breaking ties. An item with no
                    // master or group sorts on "" and so comes first.
                    sortedList = sortList.OrderBy(i => i.tmpItemMast?.ParentGrpName ?? "", comparer)
                        .ThenBy(i => i.ItemName ?? "", comparer).ToList();
                    break;
                // The first key maps a missing scheme or a tmpSMCode of 0 to 1 and any other code
                // to 0. For codes 5, 0 and 3 the keys are 0, 1 and 0, so the rows with 5 and 3
                // come first, ordered by SMName, and the unschemed row comes last.
                case 10:
                    // Scheme name - items with a scheme go first, then alphabetical, then item name
                    sortedList = sortList.OrderBy(i => (i.tmpSchemeInfo?.tmpSMCode ?? 0) == 0 ? 1 : 0)
                        .ThenBy(i => i.tmpSchemeInfo?.SMName ?? "", comparer)
                        .ThenBy(i => i.ItemName ?? "", comparer).ToList();
                    break;
                case 3:
                    sortedList = sortList.OrderBy(i => i.ItemMCName ?? "", comparer)
                        .ThenBy(i => i.ItemName ?? "", comparer).ToList();
                    break;
                case 4:
                    sortedList = sortList.OrderBy(i => i.AF ?? "", comparer)
                        .ThenBy(i => i.ItemName ?? "", comparer).ToList();
                    break;
                case 5:
                    sortedList = sortList.OrderBy(i => i.tmpItemMast?.OFInfo?.OF?.OF0 ?? "", comparer)
                        .ThenBy(i => i.ItemName ?? "", comparer).ToList();
                    break;
                case 6:
                    sortedList = sortList.OrderBy(i => i.tmpItemMast?.OFInfo?.OF?.OF1 ?? "", comparer)
                        .ThenBy(i => i.ItemName ?? "", comparer).ToList();
                    break;
                case 11:
                    // Shortfall sort - positive qty items first, then negative
                    var positiveQty = sortList.Where(i => i.Qty >= 0.000000001 || CommonFnc.ifZero(i.Qty)).ToList();
                    var negativeQty = sortList.Where(i => i.Qty < -0.000000001).ToList();
                    positiveQty.AddRange(negativeQty);
                    sortedList = positiveQty;
                    break;
                case 7:
                case 8:
                // Types 7, 8 and any other value return here and leave the items, the grid and the
                // totals unchanged.
                default:
                    return;
            }

            // Update the viewModel items
            int oldCount = viewModel.Items.Count - sortedList.Count;
            // oldCount is the number of blank-name rows dropped before sorting, so clearing and
            // refilling keeps the row count. For example, 10 rows with 4 named give 4 sorted rows
            // followed by 6 new empty rows.
            viewModel.Items.Clear();
            for (int i = 0; i < sortedList.Count; i++)
            {
                // SrNo is reassigned from 1 in the new order, so serial numbers follow the
                // displayed position.
                sortedList[i].SrNo = i + 1;
                viewModel.Items.Add(sortedList[i]);
            }
            // Add empty rows to fill grid
            for (int i = 0; i < oldCount; i++)
            {
                viewModel.Items.Add(new CreateInvoiceViewModel.ItemViewModel());
            }

            // The grid is redrawn from the rebuilt list before the totals are recalculated with
            // true.
            RefreshItemGridFromViewModel();
            viewModel.calculateTotals(true);
        }

        // Validation method - Deactive Item Name checking
        private bool ValidateDeactivatedItems()
        {
            if (viewModel?.Items == null)
                return true;

            // An index loop lets the message report the position i + 1. Blank rows count toward
            // that number.
            for (int i = 0; i < viewModel.Items.Count; i++)
            {
                var item = viewModel.Items[i];
                if (!string.IsNullOrWhiteSpace(item.ItemName))
                {
                    var itemMast = item.tmpItemMast;
                    // Comparing with true treats a row without an item master as active.
                    if (itemMast?.MasterDeactive == true)
                    {
                        PopupService.Instance.ShowError(
                            "Can't Save!",
                            string.Format("Item: {0} at Srno: {1} is deactivated.", item.ItemName, i + 1));
                        // The check stops at the first deactivated item, so only one message is
                        // shown.
                        return false;
                    }
                }
            }
            return true;
        }

        // Validation method - Deactive Party checking
        private bool ValidateDeactivatedParty()
        {
            if (viewModel == null)
                return true;

            // The party check runs only when ShowParty is true. Otherwise this check passes.
            var isCashSale = viewModel.ShowParty;
            if (!isCashSale)
                return true;

            var partyName = viewModel.Party;
            if (string.IsNullOrWhiteSpace(partyName))
                return true;

            // The party name is resolved to an account code. A name with no matching account (code
            // <= 0) passes this check.
            long partyCode = MasterHelper.masterName2CodeIfExist(partyName, MasterConstants.ACC_MAST);
            if (partyCode <= 0)
                return true;
                
            var party = MasterHelper.getAccountDTO(partyCode);
            if (party?.MasterDeactive == true)
            {
                PopupService.Instance.ShowError(
                    "Invalid Party",
                    string.Format("Selected party \"{0}\" is deactivated. Please choose an active party to save this voucher.", partyName));
                // Focus goes back to the party box so another party can be picked right away.
                txtParty?.Focus();
                return false;
            }
            return true;
        }

        // Validation method - Duplicate Batch No checking
        private bool ValidateDuplicateBatch()
        {
            if (viewModel?.Items == null)
                return true;

            // Rows are grouped by item master code. Rows with no master all share key 0, so their
            // batch numbers are compared against each other even across different item names.
            var itemGroups = viewModel.Items
                .Where(i => !string.IsNullOrWhiteSpace(i.ItemName) && !string.IsNullOrWhiteSpace(i.BatchNo))
                .GroupBy(i => i.tmpItemMast?.tmpCode ?? 0);

            foreach (var group in itemGroups)
            {
                var batchNos = group.Select(i => i.BatchNo).ToList();
                // Batch numbers are matched with default string equality, which is exact and
                // case-sensitive. For example, B1, B2, B1 yields [B1], while "B1" and "b1" do not
                // clash.
                var duplicateBatches = batchNos.GroupBy(b => b).Where(g => g.Count() > 1).Select(g => g.Key).ToList();

                if (duplicateBatches.Any())
                {
                    // Only the first group with duplicates is reported, and the message names that
                    // group's first row.
                    var firstItem = group.First();
                    PopupService.Instance.ShowError(
                        "Duplicate Batch!",
                        "Item: " + firstItem.ItemName + " has duplicate batch entries: " + string.Join(", ", duplicateBatches));
                    return false;
                }
            }
            return true;
        }

        // Validation method - Non Zero Qty / Amount checking
        private bool ValidateZeroQtyAmount()
        {
            if (viewModel?.VchConfig == null)
                return true;

            var config = viewModel.VchConfig;
            // The whole check is off unless DisAllowZeroQtyAmt is set and its detailed config
            // exists.
            if (!config.DisAllowZeroQtyAmt)
                return true;

            var disAllowZeroQty = config.DisAllowZeroQtyAmtConfig;
            if (disAllowZeroQty == null)
                return true;

            // Check overall voucher amount
            var totalQty = viewModel.Items.Sum(i => i.Qty);
            // These sums cover every row, named or blank.
            var totalFreeQty = viewModel.Items.Sum(i => i.FreeQty);
            var totalAltQty = viewModel.Items.Sum(i => i.AltQty);
            var netTotal = viewModel.GrandTotal;

            if (disAllowZeroQty.ZeroVoucherQty)
            {
                // With alternate units, voucher qty counts as zero only when both the alt total
                // and main plus free qty are within 1e-9 of zero. For example, Qty 0, FreeQty 0
                // and AltQty 2 passes.
                if (CompSettings.AlternateUnit)
                {
                    if (Math.Abs(totalAltQty) < 0.000000001 && Math.Abs(totalQty + totalFreeQty) < 0.000000001)
                    {
                        PopupService.Instance.FieldInvalidMsg(
                            "Voucher Qty Should Not Be Zero.",
                            "Invalid Data !!");
                        return false;
                    }
                }
                else
                {
                    // Free qty counts toward the voucher qty, so Qty 0 with FreeQty 5 passes.
                    if (Math.Abs(totalQty + totalFreeQty) < 0.000000001)
                    {
                        PopupService.Instance.FieldInvalidMsg(
                            "Voucher Qty Should Not Be Zero.",
                            "Invalid Data !!");
                        return false;
                    }
                }
            }

            // The grand total is tested against the same 1e-9 tolerance as the quantities.
            if (disAllowZeroQty.ZeroVoucherAmount && Math.Abs(netTotal) < 0.000000001)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Voucher Amount Should Not Be Zero.",
                    "Invalid Data !!");
                return false;
            }

            // Check item-level validations
            for (int i = 0; i < viewModel.Items.Count; i++)
            {
                var item = viewModel.Items[i];
                if (string.IsNullOrWhiteSpace(item.ItemName))
                    continue;

                var rowNum = i + 1;

                // Row rules run in a fixed order: qty, alt qty, price, alt price, list price, net
                // price, then amount. The first rule to fail on the first failing row decides the
                // message.
                if (disAllowZeroQty.ZeroItemQty && Math.Abs(item.Qty) < 0.000000001)
                {
                    PopupService.Instance.FieldInvalidMsg(
                        "Qty Should Not Be Zero (At Row No. - " + rowNum + " )",
                        "Invalid Data !!");
                    return false;
                }

                if (disAllowZeroQty.ZeroItemAltQty && CompSettings.AlternateUnit)
                {
                    // Unit names are preferred over unit codes, and a row with no master gets "".
                    var altUnit = item.tmpItemMast?.AltUnitName ?? item.tmpItemMast?.AltUnit ?? "";
                    var mainUnit = item.tmpItemMast?.MainUnitName ?? item.tmpItemMast?.MainUnit ?? "";
                    // The alt-qty rule applies only when the item has an alt unit that differs,
                    // ignoring case, from its main unit.
                    if (!string.IsNullOrEmpty(altUnit) && !string.Equals(altUnit, mainUnit, StringComparison.OrdinalIgnoreCase))
                    {
                        // A row fails when its chosen unit isn't the alt unit and its QtyAltUnit
                        // is zero.
                        if (!string.Equals(item.Unit ?? "", altUnit, StringComparison.OrdinalIgnoreCase) && Math.Abs(item.QtyAltUnit) < 0.000000001)
                        {
                            PopupService.Instance.FieldInvalidMsg(
                                "Alt. Qty Should Not Be Zero  (At Row No. - " + rowNum + " )",
                                "Invalid Data !!");
                            return false;
                        }
                    }
                }

                if (disAllowZeroQty.ZeroItemPrice && Math.Abs(item.Price) < 0.000000001)
                {
                    PopupService.Instance.FieldInvalidMsg(
                        "Price Should Not Be Zero  (At Row No. - " + rowNum + " )",
                        "Invalid Data !!");
                    return false;
                }

                if (disAllowZeroQty.ZeroItemAltPrice && CompSettings.AlternateUnit)
                {
                    var altUnit = item.tmpItemMast?.AltUnitName ?? item.tmpItemMast?.AltUnit ?? "";
                    var mainUnit = item.tmpItemMast?.MainUnitName ?? item.tmpItemMast?.MainUnit ?? "";
                    if (!string.IsNullOrEmpty(altUnit) && !string.Equals(altUnit, mainUnit, StringComparison.OrdinalIgnoreCase))
                    {
                        if (!string.Equals(item.Unit ?? "", altUnit, StringComparison.OrdinalIgnoreCase) && Math.Abs(item.PriceAltUnit) < 0.000000001)
                        {
                            PopupService.Instance.FieldInvalidMsg(
                                "Alt. Price Should Not Be Zero  (At Row No. - " + rowNum + " )",
                                "Invalid Data !!");
                            return false;
                        }
                    }
                }

                // With itemwise discount on, ListPrice is also held to the ZeroItemPrice flag and
                // uses the same price message.
                if (config.ItemwiseDiscount && disAllowZeroQty.ZeroItemPrice && Math.Abs(item.ListPrice) < 0.000000001)
                {
                    PopupService.Instance.FieldInvalidMsg(
                        "Price Should Not Be Zero  (At Row No. - " + rowNum + " )",
                        "Invalid Data !!");
                    return false;
                }

                // With itemwise markup on, the net price after discount is checked under the same
                // flag.
                if (config.ItemwiseMarkup && disAllowZeroQty.ZeroItemPrice && Math.Abs(item.tmpNettPriceAfterDiscount) < 0.000000001)
                {
                    PopupService.Instance.FieldInvalidMsg(
                        "Price Should Not Be Zero  (At Row No. - " + rowNum + " )",
                        "Invalid Data !!");
                    return false;
                }

                // Amount is the last rule tested for each row.
                if (disAllowZeroQty.ZeroItemAmount && Math.Abs(item.Amount) < 0.000000001)
                {
                    PopupService.Instance.FieldInvalidMsg(
                        "Amount Should Not Be Zero  (At Row No. - " + rowNum + " )",
                        "Invalid Data !!");
                    return false;
                }
            }
            return true;
        }

        // Mandatory field checks - row-by-row pre-save validation
        private bool ValidateMandatoryFields()
        {
            if (viewModel?.Items == null)
                return true;

            for (int i = 0; i < viewModel.Items.Count; i++)
            {
                var item = viewModel.Items[i];
                if (string.IsNullOrWhiteSpace(item.ItemName))
                    continue;

                int rowNum = i + 1;

                // Unit
                if (string.IsNullOrWhiteSpace(item.Unit))
                {
                    PopupService.Instance.ShowError("Mandatory Field Missing",
                        string.Format("Unit is mandatory for Item: {0} at Srno: {1}.", item.ItemName, rowNum));
                    FocusGridCell(i, 7);
                    return false;
                }

                // Price or Amount
                if (CommonFnc.IfZero(item.Price) && CommonFnc.IfZero(item.Amount))
                {
                    if (viewModel.VchConfig?.DisAllowZeroQtyAmtConfig?.ZeroItemAmount == true)
                    {
                        PopupService.Instance.ShowError("Mandatory Field Missing",
                            string.Format("List Price is mandatory for Item: {0} at Srno: {1}.", item.ItemName, rowNum));
                        FocusGridCell(i, CONTROL_PRICE);
                        return false;
                    }
                }

                // Batch No (batch-by-batch items, only for applicable voucher types)
                if (CompSettings.BatchByBatch &&
                    item.tmpItemMast?.BatchByBatch == true &&
                    viewModel.VchType != VoucherConstants.SALE_QUOTATION &&
                    viewModel.VchType != VoucherConstants.PURCHASE_QUOTATION &&
                    viewModel.VchType != VoucherConstants.SALE_ORDER &&
                    viewModel.VchType != VoucherConstants.PURCHASE_ORDER &&
                    viewModel.VchType != VoucherConstants.PURCHASE_INDENT)
                {
                    // Batch numbers are required only for batch-by-batch items, enabled both
                    // company-wide and on the item master, outside quotations, orders and indents.
                    // For purchase, sale and their returns, a TranType of 6 waives the
                    // requirement.
                    bool isSaleCnOrPurchaseRn =
                        (viewModel.VchType == VoucherConstants.PURCHASE || viewModel.VchType == VoucherConstants.SALE ||
                         viewModel.VchType == VoucherConstants.SALE_RETURN || viewModel.VchType == VoucherConstants.PURCHASE_RETURN) &&
                        viewModel.TranType == 6;

                    if (!isSaleCnOrPurchaseRn && string.IsNullOrWhiteSpace(item.BatchNo))
                    {
                        PopupService.Instance.ShowError("Mandatory Field Missing",
                            string.Format("Batch No is mandatory for Item: {0} at Srno: {1}.", item.ItemName, rowNum));
                        FocusGridCell(i, CONTROL_BATCHNO);
                        return false;
                    }
                }
            }
            return true;
        }

        // Move focus to the item grid
        private void FocusGridCell(int row, int col)
        {
            // Only the grid as a whole receives focus; row and col are not used. Any exception
            // from Focus is swallowed, so the caller's false result stands.
            try { grdItem.Focus(); } catch { }
        }

        // Alternate currency with multi-tax check
        private bool ValidateAltCurrencyMultiTax()
        {
            if (viewModel?.STPTMast == null)
                return true;

            // Whether the currency is alternate is decided by CommonFnc.alternateCurrency from the
            // transaction currency symbol.
            bool isAltCurrency = CommonFnc.alternateCurrency(viewModel.TranCurSymbol);
            bool isMultiTax = viewModel.STPTMast.MultiTax;

            // The save is refused only when both conditions hold; either one alone passes.
            if (isAltCurrency && isMultiTax)
            {
                PopupService.Instance.ShowError("Can't Save!",
                    "Alternate Currency is not allowed in case of MultiTax Transaction.");
                return false;
            }
            return true;
        }

        // Dealer GST party type for Misc Tax Param dialog
        private int getPartyTypeOfDealerGST(long partyCode)
        {
            try
            {
                // The service call is wrapped so the Misc Tax Param dialog can still open.
                return m_InvoiceService.getPartyTypeOfDealerGST(partyCode);
            }
            catch
            {
                // Any exception yields 0, so callers can't tell a failure from a real result of 0.
                return 0;
            }
        }
    }
}
