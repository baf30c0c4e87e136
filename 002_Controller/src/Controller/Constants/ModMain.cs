namespace Controller.Constants
{
    /// <summary>
    /// The code tables the voucher configuration screen (FrmVchConfigChild) names as ModMain.*.
    /// Voucher and master codes are those of VoucherConstants and MasterConstants.
    /// </summary>
    public static class ModMain
    {
        public enum vchType
        {
            Purchase = VoucherConstants.PURCHASE,
            SalesReturn = VoucherConstants.SALE_RETURN,
            MaterialReceipt = VoucherConstants.MATERIAL_RECEIPT,
            StockTransfer = VoucherConstants.STOCK_TRANSFER,
            Manufacturing = VoucherConstants.PRODUCTION,
            StockJournal = VoucherConstants.STOCK_JOURNAL,
            Sales = VoucherConstants.SALE,
            PurchaseReturn = VoucherConstants.PURCHASE_RETURN,
            MaterialIssue = VoucherConstants.MATERIAL_ISSUE,
            SalesOrder = VoucherConstants.SALE_ORDER,
            PurchaseOrder = VoucherConstants.PURCHASE_ORDER,
            Receipt = VoucherConstants.RECEIPT,
            Contra = VoucherConstants.CONTRA,
            Journal = VoucherConstants.JOURNAL,
            Payment = VoucherConstants.PAYMENT,
            SalesQuotation = VoucherConstants.SALE_QUOTATION,
            PurchaseQuotation = VoucherConstants.PURCHASE_QUOTATION,
            PurchaseIndent = VoucherConstants.PURCHASE_INDENT,
            // The screen's accounting-voucher family has six members (with payment, receipt, contra
            // and journal); the engine's other two accounting vouchers are the Dr. and Cr. notes, which
            // the series list opens this screen for, and which alone take e-invoices and no cheque
            // details, as the screen sets for these two. VoucherConstants has no other codes for them.
            CashWithdrawal = VoucherConstants.DR_NOTE,
            CashDeposit = VoucherConstants.CR_NOTE,
        }

        /// <summary>
        /// How a voucher field is filled, as the grid configuration (GridConfigPopup) codes it: 0 Variable
        /// (a new configuration's fields, needing no default), 2 Semi-Variable, 3 Fixed; -1 is a field not
        /// asked at all.
        /// </summary>
        public enum fieldType
        {
            fixedType = 3,
            semiVariableType = 2,
            variableType = 0,
        }

        public enum masterType
        {
            SalesType_IC = MasterConstants.ST_MAST,
            PurchType_IC = MasterConstants.PT_MAST,
            Godown = MasterConstants.MC_MAST,
            // The parties (sundry debtors and creditors) are accounts.
            Sundries = MasterConstants.ACC_MAST,
            Broker = MasterConstants.BROKER_MAST,
            DiscountStructure = MasterConstants.DS_MAST,
            MarkupStructure = MasterConstants.MS_MAST,
        }

        /// <summary>The section FrmVoucherConfigPrintVch opens with (its CONFIG_* numbers).</summary>
        public enum printRecID
        {
            AccVch = 1,
            InvVch = 2,
            SalesVch = 3,
            SendSms = 4,
            Email = 5,
            Notification = 6,
        }
    }
}
