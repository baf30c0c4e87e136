/*
 * Plain data classes that carry voucher-listing results. They describe a pending GST advance with
 * its original and adjusted amounts per tax head, an item row, a voucher's GST breakdown, distinct
 * tax rates, and sums grouped by rate. None of them holds logic; the repository fills them and
 * callers read them. vchListingBulkLookupDataForTran1 is what loadBulkLookupData4VchWise returns:
 * per-page dictionaries keyed by voucher code, so each row can be enriched by key lookup.
 */
using System;
using System.Collections.Generic;

namespace Controller.Interfaces
{
    /// <summary>
    /// Pending GST advance row
    /// </summary>
    public class PendingGSTAdvanceDTO
    {
        public string VchNo { get; set; }
        public DateTime VchDate { get; set; }
        public double Amount { get; set; }
        public double TaxableAmt { get; set; }
        public double IgstAmt { get; set; }
        public double CgstAmt { get; set; }
        public double SgstAmt { get; set; }
        public double CessAmt { get; set; }
        /// <summary>
        /// Each Adjusted* field pairs with the same-named field above: Amount, TaxableAmt and the
        /// IGST, CGST, SGST and cess amounts.
        /// </summary>
        public double AdjustedAmt { get; set; }
        public double AdjustedTaxableAmt { get; set; }
        public double AdjustedIgstAmt { get; set; }
        public double AdjustedCgstAmt { get; set; }
        public double AdjustedSgstAmt { get; set; }
        public double AdjustedCessAmt { get; set; }
        /// <summary>
        /// VchCode is a long here but an int in Tran2ItemRow and in the dictionary keys below, so
        /// matching across them needs a conversion.
        /// </summary>
        public long VchCode { get; set; }
        public int VchType { get; set; }
    }

    /// <summary>
    /// Item row of a voucher
    /// </summary>
    public class Tran2ItemRow
    {
        public double Qty { get; set; }
        public double Rate { get; set; }
        public double Amount { get; set; }
        public double TaxAmount { get; set; }
        public DateTime VchDate { get; set; }
        public double TaxableAmount { get; set; }
        public int VchCode { get; set; }
        /// <summary>
        /// RowNumber is a short, which matches the (int vchCode, short rowNumber) keys returned by
        /// getItemWiseTaxAmounts and getItemWiseHSNCodes.
        /// </summary>
        public short RowNumber { get; set; }
        public short ColType { get; set; }
    }

    /// <summary>
    /// GST breakdown components of a voucher
    /// </summary>
    public class VchGstBreakdown
    {
        /// <summary>
        /// The fields come in two parallel sets, suffixed 1 and 2, and each set holds CGST, SGST,
        /// IGST and cess.
        /// </summary>
        public double Cgst1 { get; set; }
        public double Sgst1 { get; set; }
        public double Igst1 { get; set; }
        public double Cess1 { get; set; }
        public double Cgst2 { get; set; }
        public double Sgst2 { get; set; }
        public double Igst2 { get; set; }
        public double Cess2 { get; set; }
        public double TaxableAmt { get; set; }
        public bool IsReverseCharge { get; set; }
        public double NonTaxableAmt { get; set; }
    }

    /// <summary>
    /// The rates are nullable, so a missing rate stays distinct from a rate of zero.
    /// </summary>
    public class VchGstDistinctRateDto
    {
        public double? TaxRate { get; set; }
        public double? CessRate { get; set; }
        public double? AddlCessRate { get; set; }
        public short TaxType { get; set; }
    }

    /// <summary>
    /// Every field is nullable, including the grouping keys IsReverseCharge, TaxType and Rate, so a
    /// group may carry null keys.
    /// </summary>
    public class VchGstSumGroupedByRateDto
    {
        public bool? IsReverseCharge { get; set; }
        public short? TaxType { get; set; }
        public double? Rate { get; set; }
        public double? TaxableAmt { get; set; }
        public double? TaxAmt { get; set; }
        public double? CessAmt { get; set; }
    }

    /// <summary>
    /// Bulk lookup data for a page of VouchersWise results
    /// </summary>
    public class vchListingBulkLookupDataForTran1
    {
        public Dictionary<int, string> PartyNames { get; set; }
        public Dictionary<int, (string status, double pendingAmount, double initAmount, DateTime? billDate)> BillRefStatus { get; set; }
        public Dictionary<int, string> StoreNames { get; set; }
        public Dictionary<int, (double nonCashAmount, double cashAmount)> CashAmounts { get; set; }
        public Dictionary<int, string> PaymentModes { get; set; }
        public Dictionary<int, double> TaxAmounts { get; set; }
        /// <summary>
        /// Holds only the codes of reverse-charge vouchers; any code not in the set is treated as
        /// not reverse charge.
        /// </summary>
        public HashSet<int> ReverseChargeVchCodes { get; set; }
    }
}
