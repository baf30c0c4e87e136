// Written (issue 15): the save-time checks ProcessAtVchSaving calls and no piece declares. Each
// returns false to stop the save. They follow the company's warnings configuration
// (WarningAlarmService, WarningConfigPage: 1 no action, 2 warning only, 3 don't allow) and work on
// the data the tree keeps (the party master and its balance, item stock levels, MRP, tax rates);
// where the tree keeps no data for a check, that is said at the check.
using System;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Services;

namespace Presentation.Views
{
    public partial class CreateInvoice
    {
        private const int WARN_ONLY = 2;
        private const int DONT_ALLOW = 3;

        private WarningAlarmDTO _warningAlarms;
        private WarningAlarmDTO warningAlarms
        {
            get
            {
                if (_warningAlarms == null)
                {
                    try { _warningAlarms = new WarningAlarmService().loadWarningAlarmConfiguration(CompSettings.Country); }
                    catch { _warningAlarms = null; }
                    if (_warningAlarms == null) _warningAlarms = new WarningAlarmDTO();
                }
                return _warningAlarms;
            }
        }

        /// <summary>
        /// A broken rule under a warning setting: "warning only" asks to continue, "don't allow" stops the
        /// save (a super user is asked instead when the setting says so); no action lets it pass.
        /// </summary>
        private bool warnOrStop(int setting, string message, string title)
        {
            if (setting == WARN_ONLY)
                return PopupService.Instance.AskYesNo(message + " Do you want to continue?", title);
            if (setting == DONT_ALLOW)
            {
                bool super = false;
                try { super = Domain.Users.Policies.UserPolicy.isSuperUser()(); } catch { }
                if (super && warningAlarms.TreatDontAllowAsAllowWithWarnForSuperUser)
                    return PopupService.Instance.AskYesNo(message + " Do you want to continue?", title);
                PopupService.Instance.ShowError(title, message);
                return false;
            }
            return true;
        }

        private System.Collections.Generic.IEnumerable<(int sn, ViewModels.CreateInvoiceViewModel.ItemViewModel row)> namedRows()
            => viewModel.Items.Select((r, i) => (i + 1, r)).Where(t => !string.IsNullOrWhiteSpace(t.Item2.ItemName));

        private bool outwardVoucher() => isSaleTypeVoucher() || _vchType == VoucherConstants.PURCHASE_RETURN || _vchType == VoucherConstants.STOCK_TRANSFER;

        /// <summary>A tax rate below 0 or over 100 (InvalidTaxRate setting).</summary>
        private bool ValidateTaxRates()
        {
            foreach (var (sn, row) in namedRows())
            {
                if (row.TaxPercent < 0 || row.TaxPercent > 100 || row.TaxPercent1 < 0 || row.TaxPercent1 > 100)
                {
                    FocusGridCell(sn - 1, CONTROL_TAXPERCENT);
                    if (!warnOrStop(warningAlarms.InvalidTaxRate, $"Invalid Tax Rate of {row.ItemName} (S.No. - {sn}).", "Invalid Tax Rate"))
                        return false;
                }
            }
            return true;
        }

        /// <summary>The party master keeps no drug licence number in this tree, so the DrugLiceNo setting has nothing to test.</summary>
        private bool ValidateDrugLicenceNo() => true;

        /// <summary>The party master keeps no PAN in this tree, so the SaleReceiptPAN setting has nothing to test.</summary>
        private bool ValidateSaleReceiptPAN() => true;

        /// <summary>A cash sale or purchase of the specified cash amount or more (CashTranGreaterThanSpecifiedAmt / CashAmt).</summary>
        private bool ValidateCashTransactionLimit()
        {
            var cfg = warningAlarms;
            if (cfg.CashTranGreaterThanSpecifiedAmt != WARN_ONLY && cfg.CashTranGreaterThanSpecifiedAmt != DONT_ALLOW) return true;
            if (CommonFnc.IfZero(cfg.CashAmt)) return true;
            long partyCode = viewModel.getPartyCode();
            var acc = partyCode > 0 ? MasterHelper.getAccountDTO(partyCode) : null;
            if (acc == null || !MasterHelper.ifCash(acc.tmpParentGrpCode)) return true;
            if (Math.Abs(viewModel.GrandTotal) < cfg.CashAmt) return true;
            return warnOrStop(cfg.CashTranGreaterThanSpecifiedAmt,
                $"Your daily Cash transaction limit of {CompSettings.CurSymbol} {CommonFnc.FormatNum(cfg.CashAmt, 15, CompSettings.CurDecimal, true).Trim()} has been exceeded.",
                "Cash Transaction Limit");
        }

