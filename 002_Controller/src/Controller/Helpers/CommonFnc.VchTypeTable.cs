using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Voucher types under the names the user master-control screen lists them by (VoucherConstants
        /// codes). Sales/purchase invoices with order, the plain and petty-cash vouchers and the matrix
        /// voucher are no voucher types of this program: they carry 0, which has no name, so the screen's
        /// list skips them.
        /// </summary>
        public enum VchType
        {
            SalesInvoice = VoucherConstants.SALE,
            SalesInvoiceWithOrder = 0,
            PurchaseInvoice = VoucherConstants.PURCHASE,
            PurchaseInvoiceWithOrder = 0,
            Voucher = 0,
            JournalVoucher = VoucherConstants.JOURNAL,
            PettyCashVch = 0,
            CreditNote = VoucherConstants.CR_NOTE,
            SalesReturn = VoucherConstants.SALE_RETURN,
            DebitNote = VoucherConstants.DR_NOTE,
            PurchaseReturn = VoucherConstants.PURCHASE_RETURN,
            Payment = VoucherConstants.PAYMENT,
            Receipt = VoucherConstants.RECEIPT,
            MatrixVoucher = 0,
            Contra = VoucherConstants.CONTRA,
        }
    }
}
