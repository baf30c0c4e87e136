using System.Collections.Generic;
using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>Voucher type printed by a print id (RepIDs.PRID_*), documents and accounting voucher prints alike.</summary>
        private static readonly Dictionary<int, int> PridVchTypes = new Dictionary<int, int>
        {
            { RepIDs.PRID_SALE_INVOICE, VoucherConstants.SALE }, { RepIDs.PRID_PURCHASE_INVOICE, VoucherConstants.PURCHASE },
            { RepIDs.PRID_RECEIPT, VoucherConstants.RECEIPT }, { RepIDs.PRID_DR_NOTE, VoucherConstants.DR_NOTE },
            { RepIDs.PRID_CR_NOTE, VoucherConstants.CR_NOTE }, { RepIDs.PRID_MI_MEMO, VoucherConstants.MATERIAL_ISSUE },
            { RepIDs.PRID_PURCHASE_ORDER, VoucherConstants.PURCHASE_ORDER }, { RepIDs.PRID_SALES_ORDER, VoucherConstants.SALE_ORDER },
            { RepIDs.PRID_SALERET_INVOICE, VoucherConstants.SALE_RETURN }, { RepIDs.PRID_PURCRET_INVOICE, VoucherConstants.PURCHASE_RETURN },
            { RepIDs.PRID_MR_MEMO, VoucherConstants.MATERIAL_RECEIPT }, { RepIDs.PRID_PAYMENT, VoucherConstants.PAYMENT },
            { RepIDs.PRID_ST_MEMO, VoucherConstants.STOCK_TRANSFER }, { RepIDs.PRID_SALE_QUOTATION, VoucherConstants.SALE_QUOTATION },
            { RepIDs.PRID_PURCHASE_QUOTATION, VoucherConstants.PURCHASE_QUOTATION }, { RepIDs.PRID_PRODUCTION, VoucherConstants.PRODUCTION },
            { RepIDs.PRID_STOCK_JOURNAL, VoucherConstants.STOCK_JOURNAL }, { RepIDs.PRID_UNASSEMBLE, VoucherConstants.UNASSEMBLE },
            { RepIDs.PRID_PURCHASE_INDENT, VoucherConstants.PURCHASE_INDENT },
            { RepIDs.PRID_FAVCH_SALE, VoucherConstants.SALE }, { RepIDs.PRID_FAVCH_PURC, VoucherConstants.PURCHASE },
            { RepIDs.PRID_FAVCH_SALE_RETURN, VoucherConstants.SALE_RETURN }, { RepIDs.PRID_FAVCH_PURC_RETURN, VoucherConstants.PURCHASE_RETURN },
            { RepIDs.PRID_FAVCH_PAYMENT, VoucherConstants.PAYMENT }, { RepIDs.PRID_FAVCH_RECEIPT, VoucherConstants.RECEIPT },
            { RepIDs.PRID_FAVCH_JOURNAL, VoucherConstants.JOURNAL }, { RepIDs.PRID_FAVCH_CONTRA, VoucherConstants.CONTRA },
            { RepIDs.PRID_FAVCH_DEBIT_NOTE, VoucherConstants.DR_NOTE }, { RepIDs.PRID_FAVCH_CREDIT_NOTE, VoucherConstants.CR_NOTE },
            { RepIDs.PRID_FAVCH_MI_MEMO, VoucherConstants.MATERIAL_ISSUE }, { RepIDs.PRID_FAVCH_MR_MEMO, VoucherConstants.MATERIAL_RECEIPT },
            { RepIDs.PRID_FAVCH_ST_MEMO, VoucherConstants.STOCK_TRANSFER },
        };

        /// <summary>Voucher type a print id prints; 0 for a print id of no voucher (labels, registers, salary slips ...).</summary>
        public static int prid2VchType(int prid) => PridVchTypes.TryGetValue(prid, out int vchType) ? vchType : 0;
    }
}
