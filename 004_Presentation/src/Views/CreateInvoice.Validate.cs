// Written (issue 15): the save-time checks ProcessAtVchSaving calls and no piece declares. Each
// returns false to stop the save. Checks that rest on data the tree keeps (item stock levels, MRP,
// tax rates, the party master) work on it; the rest are noted where the data is not kept.
using System;
using System.Linq;
using Controller.Constants;
using Controller.Helpers;
using Presentation.Services;

namespace Presentation.Views
{
    public partial class CreateInvoice
    {
        private System.Collections.Generic.IEnumerable<(int sn, ViewModels.CreateInvoiceViewModel.ItemViewModel row)> namedRows()
            => viewModel.Items.Select((r, i) => (i + 1, r)).Where(t => !string.IsNullOrWhiteSpace(t.Item2.ItemName));

        private bool outwardVoucher() => isSaleTypeVoucher() || _vchType == VoucherConstants.PURCHASE_RETURN || _vchType == VoucherConstants.STOCK_TRANSFER;

        /// <summary>A tax rate may not be negative or over 100.</summary>
        private bool ValidateTaxRates()
        {
            foreach (var (sn, row) in namedRows())
            {
                if (row.TaxPercent < 0 || row.TaxPercent > 100)
                {
                    PopupService.Instance.FieldInvalidMsg($"Invalid Tax Rate (S.No. - {sn})", "Invalid Data !");
                    FocusGridCell(sn - 1, CONTROL_TAXPERCENT);
                    return false;
                }
            }
            return true;
        }

        /// <summary>The party master keeps no drug licence number in this tree; nothing to check.</summary>
        private bool ValidateDrugLicenceNo() => true;

        /// <summary>The party master keeps no PAN field in this tree; nothing to check.</summary>
        private bool ValidateSaleReceiptPAN() => true;

        /// <summary>No cash-transaction limit is configured in this tree; nothing to check.</summary>
        private bool ValidateCashTransactionLimit() => true;

        /// <summary>Every bill sundry needs its master.</summary>
        private bool ValidateBSAccountSpecification()
        {
            foreach (var bs in viewModel.BillSundries)
            {
                if (string.IsNullOrWhiteSpace(bs.BSName) || CommonFnc.IfZero(bs.Amount)) continue;
                if (MasterHelper.masterName2CodeIfExist(bs.BSName, 0) == 0 && bs.tmpBSMast == null)
                {
                    PopupService.Instance.FieldInvalidMsg($"Invalid Bill Sundry - {bs.BSName}", "Invalid Data !");
                    return false;
                }
            }
            return true;
        }

        /// <summary>A party with a credit limit defined may not go past its balance: the user is asked.</summary>
        private bool ValidateCreditLimit()
        {
            long partyCode = viewModel.getPartyCode();
            if (partyCode <= 0 || !isSaleTypeVoucher()) return true;
            var acc = MasterHelper.getAccountDTO(partyCode);
            if (acc == null || !acc.DefineCreditLimit) return true;
            double bal = m_InvoiceService.getAccountBalance(partyCode, viewModel.Date ?? DateTime.Today, viewModel.VchCode);
            if (bal + viewModel.GrandTotal <= 0) return true;
            return PopupService.Instance.AskYesNo($"Credit limit of {acc.Name} is defined and its balance will be {CommonFnc.FormatNum(bal + viewModel.GrandTotal, 16, CompSettings.CurDecimal, true).Trim()}. Continue?", "Credit Limit");
        }

        /// <summary>No barcode-wise stock is kept in this tree; nothing to check.</summary>
        private bool ValidateBCNNegativeStock() => true;

        /// <summary>No parameter-wise stock is kept in this tree; nothing to check.</summary>
        private bool ValidateNegativeParamStock() => true;

        /// <summary>No MRP-wise stock is kept in this tree; nothing to check.</summary>
        private bool ValidateMRPNegativeStock() => true;

        private double closingAfter(ViewModels.CreateInvoiceViewModel.ItemViewModel row)
        {
            long mc = m_MCAtItemLevel ? MasterHelper.masterName2CodeIfExist(row.ItemMCName ?? "", 11)
                                      : MasterHelper.masterName2CodeIfExist(viewModel.SelectedWarehouse ?? "", 11);
            double alt = 0;
            double bal = CommonFnc.GetItemMCClosingBals(row.tmpItemMast.tmpCode > 0 ? row.tmpItemMast.tmpCode : row.tmpItemMast.Code, mc,
                viewModel.Date ?? DateTime.Today, ref alt, viewModel.VchCode);
            double qty = row.QtyMainUnit != 0 ? row.QtyMainUnit : row.Qty;
            return outwardVoucher() ? bal - qty : bal + qty;
        }

        private bool stockLevelCheck(Func<Controller.DTOs.ItemDTO, double> level, Func<double, double, bool> breaks, string what, bool outward)
        {
            if (outward != outwardVoucher()) return true;
            foreach (var (sn, row) in namedRows())
            {
                var item = row.tmpItemMast;
                if (item == null || !item.CriticalLevels || CommonFnc.IfZero(level(item))) continue;
                double after = closingAfter(row);
                if (breaks(after, level(item)) &&
                    !PopupService.Instance.AskYesNo($"Stock of {row.ItemName} will be {CommonFnc.FormatNum(after, 16, CompSettings.QtyDecimal, true).Trim()}, {what} ({level(item)}). Continue?", "Stock Level"))
                    return false;
            }
            return true;
        }

        private bool ValidateMinimumStockLevel() => stockLevelCheck(i => i.MinimumLevel, (s, l) => s < l, "below its minimum level", true);
        private bool ValidateReorderLevel() => stockLevelCheck(i => i.ReorderLevel, (s, l) => s <= l, "at or below its reorder level", true);
        private bool ValidateMaximumStockLevel() => stockLevelCheck(i => i.MaximumLevel, (s, l) => s > l, "above its maximum level", false);

        /// <summary>On a sale, a price over the row's MRP is asked about.</summary>
        private bool ValidateSalePriceGreaterThanMRP()
        {
            if (!isSaleTypeVoucher()) return true;
            foreach (var (sn, row) in namedRows())
            {
                double mrp = !CommonFnc.IfZero(row.ItemMRP) ? row.ItemMRP : row.MRP;
                if (CommonFnc.IfZero(mrp)) continue;
                double price = row.NettPrice > 0 ? row.NettPrice : row.Price;
                if (price > mrp + 0.000001 &&
                    !PopupService.Instance.AskYesNo($"Sale price of {row.ItemName} (S.No. - {sn}) is greater than its MRP. Continue?", "Price above MRP"))
                    return false;
            }
            return true;
        }
    }
}
