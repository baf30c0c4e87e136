using System;

namespace Domain.Entities
{
    /// <summary>
    /// The voucher header columns a saved voucher needs beyond the ones the readers already name
    /// (InvoiceRepository.Vouchers.cs gives the whole layout): the second account or master of the
    /// voucher (the sale/purchase account of an invoice, the BOM of a stock journal), the narration,
    /// the cheque date of a post-dated voucher, the change stamp and the audit status.
    /// </summary>
    public partial class Tran1Entity
    {
        public int MasterCode3 { get; set; }
        public string Narration { get; set; }
        public DateTime? PDCDate { get; set; }
        public int VchStamp { get; set; }
        public short AuditStatus { get; set; }
    }
}
