using System;

namespace Controller.DTOs
{
    /// <summary>
    /// Input and result of the item MRP dialog for one voucher row: the caller fills it
    /// (InvoiceService.PrepareMRPInput), frmItemMRPViewModel writes the edited MRP and sales price back.
    /// </summary>
    public class ItemMRPInput
    {
        public int SrNo { get; set; }
        public string ItemName { get; set; }
        public string BatchNo { get; set; }
        public double ItemMRP { get; set; }
        public double SalePrice { get; set; }
        public bool SalesPriceReq { get; set; }
        public bool QtyIn { get; set; }
        public bool tmpOpBal { get; set; }
        public int tmpItemCode { get; set; }
        public int tmpMCCode { get; set; }
        public DateTime VchDate { get; set; }
    }
}
