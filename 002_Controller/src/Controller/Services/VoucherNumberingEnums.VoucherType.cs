using Controller.Constants;

namespace Controller.Services
{
    /// <summary>
    /// Voucher types the numbering screen treats specially, by the engine's voucher type codes
    /// (VoucherConstants); Quotation is the purchase quotation beside SalesQuotation.
    /// </summary>
    public enum enuVoucherType
    {
        Purchase = VoucherConstants.PURCHASE,
        Sales = VoucherConstants.SALE,
        SalesOrder = VoucherConstants.SALE_ORDER,
        PurchaseOrder = VoucherConstants.PURCHASE_ORDER,
        SalesQuotation = VoucherConstants.SALE_QUOTATION,
        Quotation = VoucherConstants.PURCHASE_QUOTATION
    }
}
