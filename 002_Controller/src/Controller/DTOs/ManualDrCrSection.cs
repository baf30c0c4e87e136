namespace Controller.DTOs
{
    /// <summary>
    /// Section (nature of transaction) of a debit/credit note's GST detail row
    /// (ItemGstDetDTO.DCNoteSection; 0 none). The zero-rated sections are 6 exempt, 7 nil rated and
    /// 8 non-GST, the three the note screen (frmGSTInDrCrNote) lets differ from the original
    /// invoice's section at a zero rate.
    /// </summary>
    public enum ManualDrCrSection
    {
        supply = 1,
        deemedexport = 2,
        subjToIgst = 3,
        subjNoIgst = 4,
        exempt = 6,
        nilRated = 7,
        nonGST = 8,
    }

    /// <summary>
    /// The GST natures of account vouchers (gstRecTypeNum2Str) that are documents the company
    /// issues against a sale and so fall under e-invoicing: 51 a debit note issued against a sale,
    /// 52 a credit note issued against a sale.
    /// </summary>
    public enum VoucherTypeGSTInvoice
    {
        SalesGST = 51,
        PurchaseGST = 52,
    }
}
