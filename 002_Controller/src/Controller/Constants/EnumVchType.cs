namespace Controller.Constants
{
    /// <summary>
    /// Voucher types under the names the voucher screens use; the codes are those of VoucherConstants.
    /// POS bills, additional sales vouchers and credit charges are sale-side vouchers of the sale type
    /// (VoucherConstants has no code of their own), so they carry the sale code.
    /// </summary>
    public enum EnumVchType
    {
        Purchase = VoucherConstants.PURCHASE,
        SalesReturn = VoucherConstants.SALE_RETURN,
        MaterialInward = VoucherConstants.MATERIAL_RECEIPT,
        GoodsReceiptNote = VoucherConstants.MATERIAL_RECEIPT,
        StockTransfer = VoucherConstants.STOCK_TRANSFER,
        ManufacturingJournal = VoucherConstants.PRODUCTION,
        Stockjournal = VoucherConstants.STOCK_JOURNAL,
        Sales = VoucherConstants.SALE,
        SalesInvoice = VoucherConstants.SALE,
        POS = VoucherConstants.SALE,
        AdditionalSalesVoucher = VoucherConstants.SALE,
        CreditCharges = VoucherConstants.SALE,
        PurchaseReturn = VoucherConstants.PURCHASE_RETURN,
        DeliveryNote = VoucherConstants.MATERIAL_ISSUE,
        SalesOrder = VoucherConstants.SALE_ORDER,
        PurchaseOrder = VoucherConstants.PURCHASE_ORDER,
        Receipt = VoucherConstants.RECEIPT,
        Contra = VoucherConstants.CONTRA,
        Journal = VoucherConstants.JOURNAL,
        DebitNote = VoucherConstants.DR_NOTE,
        CreditNote = VoucherConstants.CR_NOTE,
        Payment = VoucherConstants.PAYMENT,
        SalesQuotation = VoucherConstants.SALE_QUOTATION,
        PhysicalStock = VoucherConstants.PHYSICAL_STOCK
    }
}
