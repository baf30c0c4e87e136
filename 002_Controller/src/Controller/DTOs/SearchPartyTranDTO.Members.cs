using System;

namespace Controller.DTOs
{
    /// <summary>
    /// The SearchPartyTranDTO members the party search screen reads (one voucher of the found party).
    /// </summary>
    public partial class SearchPartyTranDTO
    {
        public long VchCode { get; set; }
        public int VchType { get; set; }
        public string VchNo { get; set; }
        public DateTime VchDate { get; set; }
        public int YearFlag { get; set; }
        public double SalePurcAmt { get; set; }
        public double BillAmt { get; set; }
    }
}
