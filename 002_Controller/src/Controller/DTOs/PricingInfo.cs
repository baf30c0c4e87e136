/*
 * Holds one set of pricing values as plain properties: discounts, prices, percentages, free
 * quantities and bool switches such as Quotation and PTR. VAatPerc and ExpDuration are ints and
 * TxccdMyId is a long, while the other numbers are doubles. Assigning a fractional value to
 * VAatPerc therefore needs an explicit cast, which drops the fraction.
 */
namespace Controller.DTOs
{
    /// <summary>
    /// Pricing information.
    /// </summary>
    public partial class PricingInfo
    {
        public double Disc { get; set; }
        public double SaleIx { get; set; }
        public double SavingPercent { get; set; }
        public double WholeSalePrice { get; set; }
        public int VAatPerc { get; set; }
        public double FreeQty { get; set; }
        public double SecFreeQty { get; set; }
        public string RBText { get; set; }
        public double RetailPrice { get; set; }
        public double HSCDisc { get; set; }
        public string ItemType { get; set; }
        public bool Quotation { get; set; }
        public bool Schema { get; set; }
        public bool PTR { get; set; }
        public bool HighestMRP { get; set; }
        public bool HighestLandingCost { get; set; }
        public long TxccdMyId { get; set; }
        public double DecPerc { get; set; }
        public int ExpDuration { get; set; }
        public double fUnitLandingCost2 { get; set; }
        public double dblQty { get; set; }
    }
}
