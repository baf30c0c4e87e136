/*
 * Holds integer code tables for vouchers as constants: voucher type codes, reference methods,
 * debit and credit sides, T2 and T4 data kinds, IUT choices, numeric limits and voucher-number
 * display formats. It also declares an attribute that can mark properties. Each table is an
 * independent numbering, so the int 1 means OP_BAL, METHOD_NEWREF, DEBIT or T2_ACC_DATA depending
 * on which table the reading code expects.
 */
using System;

namespace Controller.Constants
{
    /// <summary>
    /// Voucher Constants Class
    /// </summary>
    public class VoucherConstants
    {
        /// <summary>
        /// Voucher types use 1–19 and 21–32, with 20 and 25 unassigned. BANK_RECO_ENTRIES is 201
        /// although it is listed among the low codes, and 51, 61, 71 and 72 stand apart.
        /// </summary>
        public const int OP_BAL = 1;
        public const int PURCHASE = 2;
        public const int SALE_RETURN = 3;
        public const int MATERIAL_RECEIPT = 4;
        public const int STOCK_TRANSFER = 5;
        public const int PRODUCTION = 6;
        public const int UNASSEMBLE = 7;
        public const int STOCK_JOURNAL = 8;
        public const int SALE = 9;
        public const int PURCHASE_RETURN = 10;
        public const int MATERIAL_ISSUE = 11;
        public const int SALE_ORDER = 12;
        public const int PURCHASE_ORDER = 13;
        public const int RECEIPT = 14;
        public const int CONTRA = 15;
        public const int JOURNAL = 16;
        public const int DR_NOTE = 17;
        public const int CR_NOTE = 18;
        public const int PAYMENT = 19;
        public const int FORMS_RECEIVED = 21;
        public const int FORMS_ISSUED = 22;
        public const int BANK_RECO_ENTRIES = 201;
        public const int ADJUST_EXCISE_AMOUNTS = 23;
        public const int VAT_JOURNAL = 24;
        public const int SALE_QUOTATION = 26;
        public const int PURCHASE_QUOTATION = 27;
        public const int SALARY_CALCULATION = 28;
        public const int CALL_RECEIPT = 29;
        public const int CALL_ALLOCATION = 30;
        public const int PURCHASE_INDENT = 31;
        public const int CALL_REPORT = 32;
        public const int CANCEL_REF = 51;
        public const int PHYSICAL_STOCK = 61;
        public const int FORMS_RECEIVED_ATHOURITY = 71;
        public const int FORMS_CANCELLED_ATHOURITY = 72;

        // Method
        public const int METHOD_NEWREF = 1;
        public const int METHOD_ADJUSTMENT = 2;
        public const int METHOD_ADDREF = 3;
        public const int METHOD_ON_ACC = 4;
        public const int METHOD_BOTH = 5;
        public const int METHOD_ORPHAN = 6;

        public const int DEBIT = 1;
        public const int CREDIT = 2;

        /// <summary>
        /// T2 codes are listed out of numeric order: T2_INDENT_DATA is 36 but appears before 23.
        /// The values 22 and 30–35 are not assigned here.
        /// </summary>
        public const int T2_ACC_DATA = 1;
        public const int T2_ITEM_DATA = 2;
        public const int T2_BS_DATA = 3;
        public const int T2_ITEM_ORDER = 4;
        public const int T2_ACC_DATA_PDC = 5;
        public const int T2_MRP_OP_STOCK = 6;
        public const int T2_ITEM_DATA_INVOICE = 7;
        public const int T2_ACC_DATA_UNAPPROVED = 8;
        public const int T2_ITEM_DATA_UNAPPROVED = 9;
        public const int T2_BS_DATA_UNAPPROVED = 10;
        public const int T2_ACC_DATA_CANCELLED = 11;
        public const int T2_ITEM_DATA_CANCELLED = 12;
        public const int T2_BS_DATA_CANCELLED = 13;
        public const int T2_ITEM_ORDER_CANCELLED = 14;
        public const int T2_ITEM_ORDER_UNAPPROVED = 15;
        public const int T2_ITEM_DATA_INVOICE_UNAPPROVED = 16;
        public const int T2_SUB_ACC_DATA = 17;
        public const int T2_SUB_ACC_DATA_UNAPPROVED = 18;
        public const int T2_SUB_ACC_DATA_PDC = 19;
        public const int T2_QUOTATION_DATA = 20;
        public const int T2_ITEM_QUOTATION_UNAPPROVED = 21;
        public const int T2_INDENT_DATA = 36;
        public const int T2_JOB_DATA_OUT_HOUSE = 23;
        public const int T2_JOB_DATA_IN_HOUSE = 24;
        public const int T2_JOB_OP_DATA_OUT_HOUSE = 25;
        public const int T2_JOB_OP_DATA_IN_HOUSE = 26;
        public const int T2_JOB_DATA_OUT_HOUSE_UNAPPROVED = 27;
        public const int T2_JOB_DATA_IN_HOUSE_UNAPPROVED = 28;
        public const int T2_CALL_ITEM_DATA = 29;
        public const int T2_ITEM_INDENT_UNAPPROVED = 37;
        public const int T2_OP_CONSIGNMENT_ISSUABLE = 38;
        public const int T2_OP_CONSIGNMENT_RECEIVABLE = 39;

        /// <summary>
        /// The T4 table starts at 0, unlike the voucher, method and T2 tables, which start at 1.
        /// </summary>
        public const int T4_ACC_MULTICURR_OP_BAL = 0;
        public const int T4_ACC_BRANCH_CURR_OP_BAL = 1;
        public const int T4_ACC_BRANCH_OPBAL = 2;
        public const int T4_CC_OPBAL = 3;

        public const int IUT_MAIN = 0;
        public const int IUT_ALT = 1;
        public const int IUT_BOTH = 2;
        public const int IUT_TRAN = 3;
        public const int IUT_AUTO = 4;
        public const int IUT_PACKING = 5;

        /// <summary>
        /// ZERO_VAL is 1e-9 and not 0, so it works as a threshold: 0.0000000005 falls below it and
        /// 0.000000002 above it. MAX_NUM is 1e12, which a double holds exactly.
        /// </summary>
        public const double ZERO_VAL = 0.000000001;
        public const double MAX_NUM = 1000000000000;

        public const int VCHNO_ONLY = 1; // 0002
        public const int VCHNO_DATE = 2; // 04/04/2017
        public const int VCHNO_SERIES = 3; // 0002-SALE
        public const int VCHNO_SERIES_DATE = 4; //0002-SALE 04/04/2017
        public const int VCHCODE_ONLY = 5; //SALE-0002
    }

    /// <summary>
    /// AttributeUsage limits this attribute to properties, so applying it to a field or class fails
    /// to compile. AllowMultiple keeps its default of false, so each property can carry it at most
    /// once.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class XmlMappingAttribute : Attribute
    {
        private string name;
    }
}
