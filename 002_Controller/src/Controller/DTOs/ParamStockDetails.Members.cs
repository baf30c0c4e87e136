using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ParamStockDetails members the program reads and sets.
    /// </summary>
    public partial class ParamStockDetails
    {
        public double AltQty { get; set; }
        public double AltUnitPrice { get; set; }
        public double Amount { get; set; }
        public long AutoBCN { get; set; }
        public string BCN { get; set; }
        public int BCNMode { get; set; }
        public string BarcodeNo { get; set; }
        public double ConFactor { get; set; }
        public DateTime Date { get; set; }
        public double Disc { get; set; }
        public double Discount { get; set; }
        public string DiscountStr { get; set; }
        public int ItemCode { get; set; }
        public double ListPrice { get; set; }
        public double ListPriceAlt { get; set; }
        public double ListPriceMain { get; set; }
        public long MCCode { get; set; }
        public double MainUnitPrice { get; set; }
        public double Markup { get; set; }
        public string MarkupStr { get; set; }
        public double Mkp { get; set; }
        public double NettAmount { get; set; }
        public string Param1 { get; set; }
        public string Param2 { get; set; }
        public string Param3 { get; set; }
        public string Param4 { get; set; }
        public string Param5 { get; set; }
        public decimal Price { get; set; }
        public double PurcDisc { get; set; }
        public double PurcMarkup { get; set; }
        public double SaleDisc { get; set; }
        public double SaleMarkup { get; set; }
        public double SalesPrice { get; set; }
        public int SrNo { get; set; }
        public int VchCode { get; set; }
        public string VchNo { get; set; }
        public short VchType { get; set; }
        public double tmpBalance1 { get; set; }
        public double tmpBalance2 { get; set; }
        public double tmpConFactor { get; set; }
        public bool tmpDiscOnAmtUsed { get; set; }
        public long tmpItemCode { get; set; }
        public string tmpItemName { get; set; }
        public long tmpMCCode { get; set; }
        public bool tmpMkpOnAmtUsed { get; set; }
        public double tmpNettPriceAfterDisc { get; set; }
        public double tmpNettPriceAfterMarkup { get; set; }
    }
}
