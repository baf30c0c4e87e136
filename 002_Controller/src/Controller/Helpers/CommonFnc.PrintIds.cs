using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// The print id (RepIDs.PRID_*) of a voucher type's document print, or with isAccounting of its
        /// accounting-voucher print (the PRID_FAVCH_* band). Journal and contra vouchers have only the accounting
        /// print. 0 for a type with no print id.
        /// </summary>
        public static int vchType2PRID(int vchType, bool isAccounting)
        {
            if (isAccounting || vchType == VoucherConstants.JOURNAL || vchType == VoucherConstants.CONTRA)
            {
                switch (vchType)
                {
                    case VoucherConstants.SALE: return RepIDs.PRID_FAVCH_SALE;
                    case VoucherConstants.PURCHASE: return RepIDs.PRID_FAVCH_PURC;
                    case VoucherConstants.SALE_RETURN: return RepIDs.PRID_FAVCH_SALE_RETURN;
                    case VoucherConstants.PURCHASE_RETURN: return RepIDs.PRID_FAVCH_PURC_RETURN;
                    case VoucherConstants.PAYMENT: return RepIDs.PRID_FAVCH_PAYMENT;
                    case VoucherConstants.RECEIPT: return RepIDs.PRID_FAVCH_RECEIPT;
                    case VoucherConstants.JOURNAL: return RepIDs.PRID_FAVCH_JOURNAL;
                    case VoucherConstants.CONTRA: return RepIDs.PRID_FAVCH_CONTRA;
                    case VoucherConstants.DR_NOTE: return RepIDs.PRID_FAVCH_DEBIT_NOTE;
                    case VoucherConstants.CR_NOTE: return RepIDs.PRID_FAVCH_CREDIT_NOTE;
                    case VoucherConstants.MATERIAL_ISSUE: return RepIDs.PRID_FAVCH_MI_MEMO;
                    case VoucherConstants.MATERIAL_RECEIPT: return RepIDs.PRID_FAVCH_MR_MEMO;
                    case VoucherConstants.STOCK_TRANSFER: return RepIDs.PRID_FAVCH_ST_MEMO;
                    default: return 0;
                }
            }
            switch (vchType)
            {
                case VoucherConstants.SALE: return RepIDs.PRID_SALE_INVOICE;
                case VoucherConstants.PURCHASE: return RepIDs.PRID_PURCHASE_INVOICE;
                case VoucherConstants.RECEIPT: return RepIDs.PRID_RECEIPT;
                case VoucherConstants.DR_NOTE: return RepIDs.PRID_DR_NOTE;
                case VoucherConstants.CR_NOTE: return RepIDs.PRID_CR_NOTE;
                case VoucherConstants.MATERIAL_ISSUE: return RepIDs.PRID_MI_MEMO;
                case VoucherConstants.PURCHASE_ORDER: return RepIDs.PRID_PURCHASE_ORDER;
                case VoucherConstants.SALE_ORDER: return RepIDs.PRID_SALES_ORDER;
                case VoucherConstants.SALE_RETURN: return RepIDs.PRID_SALERET_INVOICE;
                case VoucherConstants.PURCHASE_RETURN: return RepIDs.PRID_PURCRET_INVOICE;
                case VoucherConstants.MATERIAL_RECEIPT: return RepIDs.PRID_MR_MEMO;
                case VoucherConstants.PAYMENT: return RepIDs.PRID_PAYMENT;
                case VoucherConstants.STOCK_TRANSFER: return RepIDs.PRID_ST_MEMO;
                case VoucherConstants.SALE_QUOTATION: return RepIDs.PRID_SALE_QUOTATION;
                case VoucherConstants.PURCHASE_QUOTATION: return RepIDs.PRID_PURCHASE_QUOTATION;
                case VoucherConstants.PRODUCTION: return RepIDs.PRID_PRODUCTION;
                case VoucherConstants.STOCK_JOURNAL: return RepIDs.PRID_STOCK_JOURNAL;
                case VoucherConstants.UNASSEMBLE: return RepIDs.PRID_UNASSEMBLE;
                case VoucherConstants.PURCHASE_INDENT: return RepIDs.PRID_PURCHASE_INDENT;
                default: return 0;
            }
        }
    }
}
