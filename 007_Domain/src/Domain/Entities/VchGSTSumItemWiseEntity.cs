/*
 * Holds one item-wise row of tax summary figures for a voucher as plain properties with no logic.
 * Only voucherType, transMasterID and stateID are non-nullable, so they default to 0. Every other
 * member is nullable or a string, so a missing value reads as null rather than 0 or false. Code
 * consuming a row therefore has to handle null for every figure, including amounts and rates.
 */
using System;

namespace Domain.Entities
{
    public class VchGSTSumItemWiseEntity
    {
        public int voucherType { get; set; }
        public int transMasterID { get; set; }
        public short stateID { get; set; }
        public int? partyID { get; set; }
        public int? soldToMID { get; set; }
        public int? P_BillMID { get; set; }
        public string invoiceNo { get; set; }
        public int? SRNO { get; set; }
        public DateTime? invoiceDate { get; set; }
        public short? itemSerialNo { get; set; }
        public string item_hsn_code { get; set; }
        public string cashGroup { get; set; }
        public string salesLedger { get; set; }
        public int? lineID { get; set; }
        public string itemName { get; set; }
        public int? b_QtyTotal { get; set; }
        /// <summary>
        /// Amounts are double?, so sums carry binary rounding error: 0.1 plus 0.2 gives
        /// 0.30000000000000004, and comparing totals needs rounding or a tolerance.
        /// </summary>
        public double? b_grossValue { get; set; }
        public double? b_taxAmt { get; set; }
        public double? b_netValueTotal { get; set; }
        public double? b_goodsValue_Total { get; set; }
        public double? b_RateAmt { get; set; }
        public double? Taxable_Value { get; set; }
        public double? b_CGSTAmt { get; set; }
        public double? b_SGSTAmt { get; set; }
        public double? b_IGSTAmt { get; set; }
        public double? b_CSTAmt { get; set; }
        public double? b_additionalAmt { get; set; }
        /// <summary>
        /// b_CGSTRatePercent and b_SGSTRatePercent are short?, so they hold whole numbers only,
        /// while b_IGSTRatePercent is double? and can hold a fraction such as 2.5. Putting a 2.5
        /// rate into the short members loses the .5.
        /// </summary>
        public short? b_CGSTRatePercent { get; set; }
        public short? b_SGSTRatePercent { get; set; }
        public double? b_IGSTRatePercent { get; set; }
        public bool? reverseCharge { get; set; }
        public double? b_excise_iGST { get; set; }
        public double? b_excise_sGST { get; set; }
        public short? b_excisePercent { get; set; }
        public short? b_igstPercent { get; set; }
        public short? b_sgstPercent { get; set; }
        public string cashParty { get; set; }
        public DateTime? d_invoiceDate { get; set; }
        public short? b_gstPercent { get; set; }
        public short? b_taxPercentTotal { get; set; }
        public short? stateCode { get; set; }
        public string natureOfItem { get; set; }
        public int? _inv_SC_PrintCnt { get; set; }
        public double? b_cessValueTotal { get; set; }
        public int? b_valuationTypeID { get; set; }
        public int? discountPerc { get; set; }
        public short? taxableDegree { get; set; }
        public short? b_srn { get; set; }
        public string b_srd { get; set; }
        public short? ABC_Type { get; set; }
        public short? b_additionalType1 { get; set; }
        public short? b_additionalType2 { get; set; }
    }
}
