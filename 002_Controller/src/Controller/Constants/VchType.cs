namespace Controller.Constants
{
    /// <summary>
    /// Voucher types under the names the barcode-from-voucher screen lists (frmBCPrintfromVch); the
    /// codes are those of VoucherConstants. This program has no expense voucher type (VoucherConstants
    /// and the voucher names have none): Expenses carries 0, which has no name.
    /// </summary>
    public enum VchType
    {
        Purchase = VoucherConstants.PURCHASE,
        PurchaseOrder = VoucherConstants.PURCHASE_ORDER,
        Sales = VoucherConstants.SALE,
        PhysicalStock = VoucherConstants.PHYSICAL_STOCK,
        SalesOrder = VoucherConstants.SALE_ORDER,
        StockJournal = VoucherConstants.STOCK_JOURNAL,
        Transfer = VoucherConstants.STOCK_TRANSFER,
        DebitNote = VoucherConstants.DR_NOTE,
        CreditNote = VoucherConstants.CR_NOTE,
        Expenses = 0,
        Contra = VoucherConstants.CONTRA,
        Production = VoucherConstants.PRODUCTION,
    }
}