        /// <summary>Every bill sundry with an amount needs its master.</summary>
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

        /// <summary>
        /// On a sale, a party whose master defines a credit limit and whose balance with this voucher
        /// is a debit (CreditLimit setting).
        /// </summary>
        private bool ValidateCreditLimit()
        {
            long partyCode = viewModel.getPartyCode();
            if (partyCode <= 0 || !isSaleTypeVoucher()) return true;
            var acc = MasterHelper.getAccountDTO(partyCode);
            if (acc == null || !acc.DefineCreditLimit) return true;
            double bal = -m_InvoiceService.getAccountBalance(partyCode, viewModel.Date ?? DateTime.Today, viewModel.VchCode); // what the party owes (the balance is credit positive)
            if (bal + viewModel.GrandTotal <= 0) return true;
            return warnOrStop(warningAlarms.CreditLimit,
                $"Credit limit of {acc.Name} is defined and its balance will be {CommonFnc.FormatNum(bal + viewModel.GrandTotal, 16, CompSettings.CurDecimal, true).Trim()}.",
                "Credit Limit");
        }

        /// <summary>No barcode-wise stock is kept in this tree, so the NegativeStock setting has nothing to test per barcode.</summary>
        private bool ValidateBCNNegativeStock() => true;

        /// <summary>No parameter-wise stock is kept in this tree, so the NegativeStock setting has nothing to test per parameter.</summary>
        private bool ValidateNegativeParamStock() => true;

        /// <summary>No MRP-wise stock is kept in this tree, so the NegativeStock setting has nothing to test per MRP.</summary>
        private bool ValidateMRPNegativeStock() => true;

        /// <summary>The item's stock in the row's warehouse after this voucher.</summary>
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

        /// <summary>Items keeping critical levels whose stock after the voucher breaks the level (on the voucher's direction).</summary>
        private bool stockLevelCheck(int setting, Func<ItemDTO, double> level, Func<double, double, bool> breaks, string what, bool outward)
        {
            if (setting != WARN_ONLY && setting != DONT_ALLOW) return true;
            if (outward != outwardVoucher()) return true;
            foreach (var (sn, row) in namedRows())
            {
                var item = row.tmpItemMast;
                if (item == null || !item.CriticalLevels || CommonFnc.IfZero(level(item))) continue;
                double after = closingAfter(row);
                if (breaks(after, level(item)) &&
                    !warnOrStop(setting, $"Stock of {row.ItemName} will be {CommonFnc.FormatNum(after, 16, CompSettings.QtyDecimal, true).Trim()}, {what} ({level(item)}).", "Stock Level"))
                    return false;
            }
            return true;
        }

        private bool ValidateMinimumStockLevel() => stockLevelCheck(warningAlarms.MinimumLevel, i => i.MinimumLevel, (s, l) => s < l, "below its minimum level", true);
        private bool ValidateReorderLevel() => stockLevelCheck(warningAlarms.ReorderLevel, i => i.ReorderLevel, (s, l) => s <= l, "at or below its reorder level", true);
        private bool ValidateMaximumStockLevel() => stockLevelCheck(warningAlarms.MaximumLevel, i => i.MaximumLevel, (s, l) => s > l, "above its maximum level", false);

        /// <summary>On a sale, a price over the row's MRP (SalePriceGreaterThanMRP setting).</summary>
        private bool ValidateSalePriceGreaterThanMRP()
        {
            if (!isSaleTypeVoucher()) return true;
            foreach (var (sn, row) in namedRows())
            {
                double mrp = !CommonFnc.IfZero(row.ItemMRP) ? row.ItemMRP : row.MRP;
                if (CommonFnc.IfZero(mrp)) continue;
                double price = row.NettPrice > 0 ? row.NettPrice : row.Price;
                if (price > mrp + 0.000001 &&
                    !warnOrStop(warningAlarms.SalePriceGreaterThanMRP, $"Sale price of {row.ItemName} (S.No. - {sn}) is greater than its MRP.", "Price above MRP"))
                    return false;
            }
            return true;
        }
    }
}
