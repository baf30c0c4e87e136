using Controller.Constants;

namespace Presentation.ViewModels
{
    public partial class MultiStockParamInputViewModel
    {
        /// <summary>
        /// Voucher types this dialog compares its voucher type with, under the names it uses; the codes are
        /// VoucherConstants'. The engine has one purchase, purchase return and debit note each: the branch,
        /// cash-memo and bill forms of a purchase return (CST_PURC_RETURN*) are the purchase return, the
        /// broker purchase is the purchase, the order issue the sale order, the order receipt the purchase
        /// order, and the cash memo (a return of goods the dialog treats as a purchase return) the debit note.
        /// </summary>
        private enum VchType
        {
            OPENING = VoucherConstants.OP_BAL,
            PURCHASE = VoucherConstants.PURCHASE,
            BRK_PURC = VoucherConstants.PURCHASE,
            SALE = VoucherConstants.SALE,
            SaleVoucher = VoucherConstants.SALE,
            SALE_RETURN = VoucherConstants.SALE_RETURN,
            PURC_ORDER = VoucherConstants.PURCHASE_ORDER,
            PURC_ORDER_RECEIPT = VoucherConstants.PURCHASE_ORDER,
            SO_ISSUE = VoucherConstants.SALE_ORDER,
            CST_PURC_RETURN = VoucherConstants.PURCHASE_RETURN,
            CST_PURC_RETURN_BILL = VoucherConstants.PURCHASE_RETURN,
            CST_PURC_RETURN_CM = VoucherConstants.PURCHASE_RETURN,
            CMEMO = VoucherConstants.DR_NOTE,
        }

        /// <summary>
        /// Discount structure kinds (DSMastDTO.DSType, as the discount master saves them: 0 simple, 1 compound
        /// of the same nature, where each stage is a percent of the amount left after the last, 2 compound of
        /// different natures).
        /// </summary>
        private enum DSType { DiscountAsPercentOfLastDisc = 1 }
    }
}
