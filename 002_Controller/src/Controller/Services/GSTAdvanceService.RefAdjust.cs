using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;

namespace Controller.Services
{
    /// <summary>
    /// Tax figures and checks of the advance-reference adjustment screen (GSTAdvanceRefAdjust): the rows are
    /// ItemGstDetDTO lines (OrgVchNo = reference, AdvanceAmt = tax-inclusive advance, TaxPercent/TaxPercent1 =
    /// CGST+SGST halves or IGST, SchgPercent = cess, AddSchgPercent = additional cess).
    /// </summary>
    public partial class GSTAdvanceService
    {
        // Record types of the screen that raise a new advance (advance on order / receipt) rather than adjust one.
        private const int RECTYPE_ADV_ON_ORDER = 56;
        private const int RECTYPE_ADV_RECEIPT = 67;
        // Sales and purchase order record types, whose advances are limited by the invoice's amount at each rate.
        private const int RECTYPE_SALES = 60;
        private const int RECTYPE_PURC_ORDER = 69;

        private static double roundCur(double value) => Math.Round(value, CompSettings.CurDecimal);

        /// <summary>
        /// Splits a tax-inclusive amount into its taxable value and the tax parts at the given rates (percent):
        /// taxable = total / (1 + sum of rates / 100), each part at its rate on the taxable value, rounded to the
        /// currency decimals; the taxable value takes the rounding remainder, so the parts add up to the total.
        /// </summary>
        public ItemGstDetDTO calculateTaxAmtsFromTotalAmt(double totalAmt, int locType, double taxRate1, double taxRate2, double cessRate, double addCessRate)
        {
            double taxable = totalAmt / (1 + (taxRate1 + taxRate2 + cessRate + addCessRate) / 100);
            var det = new ItemGstDetDTO
            {
                LocType = (short)locType,
                TaxPercent = taxRate1,
                TaxPercent1 = taxRate2,
                SchgPercent = cessRate,
                AddSchgPercent = addCessRate,
                TaxAmt = roundCur(taxable * taxRate1 / 100),
                TaxAmt1 = roundCur(taxable * taxRate2 / 100),
                SchgAmt = roundCur(taxable * cessRate / 100),
                AddSchgAmt = roundCur(taxable * addCessRate / 100),
                AdvanceAmt = totalAmt,
            };
            det.TaxableAmt = roundCur(totalAmt - det.TaxAmt - det.TaxAmt1 - det.SchgAmt - det.AddSchgAmt);
            return det;
        }

        private static bool sameRates(ItemGstDetDTO a, ItemGstDetDTO b)
            => a.TaxPercent == b.TaxPercent && a.TaxPercent1 == b.TaxPercent1 && a.SchgPercent == b.SchgPercent && a.AddSchgPercent == b.AddSchgPercent;

        /// <summary>
        /// Merges the summary's lines in place: mode 1 one line per set of rates, any other mode one line per
        /// HSN code and set of rates; the amounts of merged lines are added up.
        /// </summary>
        public void summariseGSTItemDet(VchGstSumDTO vchGstSum, int mode)
        {
            if (vchGstSum?.ItemGstDet == null) return;
            var merged = new List<ItemGstDetDTO>();
            foreach (var line in vchGstSum.ItemGstDet)
            {
                var into = merged.FirstOrDefault(m => sameRates(m, line) && (mode == 1 || string.Equals(m.HSNCode, line.HSNCode, StringComparison.OrdinalIgnoreCase)));
                if (into == null)
                {
                    merged.Add(line);
                    continue;
                }
                into.TaxableAmt += line.TaxableAmt;
                into.ActualSaleAmt += line.ActualSaleAmt;
                into.TaxAmt += line.TaxAmt;
                into.TaxAmt1 += line.TaxAmt1;
                into.SchgAmt += line.SchgAmt;
                into.AddSchgAmt += line.AddSchgAmt;
                into.StateCessAmt += line.StateCessAmt;
                into.AdvanceAmt += line.AdvanceAmt;
                into.ItemMainQty += line.ItemMainQty;
                into.ItemAltQty += line.ItemAltQty;
            }
            vchGstSum.ItemGstDet = merged;
        }

        /// <summary>
        /// The item-wise GST summary of a voucher as the voucher carries it (its GST summary, else its
        /// accounting GST summary), as a copy the screen may merge. A voucher without one has nothing to
        /// summarise: InvalidOperationException, on which the screen keeps the summary it was given.
        /// </summary>
        public VchGstSumDTO genVchGSTSumItemWiseFromVchData(InvoiceDTO vchData, STPTMastDTO stPtMast, bool consolidate)
        {
            VchGstSumDTO source = vchData?.GstVchSum != null && vchData.GstVchSum.ItemGstDet != null && vchData.GstVchSum.ItemGstDet.Count > 0
                ? vchData.GstVchSum
                : vchData?.VchGstSumAcc;
            if (source?.ItemGstDet == null || source.ItemGstDet.Count == 0)
                throw new InvalidOperationException("The voucher carries no item-wise GST summary.");
            var copy = Newtonsoft.Json.JsonConvert.DeserializeObject<VchGstSumDTO>(Newtonsoft.Json.JsonConvert.SerializeObject(source));
            if (consolidate) summariseGSTItemDet(copy, 1);
            return copy;
        }

