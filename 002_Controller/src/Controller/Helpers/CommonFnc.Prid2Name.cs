using System.Collections.Generic;
using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>Names of the print ids (RepIDs.PRID_*) of documents, vouchers, labels and registers.</summary>
        private static readonly Dictionary<int, string> PridNames = new Dictionary<int, string>
        {
            { RepIDs.PRID_SALE_INVOICE, "Sales Invoice" }, { RepIDs.PRID_PURCHASE_INVOICE, "Purchase Invoice" },
            { RepIDs.PRID_RECEIPT, "Receipt" }, { RepIDs.PRID_DR_NOTE, "Debit Note" }, { RepIDs.PRID_CR_NOTE, "Credit Note" },
            { RepIDs.PRID_MI_MEMO, "Material Issue Memo" }, { RepIDs.PRID_PURCHASE_ORDER, "Purchase Order" },
            { RepIDs.PRID_SALES_ORDER, "Sales Order" }, { RepIDs.PRID_SALERET_INVOICE, "Sales Return Invoice" },
            { RepIDs.PRID_PURCRET_INVOICE, "Purchase Return Invoice" }, { RepIDs.PRID_MR_MEMO, "Material Receipt Memo" },
            { RepIDs.PRID_PAYMENT, "Payment" }, { RepIDs.PRID_ST_MEMO, "Stock Transfer Memo" },
            { RepIDs.PRID_SALE_QUOTATION, "Sales Quotation" }, { RepIDs.PRID_PURCHASE_QUOTATION, "Purchase Quotation" },
            { RepIDs.PRID_PRODUCTION, "Production" }, { RepIDs.PRID_STOCK_JOURNAL, "Stock Journal" },
            { RepIDs.PRID_UNASSEMBLE, "Unassemble" }, { RepIDs.PRID_PURCHASE_INDENT, "Purchase Indent" },
            { RepIDs.PRID_BANK_SLIP, "Bank Slip" }, { RepIDs.PRID_CHEQUE, "Cheque" },
            { RepIDs.PRID_CRM_CALL_RCPT, "Call Receipt" }, { RepIDs.PRID_CRM_ALLOCATION, "Call Allocation" },
            { RepIDs.PRID_CRM_CALL_REPORT, "Call Report" }, { RepIDs.PRID_INVVCH, "Inventory Voucher" },
            { RepIDs.PRID_PAYMENT_REMINDER, "Payment Reminder" }, { RepIDs.PRID_STATEMENT_OFAC, "Statement of Account" },
            { RepIDs.PRID_FORM_REMINDER, "Form Reminder" }, { RepIDs.PRID_CONFIRMATION, "Confirmation of Accounts" },
            { RepIDs.PRID_CONFIRMATION_OF_VAT, "Confirmation of VAT" }, { RepIDs.PRID_CONFIRMATION_OF_GST, "Confirmation of GST" },
            { RepIDs.PRID_ACC_LABEL, "Account Label" }, { RepIDs.PRID_ITEM_LABEL, "Item Label" },
            { RepIDs.PRID_MC_LABEL, "Material Centre Label" }, { RepIDs.PRID_CC_LABEL, "Cost Centre Label" },
            { RepIDs.PRID_BILL_BY_BILL_REFERENCE_LABEL, "Bill Reference Label" }, { RepIDs.PRID_EMP_LABEL, "Employee Label" },
            { RepIDs.PRID_BROKER_LABEL, "Broker Label" }, { RepIDs.PRID_AUTHOR_LABEL, "Author Label" },
            { RepIDs.PRID_CONTACT_LABEL, "Contact Label" }, { RepIDs.PRID_BOM_LABEL, "BOM Label" },
            { RepIDs.PRID_SALE_REG, "Sales Register" }, { RepIDs.PRID_PURC_REG, "Purchase Register" },
            { RepIDs.PRID_SALERET_REG, "Sales Return Register" }, { RepIDs.PRID_PURCRET_REG, "Purchase Return Register" },
            { RepIDs.PRID_SALEORDER_REG, "Sales Order Register" }, { RepIDs.PRID_PURCORDER_REG, "Purchase Order Register" },
            { RepIDs.PRID_MATISSUE_REG, "Material Issue Register" }, { RepIDs.PRID_MATRCPT_REG, "Material Receipt Register" },
            { RepIDs.PRID_STKTFR_REG, "Stock Transfer Register" }, { RepIDs.PRID_PAYMENT_REG, "Payment Register" },
            { RepIDs.PRID_RECEIPT_REG, "Receipt Register" }, { RepIDs.PRID_JOURNAL_REG, "Journal Register" },
            { RepIDs.PRID_CONTRA_REG, "Contra Register" }, { RepIDs.PRID_DEBIT_NOTE_REG, "Debit Note Register" },
            { RepIDs.PRID_CREDIT_NOTE_REG, "Credit Note Register" },
            { RepIDs.PRID_FAVCH_SALE, "Sales Voucher" }, { RepIDs.PRID_FAVCH_PURC, "Purchase Voucher" },
            { RepIDs.PRID_FAVCH_SALE_RETURN, "Sales Return Voucher" }, { RepIDs.PRID_FAVCH_PURC_RETURN, "Purchase Return Voucher" },
            { RepIDs.PRID_FAVCH_PAYMENT, "Payment Voucher" }, { RepIDs.PRID_FAVCH_RECEIPT, "Receipt Voucher" },
            { RepIDs.PRID_FAVCH_JOURNAL, "Journal Voucher" }, { RepIDs.PRID_FAVCH_CONTRA, "Contra Voucher" },
            { RepIDs.PRID_FAVCH_DEBIT_NOTE, "Debit Note Voucher" }, { RepIDs.PRID_FAVCH_CREDIT_NOTE, "Credit Note Voucher" },
            { RepIDs.PRID_FAVCH_MI_MEMO, "Material Issue Voucher" }, { RepIDs.PRID_FAVCH_MR_MEMO, "Material Receipt Voucher" },
            { RepIDs.PRID_FAVCH_ST_MEMO, "Stock Transfer Voucher" }, { RepIDs.PRID_FAVCH_ALL, "Accounting Voucher" },
        };

        /// <summary>Name of a print id; "" for an id without a name.</summary>
        public static string prid2Name(int prid) => PridNames.TryGetValue(prid, out string name) ? name : string.Empty;
    }
}
