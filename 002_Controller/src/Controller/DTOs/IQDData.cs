/*
 * Holds one line of quantity and value data for a product in a voucher, with date, branch, unit,
 * batch and remarks alongside. The quantities, rate, amount, discount, Mrp and tax are double, so
 * sums can carry binary rounding: 0.1 plus 0.2 gives 0.30000000000000004.
 */
using System;

namespace Controller.DTOs
{
    public partial class IQDData
    {
        public DateTime TranDate { get; set; }
        public long ProdId { get; set; }
        public int BranchId { get; set; }
        public int VchType { get; set; }
        public long VchId { get; set; }
        public int UnitId { get; set; }
        public double Qty { get; set; }
        public double FreeQty { get; set; }
        public double Rate { get; set; }
        public double Amount { get; set; }
        public double Discount { get; set; }
        public string BatchNo { get; set; }
        public double Mrp { get; set; }
        public double TaxAmt { get; set; }
        public string Remarks { get; set; }
    }
}