        /// <summary>
        /// Checks the advance rows before they are saved, row by row (first failure wins, with its 1-based
        /// row): a reference and a non-zero amount; a new advance (record types 56, 67) needs a reference not
        /// yet used for the party, nor twice in the grid; an adjustment may not exceed what is pending on the
        /// reference (what this voucher adjusted before counts as pending); on a sale (60) the rates must be
        /// the invoice's, and on sales and purchase orders (60, 69) the advances at a set of rates may not
        /// exceed the invoice's amount at those rates. Then the advances together may not exceed the amount to
        /// be adjusted.
        /// </summary>
        public GridValidationResult validateGridData(List<ItemGstDetDTO> items, int recType, double partyAmount, long partyCode,
            long vchCode, VchGstSumDTO salesTaxSummary, List<ItemGstDetDTO> pendingRefs, List<ItemGstDetDTO> oldGSTJVCol)
        {
            items = items ?? new List<ItemGstDetDTO>();
            var fail = new Func<int, string, GridValidationResult>((row, msg) =>
                new GridValidationResult { IsValid = false, FailedRowNo = row, ErrorMessage = msg });
            bool raisesAdvance = recType == RECTYPE_ADV_ON_ORDER || recType == RECTYPE_ADV_RECEIPT;
            var summaryLines = salesTaxSummary?.ItemGstDet ?? new List<ItemGstDetDTO>();

            for (int i = 0; i < items.Count; i++)
            {
                var row = items[i];
                int rowNo = row.ItemSrNo > 0 ? row.ItemSrNo : i + 1;
                string refNo = (row.OrgVchNo ?? "").Trim();
                if (refNo.Length == 0) return fail(rowNo, $"Invalid Reference No. at Row - {rowNo}");
                if (roundCur(row.AdvanceAmt) == 0) return fail(rowNo, $"Invalid Advance Amount at Row - {rowNo}");

                if (raisesAdvance)
                {
                    if (items.Take(i).Any(p => string.Equals((p.OrgVchNo ?? "").Trim(), refNo, StringComparison.OrdinalIgnoreCase)))
                        return fail(rowNo, $"Duplicate Ref. No. at Row - {rowNo}");
                    bool exists = CompSettings.ApplicableVATUAE
                        ? checkIfRefNoExistForPartyInAdvanceVAT(refNo, partyCode, vchCode, recType)
                        : checkIfRefNoExistForPartyInAdvance(refNo, partyCode, vchCode, recType);
                    if (exists) return fail(rowNo, $"Ref. No. already exist for this party at Row - {rowNo}");
                    continue;
                }

                if (recType == RECTYPE_SALES && summaryLines.Count > 0 && !summaryLines.Any(s => sameRates(s, row)))
                    return fail(rowNo, $"Tax Rate does not match with Sales Invoice at Row - {rowNo}");

                double pending = (pendingRefs ?? new List<ItemGstDetDTO>())
                    .Where(p => string.Equals((p.OrgVchNo ?? "").Trim(), refNo, StringComparison.OrdinalIgnoreCase)).Sum(p => p.AdvanceAmt)
                    + (oldGSTJVCol ?? new List<ItemGstDetDTO>())
                    .Where(p => string.Equals((p.OrgVchNo ?? "").Trim(), refNo, StringComparison.OrdinalIgnoreCase)).Sum(p => p.AdvanceAmt);
                double usedOnRef = items.Take(i + 1)
                    .Where(p => string.Equals((p.OrgVchNo ?? "").Trim(), refNo, StringComparison.OrdinalIgnoreCase)).Sum(p => p.AdvanceAmt);
                if (pending > 0 && roundCur(usedOnRef) > roundCur(pending))
                    return fail(rowNo, $"Advance Amount should not be greater than Ref. Amount at Row - {rowNo}");

                if ((recType == RECTYPE_SALES || recType == RECTYPE_PURC_ORDER) && summaryLines.Count > 0)
                {
                    double rateAmt = summaryLines.Where(s => sameRates(s, row))
                        .Sum(s => s.TaxableAmt + s.TaxAmt + s.TaxAmt1 + s.SchgAmt + s.AddSchgAmt);
                    double advAtRate = items.Take(i + 1).Where(p => sameRates(p, row)).Sum(p => p.AdvanceAmt);
                    if (roundCur(advAtRate) > roundCur(rateAmt))
                        return fail(rowNo, $"Advance Amount should not be greater than Current Invoice Tax Rate Amount at Row - {rowNo}");
                }
            }

            double total = items.Sum(r => r.AdvanceAmt);
            if (!raisesAdvance && partyAmount > 0 && roundCur(total) > roundCur(partyAmount))
                return fail(0, "Total Advance Amount can not be greater than the amount to be adjusted.");

            return new GridValidationResult { IsValid = true, ValidatedItems = items };
        }
    }
}
