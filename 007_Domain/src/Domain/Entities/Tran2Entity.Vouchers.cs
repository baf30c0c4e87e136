namespace Domain.Entities
{
    /// <summary>
    /// The voucher line columns a saved voucher needs beyond the ones the readers already name
    /// (InvoiceRepository.Vouchers.cs gives the whole layout): the unit and alternate quantity, the
    /// discount, the tax rate and amount and the MRP of an item line, its batch and scheme, its list and
    /// sales price, price category, markup, compound discount and markup, discount and markup structures
    /// and its description (the JSON of its ItemDescInfoDTO), and the short narration and instrument
    /// (cheque) of an account line.
    /// </summary>
    public partial class Tran2Entity
    {
        public string UnitName { get; set; }
        public double AltQty { get; set; }
        public double Discount { get; set; }
        public double DiscountPercent { get; set; }
        public double TaxPercent { get; set; }
        public double TaxAmt { get; set; }
        public double MRP { get; set; }
        public string BatchNo { get; set; }
        public int SchemeCode { get; set; }
        public double ListPrice { get; set; }
        public double SalesPrice { get; set; }
        public short PriceCategory { get; set; }
        public double Markup { get; set; }
        public double MarkupPercent { get; set; }
        public string CompoundDiscount { get; set; }
        public string CompoundMarkup { get; set; }
        public string DiscountStructure { get; set; }
        public string MarkupStructure { get; set; }
        public string ItemDesc { get; set; }
        public string ShortNar { get; set; }
        public string InstrumentNo { get; set; }
        public short InstrumentType { get; set; }
    }
}
