// The save-time checks ProcessAtVchSaving calls and no piece declares. Each
// returns false to stop the save. They follow the company's warnings configuration
// (WarningAlarmService, WarningConfigPage: 1 no action, 2 warning only, 3 don't allow) and work on
// the data the tree keeps (the party master, its address and balance, item stock levels, the stock of
// barcodes, parameters and MRPs, tax rates).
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

        /// <summary>On a sale, a party whose address keeps no drug licence number (DrugLiceNo setting).</summary>
        private bool ValidateDrugLicenceNo()
        {
            if (!isSaleTypeVoucher() || (warningAlarms.DrugLiceNo != WARN_ONLY && warningAlarms.DrugLiceNo != DONT_ALLOW)) return true;
            var acc = MasterHelper.getAccountDTO(viewModel.getPartyCode());
            if (acc == null || !MasterHelper.ifParty(acc.tmpParentGrpCode)) return true;
            if (!CommonFnc.blankStr(acc.Address?.DLNo) || !CommonFnc.blankStr(acc.Address?.DLNo2)) return true;
            return warnOrStop(warningAlarms.DrugLiceNo, $"Drug Licence No. of {acc.Name} is not specified.", "Sale without Drug Licence");
        }

        /// <summary>
        /// On a sale, a party without PAN for the amount SRAmt or more (SaleReceiptPAN setting), picked as the account
        /// vouchers pick it (CreateAccVchSingleEntryViewModel.SaveGates.cs): a PAN-applicable group, dealer type 5 exempt, a party
        /// of another country skipped.
        /// </summary>
        private bool ValidateSaleReceiptPAN()
        {
            var cfg = warningAlarms;
            if (!isSaleTypeVoucher() || (cfg.SaleReceiptPAN != WARN_ONLY && cfg.SaleReceiptPAN != DONT_ALLOW)) return true;
            var acc = MasterHelper.getAccountDTO(viewModel.getPartyCode());
            if (acc == null || !MasterHelper.ifPANApplicable(acc.tmpParentGrpCode)) return true;
            int.TryParse(acc.TypeOfDealerGST, out int dealerType);
            if (dealerType == 5) return true;
            if (CompSettings.Country == 1 && acc.Address != null && acc.Address.CountryCode != MasterHelper.masterName2CodeIfExist(CommonFnc.countryCode2Name(1), MasterConstants.COUNTRY_MAST)) return true;
            if (!CommonFnc.blankStr(acc.Address?.ITPAN) || Math.Abs(viewModel.GrandTotal) < cfg.SRAmt) return true;
            return warnOrStop(cfg.SaleReceiptPAN,
                $"You should not transact with Account - {acc.Name} for Amount >= {CommonFnc.formatNum(cfg.SRAmt, 15, CompSettings.CurDecimal, false, false)} , due to unavailability of PAN.",
                "Party without PAN !!");
        }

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

        /// <summary>
        /// On an outward voucher, what the lines take of each barcode, parameter combination or MRP (grouped by key) that
        /// leaves its stock (stockOf, this voucher left out) below 0: setting 2 warns, 3 stops.
        /// </summary>
        private bool negativeStockCheck<TKey>(int setting, System.Collections.Generic.IEnumerable<(TKey key, string name, double qty)> taken, Func<TKey, double> stockOf, string title)
        {
            if ((setting != WARN_ONLY && setting != DONT_ALLOW) || !outwardVoucher()) return true;
            foreach (var g in taken.GroupBy(t => t.key))
            {
                double after = stockOf(g.Key) - g.Sum(t => t.qty);
                if (after < -0.0005 && !warnOrStop(setting, $"Stock of {g.First().name} will be {CommonFnc.FormatNum(after, 16, CompSettings.QtyDecimal, true).Trim()}.", title))
                    return false;
            }
            return true;
        }

        /// <summary>The barcode/parameter setting (BCNNegativeStock: 0 allow, 1 don't allow, 2 allow with warning) as a warning setting.</summary>
        private static int bcnParamSetting() => CompSettings.BCNNegativeStock == 1 ? DONT_ALLOW : CompSettings.BCNNegativeStock == 2 ? WARN_ONLY : 0;

        /// <summary>The lines' parameter rows (ParamStockEntries, as InvoiceRepository writes them) with their item, warehouse and quantity.</summary>
        private System.Collections.Generic.IEnumerable<(long item, long mc, ParamStockDetails p, double qty)> paramRows()
            => namedRows().Where(t => t.row.ParamStockEntries?.Count > 0).SelectMany(t => t.row.ParamStockEntries.Where(p => p != null)
                .Select(p => (rowItemCode(t.row), rowMC(t.row), p, Math.Abs(p.MainQty != 0 ? p.MainQty : p.Qty))));

        private static string bcnOf(ParamStockDetails p) => string.IsNullOrEmpty(p.BCN) ? p.BarcodeNo : p.BCN;

        /// <summary>A barcode whose stock at the warehouse goes below 0 (barcode/parameter negative-stock setting).</summary>
        private bool ValidateBCNNegativeStock()
        {
            var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>();
            DateTime date = viewModel.Date ?? DateTime.Today;
            return negativeStockCheck(bcnParamSetting(),
                paramRows().Where(r => !string.IsNullOrWhiteSpace(bcnOf(r.p))).Select(r =>
                    ((bcnOf(r.p).Trim().ToUpperInvariant(), r.mc, CompSettings.MaintainMultipleMRPwithBCN ? r.p.MRP : 0), "Barcode " + bcnOf(r.p), r.qty)),
                k => repo.getBCNClosingStock(k.Item1, k.mc, date, k.Item3, 0, viewModel.VchCode, false).Item1, "Negative Barcode Stock");
        }

        /// <summary>A parameter combination whose stock at the warehouse goes below 0 (barcode/parameter negative-stock setting).</summary>
        private bool ValidateNegativeParamStock()
        {
            var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>();
            DateTime date = viewModel.Date ?? DateTime.Today;
            string norm(string v) => (v ?? "").Trim().ToUpperInvariant();
            return negativeStockCheck(bcnParamSetting(),
                paramRows().Where(r => string.IsNullOrWhiteSpace(bcnOf(r.p))).Select(r =>
                    ((r.item, r.mc, norm(r.p.Param1), norm(r.p.Param2), norm(r.p.Param3), norm(r.p.Param4), norm(r.p.Param5), CompSettings.MaintainMRPwithParam ? r.p.MRP : 0),
                     string.Join(", ", new[] { r.p.Param1, r.p.Param2, r.p.Param3, r.p.Param4, r.p.Param5 }.Where(v => !string.IsNullOrWhiteSpace(v))), r.qty)),
                k => repo.getParamClosingStock(k.item, k.mc, date, k.Item3, k.Item4, k.Item5, k.Item6, k.Item7, k.Item8, 0, viewModel.VchCode, false).Item1, "Negative Parameter Stock");
        }

        /// <summary>
        /// An item kept MRP-wise whose stock at the line's MRP in the warehouse goes below 0 (MRPNegativeStock: 0 don't
        /// allow, 1 allow, 2 allow with warning).
        /// </summary>
        private bool ValidateMRPNegativeStock()
        {
            if (!CompSettings.EnableMRPWiseStock) return true;
            var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>();
            DateTime date = viewModel.Date ?? DateTime.Today;
            int setting = CompSettings.MRPNegativeStock == 0 ? DONT_ALLOW : CompSettings.MRPNegativeStock == 2 ? WARN_ONLY : 0;
            return negativeStockCheck(setting,
                namedRows().Where(t => t.row.tmpItemMast?.EnableMRPWiseStock == true && !CommonFnc.IfZero(t.row.ItemMRP)).Select(t =>
                    ((rowItemCode(t.row), rowMC(t.row), t.row.ItemMRP), $"{t.row.ItemName} (MRP {t.row.ItemMRP})", t.row.QtyMainUnit != 0 ? t.row.QtyMainUnit : t.row.Qty)),
                k => repo.getMRPClosingStock(k.Item1, k.Item2, date, k.ItemMRP, 0, false, viewModel.VchCode).Item1, "Negative MRP Stock");
        }

        private static long rowItemCode(ViewModels.CreateInvoiceViewModel.ItemViewModel row)
            => row.tmpItemMast == null ? MasterHelper.masterName2CodeIfExist(row.ItemName ?? "", MasterConstants.ITEM_MAST)
                : row.tmpItemMast.tmpCode > 0 ? row.tmpItemMast.tmpCode : row.tmpItemMast.Code;

        /// <summary>The row's warehouse: a stock transfer's source (its Party box), else the row's own with material
        /// centres at item level, else the voucher's.</summary>
        private long rowMC(ViewModels.CreateInvoiceViewModel.ItemViewModel row)
            => _vchType == VoucherConstants.STOCK_TRANSFER ? MasterHelper.masterName2CodeIfExist(viewModel.Party ?? "", MasterConstants.MC_MAST)
             : m_MCAtItemLevel ? MasterHelper.masterName2CodeIfExist(row.ItemMCName ?? "", MasterConstants.MC_MAST)
                               : MasterHelper.masterName2CodeIfExist(viewModel.SelectedWarehouse ?? "", MasterConstants.MC_MAST);

        /// <summary>The item's stock in the row's warehouse after this voucher.</summary>
        private double closingAfter(ViewModels.CreateInvoiceViewModel.ItemViewModel row)
        {
            long mc = rowMC(row);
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
