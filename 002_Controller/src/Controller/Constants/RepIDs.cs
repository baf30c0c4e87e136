/*
 * Declares public integer and string constants, grouped by name prefix (CC_, DID_, NOTE_,
 * SUB_RID_, PRID_, BS_/PL_SCHIII_, RID_, SAVEID_, PRSUBID_, CA_, COLOR_), with no methods and no
 * mutable state. Each prefix is its own numbering space, and the same number recurs across spaces:
 * 353 is both DID_TRANSPORT_DETAILS and PRID_REP_GROUP. A bare int therefore means nothing until
 * you know which family it came from. Declaration order often differs from numeric order, so
 * search the whole class before picking a new value. Because every member is const, the compiler
 * copies the literal into each caller, so changing a value has no effect on code built against the
 * old one until it is rebuilt.
 */
namespace Controller.Constants
{
    public partial class RepIDs
    {
        /// <summary>
        /// A seven-character literal. Because it is const it can be used as a case label or an
        /// attribute argument, and comparing against it compares the text "Default" as written
        /// here.
        /// </summary>
        public const string DEFAULT_REP_NAME = "Default";

        /// <summary>
        /// Three length limits expressed as character counts (35, 30, 255). They are plain ints, so
        /// nothing here checks strings against them. Whatever code uses them must do its own
        /// truncation or validation.
        /// </summary>
        public const int REP_NAME_LEN = 35;
        public const int REP_FIELD_NAME_LEN = 30;
        public const int REP_SCRIPT_LINE_LEN = 255;
        /// <summary>
        /// CC_ values run consecutively from 1 to 20 with no gaps or repeats. The next free value
        /// in this run is 21, provided no other CC_ constant has been added under that number.
        /// </summary>
        public const int CC_DOCUMENTS = 1;
        public const int CC_LETTERS = 2;
        public const int CC_VOUCHERS = 3;
        public const int CC_LABELS = 4;
        public const int CC_REGISTERS = 5;
        public const int CC_PARTYWISE_ANALYSIS = 6;
        public const int CC_IMPORT_VCH_FROM_EXCEL = 7;
        public const int CC_VAT_REGISTERS = 8;
        public const int CC_INV_REGISTERS = 9;
        public const int CC_PARAM_STOCK_STATUS_COLUMNAR = 10;
        public const int CC_REPORTS = 11;
        public const int CC_COST_CENTRE_ANALYSIS = 12;
        public const int CC_PAYROLL_REGISTERS = 13;
        public const int CC_SALARY_SLIP = 14;
        public const int CC_CONFIG_BALANCE_SHEET = 15;
        public const int CC_FAVCH = 16;
        public const int CC_FULL_N_FINAL_SLIP = 17;
        public const int CC_MAST_ADDINFO_BT = 18;
        public const int CC_PARTY_MAST_DASHBOARD = 19;
        public const int CC_BULK_VCH_FROM_GRID = 20;

        /// <summary>
        /// The DID_ values sit inside the band used by the RID_ constants from 351 to 374, and they
        /// take exactly the numbers that band skips: 353, 355, 358 and 360 fall between RID_TEMP_1
        /// (352), RID_DEPRECIATION (354), RID_NOTES_MNGR (356), RID_CUSTOM_REPORT (357),
        /// RID_DASH_BOARD (359) and RID_PIR_DETAILS (361). Code that puts DID_ and RID_ values into
        /// one collection would not see a clash. Pick any new value in this band with both families
        /// in mind.
        /// </summary>
        public const int DID_TRANSPORT_DETAILS = 353;
        public const int DID_APPROVAL_DATA_ENTRY = 355;
        public const int DID_REGULARIZED_PDC = 358;
        public const int DID_PURC_BILL_DETAILS = 360;

        /// <summary>
        /// 369 fills the single gap between RID_CHECK_INCOMPLETE_VOUCHERS (368) and RID_QUERY_LOG
        /// (370). This keeps the DID_/RID_ band from 351 to 374 free of repeated numbers.
        /// </summary>
        public const int DID_MASTER_BULK_UPDATION = 369;

        /// <summary>
        /// NOTE_REPID_ values run from 1 to 12 without gaps. They repeat numbers used by CC_, PRID_
        /// and RID_ constants, so they are only meaningful where a note family is expected.
        /// </summary>
        public const int NOTE_REPID_ACC_LEDGER = 1;
        public const int NOTE_REPID_PENDING_BILLS = 2;
        public const int NOTE_REPID_GSTR1_RECONCILATION = 3;
        public const int NOTE_REPID_GSTR2A_RECONCILATION = 4;
        public const int NOTE_REPID_GSTR3B_RECONCILATION = 5;
        public const int NOTE_REPID_R1_3B_RECONCILATION = 6;
        public const int NOTE_REPID_GST_R1 = 7;
        public const int NOTE_REPID_GST_R2 = 8;
        public const int NOTE_REPID_GST_3B = 9;
        public const int NOTE_REPID_GST_ITC04 = 10;
        public const int NOTE_REPID_GST_SUM = 11;
        public const int NOTE_REPID_GST_SUM_COMPOSITION = 12;
        /// <summary>
        /// This constant drops the "REPID" part of the prefix, yet its value 13 continues the
        /// NOTE_REPID_ run directly after 12. Treat it as the 13th member of that sequence when
        /// adding the next value, 14.
        /// </summary>
        public const int NOTE_RID_GSTR1_WEF_AUG2020_SUM = 13;

        /// <summary>
        /// The tracking pair uses 0 for one and 1 for all. Code that tests for "all" should compare
        /// with SUB_RID_ALL_TRACKING_NO rather than with a non-zero check borrowed from the
        /// account/group pair below.
        /// </summary>
        public const int SUB_RID_ONE_TRACKING_NO = 0;
        public const int SUB_RID_ALL_TRACKING_NO = 1;
        /// <summary>
        /// The account/group pair starts at 1, so here 1 means one and 2 means all. This is the
        /// opposite reading of 1 from the tracking pair above, where 1 means all. Reusing one
        /// comparison for both pairs would treat a single account as "all tracking numbers".
        /// </summary>
        public const int SUB_RID_ONE_ACC_OR_GRP = 1;
        public const int SUB_RID_ALL_ACC_OR_GRP = 2;

        /// <summary>
        /// PRID_ values from 1 to 19 run without gaps. The next constant jumps to 21, so 20 is not
        /// used by any PRID_ constant shown here.
        /// </summary>
        public const int PRID_SALE_INVOICE = 1;
        public const int PRID_PURCHASE_INVOICE = 2;
        public const int PRID_RECEIPT = 3;
        public const int PRID_DR_NOTE = 4;
        public const int PRID_CR_NOTE = 5;
        public const int PRID_MI_MEMO = 6;
        public const int PRID_PURCHASE_ORDER = 7;
        public const int PRID_SALES_ORDER = 8;
        public const int PRID_SALERET_INVOICE = 9;
        public const int PRID_PURCRET_INVOICE = 10;
        public const int PRID_MR_MEMO = 11;
        public const int PRID_PAYMENT = 12;
        public const int PRID_ST_MEMO = 13;
        public const int PRID_SALE_QUOTATION = 14;
        public const int PRID_PURCHASE_QUOTATION = 15;
        public const int PRID_PRODUCTION = 16;
        public const int PRID_STOCK_JOURNAL = 17;
        public const int PRID_UNASSEMBLE = 18;
        public const int PRID_PURCHASE_INDENT = 19;
        /// <summary>
        /// This run continues from 21 to 25 after the skipped 20. It is followed by a jump to 50,
        /// so 26 to 49 are free in this family.
        /// </summary>
        public const int PRID_BANK_SLIP = 21;
        public const int PRID_CHEQUE = 22;
        public const int PRID_CRM_CALL_RCPT = 23;
        public const int PRID_CRM_ALLOCATION = 24;
        public const int PRID_CRM_CALL_REPORT = 25;
        /// <summary>
        /// A single value at 50, separate from the 1–25 run above and the 150 run below.
        /// </summary>
        public const int PRID_INVVCH = 50;
        /// <summary>
        /// The 150–155 run is consecutive. Three of its members share the CONFIRMATION stem (153,
        /// 154, 155), so a new member of that stem would take 156 unless that number is already in
        /// use elsewhere.
        /// </summary>
        public const int PRID_PAYMENT_REMINDER = 150;
        public const int PRID_STATEMENT_OFAC = 151;
        public const int PRID_FORM_REMINDER = 152;
        public const int PRID_CONFIRMATION = 153;
        public const int PRID_CONFIRMATION_OF_VAT = 154;
        public const int PRID_CONFIRMATION_OF_GST = 155;
        /// <summary>
        /// 200–213 run without gaps and mix several LABEL members with three DASHBOARD members
        /// (209–211) and PRID_DEF_CONFIG (212). PRID_BOM_LABEL at 213 follows them, so label values
        /// are not contiguous: a range check from 200 to 208 would miss it.
        /// </summary>
        public const int PRID_ACC_LABEL = 200;
        public const int PRID_ITEM_LABEL = 201;
        public const int PRID_MC_LABEL = 202;
        public const int PRID_CC_LABEL = 203;
        public const int PRID_BILL_BY_BILL_REFERENCE_LABEL = 204;
        public const int PRID_EMP_LABEL = 205;
        public const int PRID_BROKER_LABEL = 206;
        public const int PRID_AUTHOR_LABEL = 207;
        public const int PRID_CONTACT_LABEL = 208;
        public const int PRID_PARTYMAST_DASHBOARD = 209;
        public const int PRID_ITEMMAST_DASHBOARD = 210;
        public const int PRID_CONTACTMAST_DASHBOARD = 211;
        public const int PRID_DEF_CONFIG = 212;
        public const int PRID_BOM_LABEL = 213;
        /// <summary>
        /// The register values start at 226, so 214 to 225 are unused. They run consecutively to
        /// 236 before the two analysis members.
        /// </summary>
        public const int PRID_SALE_REG = 226;
        public const int PRID_PURC_REG = 227;
        public const int PRID_SALERET_REG = 228;
        public const int PRID_PURCRET_REG = 229;
        public const int PRID_SALEORDER_REG = 230;
        public const int PRID_PURCORDER_REG = 231;
        public const int PRID_MATISSUE_REG = 232;
        public const int PRID_MATRCPT_REG = 233;
        public const int PRID_STKTFR_REG = 234;
        public const int PRID_PAYMENT_REG = 235;
        public const int PRID_RECEIPT_REG = 236;
        /// <summary>
        /// 237 and 238 close the first register run. PRID_PARTY_GROUP_WISE_* analysis members live
        /// much later, at 301 and 302, so the analysis values are not contiguous.
        /// </summary>
        public const int PRID_PARTY_WISE_SALES_ANALYSIS = 237;
        public const int PRID_PARTY_WISE_PURC_ANALYSIS = 238;
        /// <summary>
        /// The first import run covers 240 to 252; 239 is skipped. The import members are then
        /// interrupted by four register members (253–256) and resume at 257–259, so "is an import"
        /// cannot be tested with one range such as 240–259.
        /// </summary>
        public const int PRID_IMPORT_SALE_VOUCHER_FROM_EXCEL = 240;
        public const int PRID_IMPORT_PURC_VOUCHER_FROM_EXCEL = 241;
        public const int PRID_IMPORT_SALERET_VOUCHER_FROM_EXCEL = 242;
        public const int PRID_IMPORT_PURCRET_VOUCHER_FROM_EXCEL = 243;
        public const int PRID_IMPORT_STKTFR_VOUCHER_FROM_EXCEL = 244;
        public const int PRID_IMPORT_MATISSUE_VOUCHER_FROM_EXCEL = 245;
        public const int PRID_IMPORT_MATRCPT_VOUCHER_FROM_EXCEL = 246;
        public const int PRID_IMPORT_PAYMENT_VOUCHER_FROM_EXCEL = 247;
        public const int PRID_IMPORT_RECEIPT_VOUCHER_FROM_EXCEL = 248;
        public const int PRID_IMPORT_JOURNAL_VOUCHER_FROM_EXCEL = 249;
        public const int PRID_IMPORT_CONTRA_VOUCHER_FROM_EXCEL = 250;
        public const int PRID_IMPORT_DEBIT_NOTE_FROM_EXCEL = 251;
        public const int PRID_IMPORT_CREDIT_NOTE_FROM_EXCEL = 252;
        /// <summary>
        /// Four register members placed between the two import runs. Together with 226–236 they
        /// show that register values come in two separate blocks.
        /// </summary>
        public const int PRID_JOURNAL_REG = 253;
        public const int PRID_CONTRA_REG = 254;
        public const int PRID_DEBIT_NOTE_REG = 255;
        public const int PRID_CREDIT_NOTE_REG = 256;
        /// <summary>
        /// The import run resumes here at 257 through 259, right after the register block that ends
        /// at 256.
        /// </summary>
        public const int PRID_IMPORT_SALEORDER_FROM_EXCEL = 257;
        public const int PRID_IMPORT_PURCORDER_FROM_EXCEL = 258;
        public const int PRID_IMPORT_BANK_STATEMENT_FROM_EXCEL = 259;
        /// <summary>
        /// Four consecutive values from 281 to 284. They sit apart from the 226–256 register
        /// values, although their names also contain REGISTERS.
        /// </summary>
        public const int PRID_VAT_SALE_REGISTERS = 281;
        public const int PRID_VAT_PURCHASE_REGISTERS = 282;
        public const int PRID_VAT_SALE_RETURN_REGISTERS = 283;
        public const int PRID_VAT_PURCHASE_RETURN_REGISTERS = 284;
        /// <summary>
        /// PRID_PARAM_STOCK_STATUS_COLUMNAR is 300, and the analysis members continue from 301 to
        /// 306. Its CC_ counterpart by name is CC_PARAM_STOCK_STATUS_COLUMNAR, with the unrelated
        /// value 10; nothing in this class links the two.
        /// </summary>
        public const int PRID_PARAM_STOCK_STATUS_COLUMNAR = 300;
        public const int PRID_PARTY_GROUP_WISE_SALES_ANALYSIS = 301;
        public const int PRID_PARTY_GROUP_WISE_PURC_ANALYSIS = 302;
        public const int PRID_ITEM_WISE_SALES_ANALYSIS = 303;
        public const int PRID_ITEM_WISE_PURC_ANALYSIS = 304;
        public const int PRID_ITEM_GROUP_WISE_SALES_ANALYSIS = 305;
        public const int PRID_ITEM_GROUP_WISE_PURC_ANALYSIS = 306;
        /// <summary>
        /// A separate run from 310 to 313 for the DB_IMPORT members, with 307 to 309 unused.
        /// </summary>
        public const int PRID_DB_IMPORT_BILL_BY_BILL_REFERENCE = 310;
        public const int PRID_DB_IMPORT_BATCH_REFERENCE = 311;
        public const int PRID_DB_IMPORT_ORDER_REFERENCE = 312;
        public const int PRID_DB_IMPORT_CHALLAN_REFERENCE = 313;
        /// <summary>
        /// 350–357 run without gaps. Two of them equal DID_ values: PRID_REP_GROUP and
        /// DID_TRANSPORT_DETAILS are both 353, and PRID_REP_PRINT_FROM_GRID and
        /// DID_APPROVAL_DATA_ENTRY are both 355. A switch on one int cannot list both constants of
        /// a pair as case labels, because C# rejects duplicate case values.
        /// </summary>
        public const int PRID_USER_DEFINED_COLUMN = 350;
        public const int PRID_REP_FILTER = 351;
        public const int PRID_REP_SEARCH = 352;
        public const int PRID_REP_GROUP = 353;
        public const int PRID_REP_FONT_SIZE = 354;
        public const int PRID_REP_PRINT_FROM_GRID = 355;
        public const int PRID_REP_GRAPH = 356;

        /// <summary>
        /// A run from 401 to 403. The QUOTATION and INDENT register members are kept apart from the
        /// 226–256 register members.
        /// </summary>
        public const int PRID_SALEQUOTATION_REG = 401;
        public const int PRID_PURCQUOTATION_REG = 402;
        public const int PRID_PURCINDENT_REG = 403;
        /// <summary>
        /// A lone value at 501. It has the same number as RID_STOCKSTATUS_GROUPED, so the family
        /// must be known before the number is read.
        /// </summary>
        public const int PRID_REPORTS_PRINT_CONFIG = 501;
        /// <summary>
        /// 550–553 without gaps. Each CC_-related name here has a mirror: CC-wise and account-wise
        /// variants alternate with their group-wise forms.
        /// </summary>
        public const int PRID_CC_WISE_ACCOUNT_ANALYSIS = 550;
        public const int PRID_CC_GROUP_WISE_ACCOUNT_ANALYSIS = 551;
        public const int PRID_ACCOUNT_WISE_CC_ANALYSIS = 552;
        public const int PRID_ACCOUNT_GROUP_WISE_CC_ANALYSIS = 553;
        /// <summary>
        /// 601–607 without gaps. PRID_FULL_AND_FINAL_SLIP (607) closes the run, and
        /// CC_FULL_N_FINAL_SLIP, with value 17, is the similarly named CC_ member.
        /// </summary>
        public const int PRID_SALARY_REG = 601;
        public const int PRID_SALARY_SLIP = 602;
        public const int PRID_SALARY_VCH = 603;
        public const int PRID_LEAVE_ENCASHMENT_REG = 604;
        public const int PRID_OVERTIME_REG = 605;
        public const int PRID_BONUS_REG = 606;
        public const int PRID_FULL_AND_FINAL_SLIP = 607;
        /// <summary>
        /// 651–655 without gaps. The statement members that follow jump to 666, leaving 656 to 665
        /// unused in this family.
        /// </summary>
        public const int PRID_CONFIG_BALANCE_SHEET = 651;
        public const int PRID_CONFIG_PROFIT_LOSS = 652;
        public const int PRID_CONFIG_BALANCE_SHEET_ON_ENTER = 653;
        public const int PRID_BALANCE_SHEET_SCHIII = 654;
		public const int PRID_BALANCE_SHEET_NON_CORP = 655;
        /// <summary>
        /// 666 and 667 pair with the 654/655 balance-sheet members by name, but the numbers are not
        /// offset consistently: 654 + 12 = 666, while 655 + 12 = 667. The gap is the same for both
        /// pairs here, yet nothing enforces it for new members.
        /// </summary>
        public const int PRID_PROFIT_LOSS_SCHIII_CORP = 666;
        public const int PRID_PROFIT_LOSS_SCHIII_NON_CORP = 667;

        /// <summary>
        /// BS_SCHIII_ codes run without gaps from 0 (NONE) to 31. Since 0 is also the default value
        /// of an int in C#, an unset int field compares equal to BS_SCHIII_NONE, and equally to
        /// PL_SCHIII_NONE below.
        /// </summary>
        public const int BS_SCHIII_NONE = 0;
        public const int BS_SCHIII_ADVANCES_FROM_CUSTOMERS = 1;
        public const int BS_SCHIII_CAPITAL_WORK_IN_PROGRESS = 2;
        public const int BS_SCHIII_CASH_AND_CASH_EQUIVALENTS = 3;
        public const int BS_SCHIII_CURRENT_INVESTMENT = 4;
        public const int BS_SCHIII_CURRENT_ACCOUNT_PARTNER = 5;
        public const int BS_SCHIII_DEFERRED_TAX = 6;
        public const int BS_SCHIII_DEFERRED_TAX_ASSETS = 7;
        public const int BS_SCHIII_DRAWINGS = 8;
        public const int BS_SCHIII_FIXED_ASSETS = 9;
        public const int BS_SCHIII_INTANGIBLE_ASSETS_UNDER_DEVELOPMENT = 10;
        public const int BS_SCHIII_LONG_TERM_BORROWINGS = 11;
        public const int BS_SCHIII_LONG_TERM_LOANS_AND_ADVANCES = 12;
        public const int BS_SCHIII_MONEY_RECEIVED_AGAINST_SHARE_WARRANTS = 13;
        public const int BS_SCHIII_NON_CURRENT_ASSETS = 14;
        public const int BS_SCHIII_OTHER_CURRENT_ASSETS = 15;
        public const int BS_SCHIII_OTHER_CURRENT_LIABILITIES = 16;
        public const int BS_SCHIII_OTHER_LONG_TERM_LIABILITIES = 17;
        public const int BS_SCHIII_OTHER_NON_CURRENT_ASSETS = 18;
        public const int BS_SCHIII_OUTSTANDING_EXPENSES = 19;
        public const int BS_SCHIII_PROVISIONS = 20;
        public const int BS_SCHIII_RESERVES_AND_SURPLUS = 21;
        public const int BS_SCHIII_SHARE_CAPITAL_PROPRIETARY_PARTNERS_CAPITAL = 22;
        public const int BS_SCHIII_SHORT_TERM_LOANS_AND_ADVANCES = 23;
        public const int BS_SCHIII_SHORT_TERM_BORROWINGS = 24;
        public const int BS_SCHIII_SHORT_TERM_PROVISIONS = 25;
        public const int BS_SCHIII_TAX_PAYABLE_RECEIVABLE = 26;
        /// <summary>
        /// Codes 27–30 are the UNTAGGED members and 31 is the single TAGGED member. A check for
        /// "untagged" by range therefore spans 27 to 30, and 31 lies just outside it.
        /// </summary>
        public const int BS_SCHIII_UNTAGGED_ACC_ASSETS = 27;
        public const int BS_SCHIII_UNTAGGED_ACC_LIABILITIES = 28;
        public const int BS_SCHIII_UNTAGGED_ACC_NON_ASSETS_NON_LIABILITIES = 29;
        public const int BS_SCHIII_UNTAGGED_ACCS = 30;
        public const int BS_SCHIII_TAGGED_ACC = 31;
  
        /// <summary>
        /// This value, 102, equals BS_SCHIII_NA_BALSHEET two lines below. Both names compare equal
        /// at run time, and a switch cannot carry both as case labels.
        /// </summary>
        public const int BS_SCHIII_NOT_APPLICABLE_FOR_BS = 102;

        /// <summary>
        /// 101 and 102 sit above both the BS_ range (0–31) and the PL_ range (0–6), so they never
        /// clash with a real code. Code 101 is also BS_SCHIII_NOT_APPLICABLE_FOR_PNL. This gives
        /// two names for each of the two values.
        /// </summary>
        public const int BS_SCHIII_NA_PNL = 101;
        public const int BS_SCHIII_NA_BALSHEET = 102;                        

        /// <summary>
        /// PL_SCHIII_ codes run from 0 to 6 and reuse the same small numbers as the BS_SCHIII_
        /// codes. For example, 1 is both PL_SCHIII_DEPRECIATION and
        /// BS_SCHIII_ADVANCES_FROM_CUSTOMERS, so a stored code is readable only together with which
        /// schedule it belongs to.
        /// </summary>
        public const int PL_SCHIII_NONE = 0;
        public const int PL_SCHIII_DEPRECIATION = 1;
        public const int PL_SCHIII_FINANCE_COSTS = 2;
        public const int PL_SCHIII_OTHER_INCOME = 3;
        public const int PL_SCHIII_OTHER_OPERATING_INCOME = 4;
        public const int PL_SCHIII_EMPLOYEE_BENEFIT_EXPENSE = 5;
        public const int PL_SCHIII_INDIRECT_OPERATING_EXPENSE = 6;
        /// <summary>
        /// It carries the BS_ prefix even though it sits in the PL_ block. Its value 101 matches
        /// BS_SCHIII_NA_PNL, so either name works in comparisons, but only one of them can appear
        /// as a case label.
        /// </summary>
        public const int BS_SCHIII_NOT_APPLICABLE_FOR_PNL = 101;

        /// <summary>
        /// 701–713 give one value per voucher kind, consecutively. They cover ten kinds ending in a
        /// register-like name and three MEMO kinds (711–713).
        /// </summary>
        public const int PRID_FAVCH_SALE = 701;
        public const int PRID_FAVCH_PURC = 702;
        public const int PRID_FAVCH_SALE_RETURN = 703;
        public const int PRID_FAVCH_PURC_RETURN = 704;
        public const int PRID_FAVCH_PAYMENT = 705;
        public const int PRID_FAVCH_RECEIPT = 706;
        public const int PRID_FAVCH_JOURNAL = 707;
        public const int PRID_FAVCH_CONTRA = 708;
        public const int PRID_FAVCH_DEBIT_NOTE = 709;
        public const int PRID_FAVCH_CREDIT_NOTE = 710;
        public const int PRID_FAVCH_MI_MEMO = 711;
        public const int PRID_FAVCH_MR_MEMO = 712;
        public const int PRID_FAVCH_ST_MEMO = 713;
        /// <summary>
        /// 714 follows the thirteen individual FAVCH members. Code that iterates the individual
        /// kinds by range should stop at 713 so it does not also pick up this combined value.
        /// </summary>
        public const int PRID_FAVCH_ALL = 714;
        /// <summary>
        /// 715 continues the 70x numbering but has no FAVCH in its name. A range test for FAVCH
        /// values from 701 to 715 would include it.
        /// </summary>
        public const int PRID_IMAGE_PRINTING = 715;

        /// <summary>
        /// RID_ values from 0 to 10 run without gaps. RID_BAL_SHEET is 0, the default value of an
        /// int in C#, so an int field that was never set already reads as this report ID; check for
        /// that before trusting a zero.
        /// </summary>
        public const int RID_BAL_SHEET = 0;
        public const int RID_PROFIT_LOSS = 1;
        public const int RID_TRIALBAL_ALPHA = 2;
        public const int RID_TRIALBAL_GROUPED = 3;
        public const int RID_BAL_SHEET_VERTICAL = 4;
        public const int RID_PROFIT_LOSS_VERTICAL = 5;
        public const int RID_TRIALBAL_HIERARCHICAL_DET = 6;
        public const int RID_BAL_SHEET_ON_ENTER = 7;
        public const int RID_TRIALBAL_DIFF = 8;
        public const int RID_MATCH_TRIALBAL = 9;
        public const int RID_PAYMT_RCPT_REG_COLUMNAR = 10;

        /// <summary>
        /// The ledger run starts at 12, so 11 is skipped. It then runs without gaps to 34, with
        /// RID_ACC_LEDGER itself at 19, in the middle rather than at the start.
        /// </summary>
        public const int RID_ACC_LEDGER_MULTICUR = 12;
        public const int RID_ACC_LEDGER_SLIP_FORMAT = 13;
        public const int RID_ACC_LEDGER_HORIZONTAL = 14;
        public const int RID_ACC_LEDGER_SELECTED = 15;
        public const int RID_ACC_DAYBOOK_WITHCASH = 16;
        public const int RID_ACC_REGISTER_PYMT_RCPT = 17;
        public const int RID_ACC_DAYBOOK = 18;
        public const int RID_ACC_LEDGER = 19;
        public const int RID_CASHBANKBOOK = 20;
        public const int RID_ACC_REGISTER = 21;
        public const int RID_ACC_TRAN_LEDGER = 22;
        public const int RID_MERGED_ACC_LEDGER = 23;
        public const int RID_SUB_ACC_LEDGER = 24;
        public const int RID_BOTSWANA_CUSTOMER_STATEMENT = 25;
        public const int RID_PARTY_DAYBOOK = 26;
        public const int RID_ACC_REGISTER_COL = 27;
        public const int RID_ACC_REGISTER_LISTVOUCHER = 28;
        public const int RID_ACC_REGISTER_LISTVOUCHER_DIRECT = 29;
        public const int RID_ACC_REGISTER_PYMT_RCPT_LISTVOUCHER = 30;
        public const int RID_BANKBOOK_FOR_CLR_DATE = 31;
        public const int RID_SUB_ACC_LEDGER_MULTICUR = 32;
        public const int RID_PROFIT_LOSS_MONTHLY_DETAILED_VERTICAL = 33;
        public const int RID_ACC_LEDGER_COLUMNAR = 34;


        /// <summary>
        /// 37–39 follow a gap that leaves 35 and 36 unused. The three BSANNEX members are
        /// contiguous.
        /// </summary>
        public const int RID_BSANNEX_LOAN_ADV_ASSET = 37;
        public const int RID_BSANNEX_UNSECURED_LOANS = 38;
        public const int RID_BSANNEX_LOANS_LIABILITIES = 39;
        /// <summary>
        /// 46–48, with 40 to 45 unused before them and 49 unused after.
        /// </summary>
        public const int RID_INCOME_EXPENDITURE_ACCOUNT = 46;
        public const int RID_UNMOVED_ACCOUNT = 47;
        public const int RID_UNBILLED_PARTIES = 48;
        /// <summary>
        /// 50–58 without gaps, followed by a jump that leaves 59 and 60 unused.
        /// </summary>
        public const int RID_ACCSUM_VERTICAL = 50;
        public const int RID_ACC_DAILY_BAL = 51;
        public const int RID_ACC_DAILY_SUM = 52;
        public const int RID_ACC_CONSUM = 53;
        public const int RID_ACC_TRANSUM = 54;
        public const int RID_ACCSUM_HORIZONTAL = 55;
        public const int RID_GRPSUM_HORIZONTAL = 56;
        public const int RID_PL_SUM = 57;
        public const int RID_MIN_MAX_CASH = 58;
        /// <summary>
        /// 61–70 without gaps. RID_ACCOUNT_AGEING_SUM_GROUP_WISE, at 71 below, continues this run
        /// rather than sitting next to RID_ACCOUNT_AGEING_SUM (66).
        /// </summary>
        public const int RID_ACC_GROUP_CONSUM = 61;
        public const int RID_POS_SUMMARY = 62;
        public const int RID_POS_SETTLEMENT_DET = 63;
        public const int RID_PDC_SUMMARY = 64;
        public const int RID_PDC_DET = 65;
        public const int RID_ACCOUNT_AGEING_SUM = 66;
        public const int RID_LEDGER_ABSTRACT = 67;
        public const int RID_TAX_ABSTRACT = 68;
        public const int RID_LEDGER_ABSTRACT_DET = 69;
        public const int RID_PARTY_ABSTRACT = 70;

        /// <summary>
        /// 71 carries on directly from RID_PARTY_ABSTRACT (70), although by name it pairs with
        /// RID_ACCOUNT_AGEING_SUM at 66.
        /// </summary>
        public const int RID_ACCOUNT_AGEING_SUM_GROUP_WISE = 71;

        /// <summary>
        /// 72 comes next in sequence. By name it pairs with RID_PL_SUM at 57, fifteen values
        /// earlier.
        /// </summary>
        public const int RID_PL_SUM_BRANCHWISE = 72;

        /// <summary>
        /// 73–78 then 80 and 81; 79 is skipped, so the settlement pair does not directly follow
        /// RID_PROFIT_LOSS_MONTHLY_DETAILED (78).
        /// </summary>
        public const int RID_ACC_INVALID_PAN = 73;
        public const int RID_ACC_TURNOVER_DETAILS = 74;
        public const int RID_CASH_CREDIT_SALES = 75;
        public const int RID_PARTY_CASH_ABSTRACT = 76;
        public const int RID_BILL_WISE_CASH_SUMMARY = 77;
        public const int RID_PROFIT_LOSS_MONTHLY_DETAILED = 78;
        public const int RID_ACC_SETTLEMENT_DETAILS = 80;
        public const int RID_ACC_SETTLEMENT_SUMMARY = 81;
        /// <summary>
        /// 100–108 without gaps. The run then skips 109 and 110 and continues from 111 to 118.
        /// </summary>
        public const int RID_LISTMASTER_DIRECT = 100;
        public const int RID_LISTMASTER = 101;
        public const int RID_LISTUSER = 102;
        public const int RID_LIST_ST_VCH = 103;
        public const int RID_CL_MASTERLIST = 104;
        public const int RID_CL_INVDAYBOOK = 105;
        public const int RID_CL_ACCDAYBOOK = 106;
        public const int RID_BLOCKEDMASTER = 107;
        public const int RID_DEACTIVATEMASTER = 108;
        public const int RID_LIST_ST_VCH_LISTVOUCHER_DIRECT = 111;
        public const int RID_LIST_ST_VCH_LISTVOUCHER = 112;
        public const int RID_CL_PAYDAYBOOK = 113;
        public const int RID_CL_OTHERDAYBOOK = 114;
        public const int RID_CL_CALLDAYBOOK = 115;
        public const int RID_LIST_MOBILE_USER = 116;
        public const int RID_LIST_OF_TRANSACTIONS_ON_HOLIDAYS = 117;
        public const int RID_HIGHEST_AND_LOWEST_VALUE_OF_TRANSACTION = 118;
        /// <summary>
        /// 120 sits alone, with 119 unused before it. The two TYPE_ constants declared after it are
        /// not RID_ values.
        /// </summary>
        public const int RID_APPROVAL = 120;
        /// <summary>
        /// TYPE_MASTER (1) and TYPE_VOUCHER (2) are a separate two-value set that happens to be
        /// declared among the RID_ members. Their values repeat RID_PROFIT_LOSS (1) and
        /// RID_TRIALBAL_ALPHA (2), so they should not be stored where a RID_ is expected.
        /// </summary>
        public const int TYPE_MASTER = 1;
        public const int TYPE_VOUCHER = 2;
        /// <summary>
        /// 121–123 continue from RID_APPROVAL (120) and skip over the TYPE_ constants declared
        /// between them.
        /// </summary>
        public const int RID_VCH_STAT = 121;
        public const int RID_MAST_STAT = 122;
        public const int RID_TO_BE_APPROVED_VCH_LIST = 123;
        /// <summary>
        /// 131–137 without gaps, after 124 to 130 left unused. RID_CANCELLED_VOUCHERS (135) sits in
        /// the middle of the VCHTYPE members (131–134) and the log members (136, 137).
        /// </summary>
        public const int RID_BLANK_VCHTYPE = 131;
        public const int RID_DUPLICATE_VCHTYPE = 132;
        public const int RID_MISSING_VCHTYPE = 133;
        public const int RID_UNSEQUENCED_VCHTYPE = 134;
        public const int RID_CANCELLED_VOUCHERS = 135;
        public const int RID_USER_LOG = 136;
        public const int RID_VCHAUDIT = 137;
        /// <summary>
        /// 140–142, with 138 and 139 unused. RID_AUDIT_TRAIL at 142 is separate from
        /// RID_AUDITTRAIL_DETAILED at 1983.
        /// </summary>
        public const int RID_MISSING_VCH_NO = 140;
        public const int RID_MSME_DET_REP = 141;
        public const int RID_AUDIT_TRAIL = 142;
        /// <summary>
        /// 150–160 without gaps, but not in declaration order. RID_CC_MONSUM_VERTICAL (152) is
        /// declared after 154, so reading the lines in order suggests 152 is free when it is not.
        /// </summary>
        public const int RID_CC_LEDGER = 150;
        public const int RID_CC_TRIAL_ALPHA = 151;
        public const int RID_CCGRP_SUM = 153;
        public const int RID_CC_TRAN_LIST = 154;
        public const int RID_CC_MONSUM_VERTICAL = 152;
        public const int RID_CC_MONSUM_HORIZONTAL = 155;
        public const int RID_CC_ACC_SUM = 156;
        public const int RID_ACC_CC_SUM = 157;
        public const int RID_CC_VCHTYPE_SUM = 158;
        public const int RID_VCHTYPE_CC_SUM = 159;
        public const int RID_CC_TRIAL_DETAIL = 160;

        /// <summary>
        /// 200–217 with 202 skipped. RID_BROKER_OUTSTANDING_SUM_EXTRA (220) belongs near
        /// RID_BROKER_OUTSTANDING_SUM (210) by name but is declared near the end of the class.
        /// </summary>
        public const int RID_AMOUNT_RECPAY = 200;
        public const int RID_BILLS_RECPAY = 201;
        public const int RID_BILLS_RECPAY_SUM = 203;
        public const int RID_AGEING = 204;
        public const int RID_AGEING_SUM = 205;
        public const int RID_ONACC_ENTRIES = 206;
        public const int RID_ONACC_ENTRIES_SUM = 207;
        public const int RID_BILL_DET = 208;
        public const int RID_BROKER_OUTSTANDING = 209;
        public const int RID_BROKER_OUTSTANDING_SUM = 210;
        public const int RID_BILLWISE_STATEMENT = 211;
        public const int RID_BILLS_SUMMARY = 212;
        public const int RID_BILLS_RECPAY_FIFO = 213;
        public const int RID_AGEING_FIFO_ON_ENTER = 214;
        public const int RID_BILLS_RECPAY_FIFO_SUMMARY = 215;
        public const int RID_BILLS_RECPAY_WITH_UDYAM_NO = 216;
        public const int RID_BILLS_RECPAY_SUM_WITH_UDYAM_NO = 217;
        /// <summary>
        /// 250–258 without gaps. The four MAHAJANI members (255–258) alternate between a base
        /// variant and a SUMM_LEVEL variant.
        /// </summary>
        public const int RID_INT_PROD = 250;
        public const int RID_INT_BILLS = 251;
        public const int RID_INTSUM_PROD = 252;
        public const int RID_INTSUM_BILLS = 253;
        public const int RID_INT_BANK = 254;
        public const int RID_INT_PROD_MAHAJANI = 255;
        public const int RID_INT_PROD_MAHAJANI_SUMM_LEVEL = 256;
        public const int RID_INT_PROD_MAHAJANI_BILL_REF_WISE = 257;
        public const int RID_INT_PROD_MAHAJANI_BILL_REF_WISE_SUMM_LEVEL = 258;
        /// <summary>
        /// 301 and 302, the first values after the gap from 259 to 300.
        /// </summary>
        public const int RID_BANK_RECO_ENTRIES = 301;
        public const int RID_BANK_RECO_STATEMENT = 302;
        /// <summary>
        /// 311–312, then 321–328 without gaps. The jump from 312 to 321 leaves 313 to 320 unused.
        /// </summary>
        public const int RID_ROYALTY = 311;
        public const int RID_ROYALTY_SUM = 312;
        public const int RID_BROKERAGE = 321;
        public const int RID_BROKERAGE_SUM = 322;
        public const int RID_BROKERAGE_ITEMWISE = 323;
        public const int RID_BROKERAGE_BROKERWISE = 324;
        public const int RID_BROKERAGE_ITEMWISE_DET = 325;
        public const int RID_BROKERAGE_BROKERWISE_DET = 326;
        public const int RID_ACCVCH_BROKERAGE = 327;
        public const int RID_ACCVCH_BROKERAGE_SUM = 328;

        /// <summary>
        /// 331–340 then 342. 341 is skipped, so RID_PF_ECR_II_ERETURN (342) does not directly
        /// follow RID_PF_ECR_ERETURN (335).
        /// </summary>
        public const int RID_PAYROLL_PAY_SLIP = 331;
        public const int RID_PAYROLL_REGISTER = 332;
        public const int RID_SALARY_LISTVOUCHER = 333;
        public const int RID_PAYROLL_REGISTER_STANDARD = 334;
        public const int RID_PF_ECR_ERETURN = 335;
        public const int RID_SALARY_COMPONENT_REGISTER = 336;
        public const int RID_ESI_ERETURN = 337;
        public const int RID_PAYROLL_BANK_ADVICE = 338;
        public const int RID_PAYROLL_LOAN_ADVANCE = 339;
        public const int RID_SALARY_REG_ENRTYLEVEL = 340;
        public const int RID_PF_ECR_II_ERETURN = 342;
        /// <summary>
        /// 351–374 with gaps at 353, 355, 358, 360 and 369. Those are exactly the DID_ values
        /// declared near the top, so the two families together fill this band without a shared
        /// number. Choosing one of those gap values for a new RID_ would make it equal to a DID_.
        /// </summary>
        public const int RID_DAILY_MSG = 351;
        public const int RID_TEMP_1 = 352;
        public const int RID_DEPRECIATION = 354;

        public const int RID_NOTES_MNGR = 356;
		public const int RID_CUSTOM_REPORT = 357;

        public const int RID_DASH_BOARD = 359;

        public const int RID_PIR_DETAILS = 361;
        public const int RID_TARGET_CONFIG = 362;
        public const int RID_BCN_UTILITY = 363;
        public const int RID_VOUCHER_WISE_BS = 364;
        public const int RID_SHORTCUT_KEYS = 365;
        public const int RID_LIST_OF_LOGIN_USERS = 366;
        public const int RID_EVENT_LOG = 367;
        public const int RID_CHECK_INCOMPLETE_VOUCHERS = 368;
        public const int RID_QUERY_LOG = 370;
        public const int RID_PRINT_TRANSPORT_VCH = 371;
        public const int RID_SHOW_PARTY_DETAILS = 372;
        public const int RID_CARRY_FORWARD_PENDING_REFS = 373;
        public const int RID_BANK_STATEMENT_MAPPING_LIST = 374;
        /// <summary>
        /// 501–506 then 509, with 507 and 508 unused. RID_STOCKSTATUS_GROUPED (501) has the same
        /// number as PRID_REPORTS_PRINT_CONFIG.
        /// </summary>
        public const int RID_STOCKSTATUS_GROUPED = 501;
        public const int RID_STOCKSTATUS_ALPHA = 502;
        public const int RID_ITEMSTOCK_MC = 503;
        public const int RID_PRICE_LIST = 504;
        public const int RID_STOCKSTATUS_COLUMNAR = 505;
        public const int RID_STOCKSTATUS_HIERARCHICAL_DET = 506;
      

        public const int RID_STOCKSTATUS_ITEM_TAX_RATE_WISE = 509;
        /// <summary>
        /// The 1000-range starts at 1001 and runs to 1014 without gaps.
        /// </summary>
        public const int RID_INV_DAYBOOK = 1001;
        public const int RID_STOCK_LEDGER = 1002;
        public const int RID_ITEM_MC_LEDGER = 1003;
        public const int RID_INV_REGISTER = 1004;
        public const int RID_MC_REG = 1005;
        public const int RID_BS_LEDGER = 1006;
        public const int RID_MERGED_ITEM_LEDGER = 1007;
        public const int RID_STOCK_LEDGER_CHALLAN = 1008;
        public const int RID_ITEM_DAYBOOK = 1009;
        public const int RID_INV_REGISTER_COL = 1010;
        public const int RID_INV_REGISTER_LISTVOUCHER = 1011;
        public const int RID_INV_REGISTER_LISTVOUCHER_DIRECT = 1012;
        public const int RID_PHYSICAL_STOCK_LISTVOUCHER = 1013;
        public const int RID_PARTY_WISE_ITEM_STOCK = 1014;
        /// <summary>
        /// 1051–1068 without gaps, after 1015 to 1050 left unused.
        /// </summary>
        public const int RID_ITEMSUM_VERTICAL = 1051;
        public const int RID_ITEM_DAILYSUM = 1052;
        public const int RID_ITEM_DAILYBAL = 1053;
        public const int RID_ITEM_CONSUM = 1054;
        public const int RID_IGRPSUM_HORIZONTAL = 1055;
        public const int RID_ITEMSUM_HORIZONTAL = 1056;
        public const int RID_ITEM_TRANSUM = 1057;
        public const int RID_ITEM_GROUP_CONSUM = 1058;
        public const int RID_ITEM_NEGATIVE_STOCK = 1059;
        public const int RID_ITEM_MINMAX_BAL = 1060;
        public const int RID_ITEM_UNMOVEDSUM = 1061;
        public const int RID_ITEMWISE_DISCOUNT = 1062;
        public const int RID_ITEM_FREE_QTY_DET = 1063;
        public const int RID_STOCK_AGEING_SUM = 1064;
        public const int RID_MINIMUM_LEVEL = 1065;
        public const int RID_REORDER_LEVEL = 1066;
        public const int RID_MAXIMUM_LEVEL = 1067;
        public const int RID_ITEMWISE_MARKUP = 1068;

        /// <summary>
        /// 1101–1132 except 1118. 1119 follows 1117 directly in declaration order, so the skipped
        /// 1118 is easy to miss.
        /// </summary>
        public const int RID_BATCH_RECISS = 1101;
        public const int RID_BATCH_RECISS_SUM = 1102;
        public const int RID_ONACC_BATCH = 1103;
        public const int RID_ONACC_BATCH_SUM = 1104;
        public const int RID_BATCH_DET = 1105;
        public const int RID_BATCHWISE_STATEMENT = 1106;
        public const int RID_MRP_WISE_STOCK = 1107;
        public const int RID_MRP_STOCK_DET = 1108;
        public const int RID_ITEM_SERIALNO_STOCK = 1109;
        public const int RID_ITEM_SERIALNO_HISTORY = 1110;
        public const int RID_BATCH_AGEING = 1111;
        public const int RID_BATCH_AGEING_SUM = 1112;
        public const int RID_ITEM_PARAM_STOCK_LEDGER = 1113;
        public const int RID_PARAM_WISE_STOCK_STATUS = 1114;
        public const int RID_PARAM_WISE_STOCK_DET = 1115;
        public const int RID_ITEM_SERIALNO_AGEING = 1116;
        public const int RID_PARAM_WISE_STOCK_AGEING = 1117;
        public const int RID_PARAM_WISE_STOCK_STATUS_COLUMNAR = 1119;
        public const int RID_ITEM_BCN_HISTORY = 1120;
        public const int RID_BCN_WISE_STOCK_STATUS = 1121;
        public const int RID_BCN_WISE_STOCK_DET = 1122;
        public const int RID_BCN_AGEING = 1123;
        public const int RID_ITEM_PARAM_PRICE = 1124;
        public const int RID_ITEM_SNINSTALLATION = 1125;
        public const int RID_SERIALNO_ON_ACCOUNT = 1126;
        public const int RID_PARAM_ON_ACCOUNT = 1127;
        public const int RID_SERIALNO_ONACCOUNT_SUM = 1128;
        public const int RID_PARAM_ONACCOUNT_SUM = 1129;
        public const int RID_ITEM_SERIALNO_STOCK_SUM = 1130;
        public const int RID_ITEM_SERIALNO_AGEING_SUM = 1131;
        public const int RID_PARAM_WISE_STOCK_AGEING_SUM = 1132;

        /// <summary>
        /// 1134–1138 then 1140. 1133 and 1139 are unused, so the run is not contiguous either side
        /// of RID_ITEM_BCN_PRICE.
        /// </summary>
        public const int RID_PARAM_MAXIMUM_LEVEL = 1134;
        public const int RID_PARAM_MINIMUM_LEVEL = 1135;
        public const int RID_PARAM_REORDER_LEVEL = 1136;
        public const int RID_MRP_WISE_STOCK_LEDGER = 1137;
        public const int RID_ITEM_BCN_PRICE = 1138;
        public const int RID_BCN_CLOSING_STOCK = 1140;

        /// <summary>
        /// 1156, 1157, then 1172. The DET member takes a value much higher than its base (1157 +
        /// 15), and the values 1158–1171 in the lines below sit between them.
        /// </summary>
        public const int RID_TDS_PENDING_REF = 1156;
        public const int RID_TDS_AUDIT = 1157;
        public const int RID_TDS_AUDIT_DET = 1172;

        /// <summary>
        /// 1158–1160 then 1171. The TDS family therefore uses 1156–1160, 1171 and 1172, not a
        /// single contiguous block.
        /// </summary>
        public const int RID_TDS_ALL_REF = 1158;
        public const int RID_TDS_26Q_NEW = 1159;
        public const int RID_TDS_26Q_DET_NEW = 1160;
        public const int RID_TDS_PAYMENT = 1171;

        /// <summary>
        /// 1201–1211 without gaps.
        /// </summary>
        public const int RID_BO_UNNUM_VCH_EXCEPTIONS = 1201;
        public const int RID_BO_UNSPECIFIED_MC_EXCEPTIONS = 1202;
        public const int RID_BO_UNTAGGED_VCH_SERIES_TRAN = 1203;
        public const int RID_BO_UNAPPROVED_VCH_EXCEPTIONS = 1204;
        public const int RID_HO_BO_MATCH_VOUCHERS = 1205;
        public const int RID_HO_BO_SYNC_LOG = 1206;
        public const int RID_OBJECT_HISTORY = 1207;
        public const int RID_HO_BO_EXPLORER = 1208;
        public const int RID_HO_BO_SYNC_CONFIG_CHANGED = 1209;
        public const int RID_HO_BO_IMPROPER_ENTRY_EXPLORER = 1210;
        public const int RID_BO_SYNC_CHECK_LIST = 1211;
        /// <summary>
        /// A lone value at 1251.
        /// </summary>
        public const int RID_SCHEME_USED = 1251;
        /// <summary>
        /// 1451–1454, 1457–1468, 1470–1476 and 1480–1481. 1455, 1456, 1469 and 1477–1479 are unused
        /// in this band.
        /// </summary>
        public const int RID_SALES_TAX_SUM_YEARLY = 1451;
        public const int RID_RECON_VAT_ACC = 1452;
        public const int RID_COMPOSITION_TAX = 1453;
        public const int RID_PROVISIONAL_RETURN = 1454;
        public const int RID_ITEM_TAX_RATE_WISE_SUM = 1457;
        public const int RID_ITEM_TAX_RATE_WISE_DET = 1458;
        public const int RID_VAT_REGISTERS = 1459;
        public const int RID_VAT_SALE_REGISTER = 1460;
        public const int RID_VAT_PURCHASE_REGISTER = 1461;
        public const int RID_VAT_SALE_RETURN_REGISTER = 1462;
        public const int RID_VAT_PURCHASE_RETURN_REGISTER = 1463;
        public const int RID_SALE_IN_TRANSIT_REG = 1464;

        public const int RID_ITEM_WISE_TAX_RATE = 1465;
        public const int RID_DAILY_PURCHASE_VAT_SUM = 1466;
        public const int RID_DAILY_SALE_VAT_SUM = 1467;
        public const int RID_ITEMHSNCODEWISE_DET = 1468;
        public const int RID_VAT_TIN_VALIDATION = 1470;
        public const int RID_RECON_TAX_RATE = 1471;
        public const int RID_TMP_COMBINED_VAT_REGISTER = 1472;
        public const int RID_TMP_VAT_SALE_PURC_REGISTER = 1473;
        public const int RID_INVALID_ACC_ENTRIES = 1474;

        public const int RID_ITEM_TAX_CATEGORY_CHANGE = 1475;
        public const int RID_AUDIT = 1476;
        
        public const int RID_INVALID_TAX_RATE_SALE_PURC = 1480;
        public const int RID_INVALID_TAX_RATE_ACC = 1481;

        /// <summary>
        /// 1601–1623 except 1611, so RID_PENQUOTATION_DOCWISE (1612) does not follow
        /// RID_PENCHALLAN_DOCWISE (1610) by one.
        /// </summary>
        public const int RID_PENORDERS = 1601;
        public const int RID_PENORDERS_SUM = 1602;
        public const int RID_ORDER_DET = 1603;
        public const int RID_ORDERWISE_STATEMENT = 1604;
        public const int RID_SALEPURC_WO_ORDER = 1605;
        public const int RID_PENCHALLAN = 1606;
        public const int RID_PENCHALLAN_SUM = 1607;
        public const int RID_CHALLAN_DET = 1608;
        public const int RID_PENORDERS_DOCWISE = 1609;
        public const int RID_PENCHALLAN_DOCWISE = 1610;
        public const int RID_PENQUOTATION_DOCWISE = 1612;
        public const int RID_PENQUOTATIONS = 1613;
        public const int RID_PENQUOTATIONS_SUM = 1614;
        public const int RID_QUOTATION_DET = 1615;
        public const int RID_QUOTATION_PURCHASE_COMPARISION_PARTYWISE = 1616;
        public const int RID_QUOTATION_PURCHASE_COMPARISION_ITEMWISE = 1617;
        public const int RID_PENINDENTS = 1618;
        public const int RID_PENINDENTS_SUM = 1619;
        public const int RID_PENINDENT_DOCWISE = 1620;
        public const int RID_INDENT_DET = 1621;
        public const int RID_PARAM_PENORDERS = 1622;
        public const int RID_PARAM_PENORDERS_SUM = 1623;

        /// <summary>
        /// 1651–1668 without gaps.
        /// </summary>
        public const int RID_SPA_ITEMWISE = 1651;
        public const int RID_SPA_PARTYWISE = 1652;
        public const int RID_SPA_IGRPWISE = 1653;
        public const int RID_SPA_AGRPWISE = 1654;
        public const int RID_SPA_PARTYWISE_COL = 1655;
        public const int RID_SPA_MONTHLY_QUARTELY = 1656;
        public const int RID_SPA_PARTYGROUP_WISE_COL = 1657;
        public const int RID_SPA_ITEMWISE_COL = 1658;
        public const int RID_SPA_ITEMGROUP_WISE_COL = 1659;
        public const int RID_SPA_ITEM_OR_PARTY_WISE_SALE = 1660;
        public const int RID_CGA_ITEMWISE = 1661;
        public const int RID_CGA_MCWISE = 1662;
        public const int RID_CGA_IGRPWISE = 1663;
        public const int RID_CGA_MCGRPWISE = 1664;
        public const int RID_MONTHLY_SALE = 1665;
        public const int RID_QUARTERLY_SALE = 1666;
        public const int RID_MONTHLY_PURCHASE = 1667;
        public const int RID_QUARTERLY_PURCHASE = 1668;
        /// <summary>
        /// 1701–1716 without gaps. The SALE, PURCHASE and MATERIAL_ISSUE triples (1704–1715) follow
        /// a fixed order inside each group of three.
        /// </summary>
        public const int RID_ITEMTRAN_LIST = 1701;
        public const int RID_PARTYTRAN_LIST = 1702;
        public const int RID_CGA_ITEMTRAN_LIST = 1703;
        public const int RID_SPA_ITEMWISE_SALE = 1704;
        public const int RID_SPA_ITEMWISE_PURCHASE = 1705;
        public const int RID_SPA_ITEMWISE_MATERIAL_ISSUE = 1706;
        public const int RID_SPA_IGRPWISE_SALE = 1707;
        public const int RID_SPA_IGRPWISE_PURCHASE = 1708;
        public const int RID_SPA_IGRPWISE_MATERIAL_ISSUE = 1709;
        public const int RID_SPA_PARTYWISE_SALE = 1710;
        public const int RID_SPA_PARTYWISE_PURCHASE = 1711;
        public const int RID_SPA_PARTYWISE_MATERIAL_ISSUE = 1712;
        public const int RID_SPA_AGRPWISE_SALE = 1713;
        public const int RID_SPA_AGRPWISE_PURCHASE = 1714;
        public const int RID_SPA_AGRPWISE_MATERIAL_ISSUE = 1715;
        public const int RID_ITEMTRAN_LIST_FOR_MATERIAL_ISSUE_RECEIPT = 1716;

        /// <summary>
        /// 1717–1724 without gaps. The ONENTER variants (1722–1724) are not offset from their bases
        /// by one fixed amount: ITEMWISE goes 1717 → 1722 (+5), and PARTY_ITEM_WISE goes 1721 →
        /// 1724 (+3).
        /// </summary>
        public const int RID_SPA_BROKER_ITEMWISE = 1717;
        public const int RID_SPA_BROKER_PARTYWISE = 1718;
        public const int RID_SPA_BROKER_IGRPWISE = 1719;
        public const int RID_SPA_BROKER_AGRPWISE = 1720;
        public const int RID_SPA_BROKER_PARTY_ITEM_WISE = 1721;
        public const int RID_SPA_BROKER_ITEMWISE_ONENTER = 1722;
        public const int RID_SPA_BROKER_PARTYWISE_ONENTER = 1723;
        public const int RID_SPA_BROKER_PARTY_ITEM_WISE_ONENTER = 1724;

        /// <summary>
        /// 1751–1761 without gaps.
        /// </summary>
        public const int RID_QUERY_INV = 1751;
        public const int RID_QUERY_ACC_BAL = 1752;
        public const int RID_QUERY_ITEM_BAL = 1753;
        public const int RID_GLOBAL_QUERY = 1754;
        public const int RID_QUERY_SQL = 1755;
        public const int RID_GLOBAL_QUERY_MAST = 1756;
        public const int RID_QUERY_ACC = 1757;
        public const int RID_QUERY_PROD = 1758;
        public const int RID_QUERY_CONTACT_BAL = 1759;
        public const int RID_QUERY_EMP_BAL = 1760;
        public const int RID_QUERY_CALL = 1761;

        /// <summary>
        /// 1801–1810, 1813–1815 and 1826–1842 except 1838. 1811, 1812 and 1816–1825 are unused.
        /// </summary>
        public const int RID_CASH_FLOW = 1801;
        public const int RID_CASH_FLOW_DET = 1802;
        public const int RID_CASH_FLOW_DET_ACC = 1803;
        public const int RID_CASH_FLOW_LEDGER = 1804;
        public const int RID_FUNDS_FLOW  = 1805;
        public const int RID_FUNDS_FLOW_DET = 1806;
        public const int RID_FUNDS_FLOW_DET_ACC = 1807;
        public const int RID_BUDGET = 1808;
        public const int RID_TARGET = 1809;
        public const int RID_CREDIT_LIMIT = 1810;
        public const int RID_RATIO = 1813;
        public const int RID_RATIO_DET = 1814;
        public const int RID_TARGET_VARIANCE = 1815;
        public const int RID_BILLWISE_PROFITABILITY = 1826;
        public const int RID_PARTYWISE_PROFITABILITY = 1827;
        public const int RID_MCWISE_PROFITABILITY = 1828;
        public const int RID_BROKERWISE_PROFITABILITY = 1829;
        public const int RID_BATCHWISE_PROFITABILITY = 1830;
        public const int RID_BATCHWISE_PROFITABILITY_SUM = 1831;
        public const int RID_BATCHWISE_PROFITABILITY_DET = 1832;
        public const int RID_ITEM_SERIALNO_PROFITABILITY = 1833;
        public const int RID_ITEM_SERIALNO_PROFITABILITY_SUM = 1834;
        public const int RID_STOCK_PARAMETERIZED_PROFITABILITY = 1835;
        public const int RID_ITEM_GP = 1836;
        public const int RID_ITEMWISE_PROFITABILITY_SALE = 1837;
        public const int RID_PARTYWISE_PROFITABILITY_SUM = 1839;
        public const int RID_MCWISE_PROFITABILITY_SUM = 1840;
        public const int RID_BROKERWISE_PROFITABILITY_SUM = 1841;
        public const int RID_STOCK_PARAMETERIZED_PROFITABILITY_SUM = 1842;

        /// <summary>
        /// 1871–1883 without gaps.
        /// </summary>
        public const int RID_MULTICOMP_ACC_BAL = 1871;
        public const int RID_MULTICOMP_ITEM_BAL = 1872;
        public const int RID_MULTICOMP_AGRP_BAL = 1873;
        public const int RID_MULTICOMP_IGRP_BAL = 1874;
        public const int RID_MULTICOMP_BAL_SHEET = 1875;
        public const int RID_MULTICOMP_PL = 1876;
        public const int RID_MULTICOMP_ITEM_MC_BAL = 1877;
        public const int RID_MULTICOMP_TRIAL_BAL = 1878;
        public const int RID_MULTICOMP_STOCKSTATUS = 1879;
        public const int RID_MULTICOMP_BILLS_RECE_ISSUE = 1880;
        public const int RID_MULTICOMP_BILLS_RECE_ISSUE_SUM = 1881;
        public const int RID_MULTICOMP_AGEING_RECE_PAY = 1882;
        public const int RID_MULTICOMP_AGEING_RECE_PAY_SUM = 1883;

        /// <summary>
        /// 1884–1891 hold the _NEW variants, but their offsets from the originals differ.
        /// RID_MULTICOMP_ACC_BAL goes 1871 → 1884 (+13), while RID_MULTICOMP_TRIAL_BAL goes 1878 →
        /// 1886 (+8). A _NEW value cannot be computed from the original by arithmetic; use the
        /// constant itself.
        /// </summary>
        public const int RID_MULTICOMP_ACC_BAL_NEW = 1884;
        public const int RID_MULTICOMP_ITEM_BAL_NEW = 1885;
        public const int RID_MULTICOMP_TRIAL_BAL_NEW = 1886;
        public const int RID_MULTICOMP_BILLS_RECE_ISSUE_NEW = 1887;
        public const int RID_MULTICOMP_BILLS_RECE_ISSUE_SUM_NEW = 1888;
        public const int RID_MULTICOMP_STOCKSTATUS_NEW = 1889;
        public const int RID_MULTICOMP_AGEING_RECE_PAY_NEW = 1890;
        public const int RID_MULTICOMP_AGEING_RECE_PAY_SUM_NEW = 1891;

        /// <summary>
        /// 1901–1909 without gaps.
        /// </summary>
        public const int RID_MR_ITEMWISE = 1901;
        public const int RID_MR_PARTYWISE = 1902;
        public const int RID_MI_ITEMWISE = 1903;
        public const int RID_MI_PARTYWISE = 1904;
        public const int RID_ITEM_PARTY_LEDGER = 1905;
        public const int RID_ITEM_RECEIVABLE_SUM = 1906;
        public const int RID_ITEM_ISSUABLE_SUM = 1907;
        public const int RID_PARTY_RECEIVABLE_SUM = 1908;
        public const int RID_PARTY_ISSUABLE_SUM = 1909;

        /// <summary>
        /// 1951–1956 without gaps.
        /// </summary>
        public const int RID_PROD_PLAN = 1951;
        public const int RID_BOM = 1952;
        public const int RID_ITEM_UTILISATION = 1953;
        public const int RID_PROD_VARIANCE = 1954;
        public const int RID_PROD_VARIANCE_SUM = 1955;
        public const int RID_OTHER_VCH_PROD_VARIANCE_SUM = 1956;

        /// <summary>
        /// 1974–1982 without gaps, followed directly by the audit members at 1983.
        /// </summary>
        public const int RID_CALL_EXPLORER = 1974;
        public const int RID_FAQ_DATABASE_LIST = 1975;
        public const int RID_CALL_DAY_BOOK = 1976;
        public const int RID_CONTACT_SUMMARY = 1977;
        public const int RID_EXECUTIVE_SUMMARY = 1978;
        public const int RID_CALL_HISTORY = 1979;
        public const int RID_AMC_WARRANTY_DETAILS = 1980;
        public const int RID_AMC_WARRANTY_EXPIRY = 1981;
        public const int RID_CRM_CONTACTS_TAGGED_WITH_ACCOUNTS = 1982;

        /// <summary>
        /// 1983–1986: each base member is followed directly by its ONENTER variant.
        /// </summary>
        public const int RID_AUDITTRAIL_DETAILED = 1983;
        public const int RID_AUDITTRAIL_DETAILED_ONENTER = 1984;
        public const int RID_MOBILEAPP_AUDITLOG = 1985;
        public const int RID_MOBILEAPP_AUDITLOG_ONENTER = 1986;
    
        /// <summary>
        /// 3151–3166. From 3151 to 3162, OUT_HOUSE members are odd and IN_HOUSE members are even.
        /// 3163 is IN_HOUSE and 3164 is OUT_HOUSE, which breaks that pattern, so parity cannot be
        /// used to tell the two apart.
        /// </summary>
        public const int RID_PEND_JOB_REFS_OUT_HOUSE = 3151;
        public const int RID_PEND_JOB_REFS_IN_HOUSE = 3152;
        public const int RID_PARTY_ITEM_JOB_LEDGER_OUT_HOUSE = 3153;
        public const int RID_PARTY_ITEM_JOB_LEDGER_IN_HOUSE = 3154;
        public const int RID_JOB_SUMMARY_OUT_HOUSE = 3155;
        public const int RID_JOB_SUMMARY_IN_HOUSE = 3156;
        public const int RID_JOB_REGISTER_OUT_HOUSE = 3157;
        public const int RID_JOB_REGISTER_IN_HOUSE = 3158;
        public const int RID_JOB_REFS_FINSHED_OUT_HOUSE = 3159;
        public const int RID_JOB_REFS_FINISHED_IN_HOUSE =	3160;
        public const int RID_FG_PARTY_ITEM_JOB_LEDGER_OUT_HOUSE = 3161;
        public const int RID_FG_PARTY_ITEM_JOB_LEDGER_IN_HOUSE = 3162;
        public const int RID_FG_PARTY_ITEM_JOB_LEDGER_PARAM_WISE_IN_HOUSE = 3163;
        public const int RID_FG_PARTY_ITEM_JOB_LEDGER_PARAM_WISE_OUT_HOUSE = 3164;
        public const int RID_PARTY_ITEM_JOB_LEDGER_PARAM_WISE_OUT_HOUSE = 3165;
        public const int RID_PARTY_ITEM_JOB_LEDGER_PARAM_WISE_IN_HOUSE = 3166;

        /// <summary>
        /// 3201–3211 without gaps.
        /// </summary>
        public const int RID_TRACKING_SYSTEM_CLOSING_STOCK_DET = 3201;
        public const int RID_TRACKING_SYSTEM_TRIAL_BAL = 3202;
        public const int RID_TRACKING_SYSTEM_DAY_BOOK = 3203;
        public const int RID_TRACKING_SYSTEM_ACC_LEDGER = 3204;
        public const int RID_TRACKING_SYSTEM_ACC_SUMMARY = 3205;
        public const int RID_TRACKING_SYSTEM_ITEM_LEDGER = 3206;
        public const int RID_TRACKING_SYSTEM_ITEM_SUMMARY_ITEM_MC_WISE = 3207;
        public const int RID_TRACKING_SYSTEM_ITEM_SUMMARY_MC_ITEM_WISE = 3208;
        public const int RID_TRACKING_SYSTEM_ITEM_SUMMARY_ITEM_WISE = 3209;
        public const int RID_TRACKING_SYSTEM_PARTY_ITEM_JOB_LEDGER_OUT_HOUSE = 3210;
        public const int RID_TRACKING_SYSTEM_PARTY_ITEM_JOB_LEDGER_IN_HOUSE = 3211;

        /// <summary>
        /// 3401–3407 without gaps.
        /// </summary>
        public const int RID_TAXRATEWISE_SUM = 3401;
        public const int RID_VRC_SUMMARY = 3402;
        public const int RID_TAXCATEGORYWISEITEM = 3403;
        public const int RID_COMMODITY_CODEWISE = 3404;
        public const int RID_COMMODITY_CODEWISE_DET = 3405;
        public const int RID_TAXCATEGORYWISEITEM_GST = 3406;
        public const int RID_COMMODITY_CODEWISE_ITEMWISE_DET = 3407;

        /// <summary>
        /// 3651–3664 except 3658.
        /// </summary>
        public const int RID_TCS_PENDING_REF = 3651;
        public const int RID_TCS_ALL_REF = 3652;
        public const int RID_TCS_27EQ_ANNEX_DET = 3653;
        public const int RID_TCS_27EQ = 3654;
        public const int RID_TCS_ERET = 3655;
        public const int RID_PAN_BASED_GROSS_SALE_RCPT = 3656;
        public const int RID_PAN_BASED_GROSS_RCPT_DETS = 3657;
        public const int RID_PAN_BASED_GROSS_PURC_PYMT = 3659;
        public const int RID_PAN_BASED_GROSS_PYMT_DETS = 3660;
        public const int RID_PAN_BASED_GROSS_PURC = 3661;
        public const int RID_PAN_BASED_GROSS_PURC_DETS = 3662;
        public const int RID_PAN_BASED_GROSS_SALE = 3663;
        public const int RID_PAN_BASED_GROSS_SALE_DETS = 3664;

        /// <summary>
        /// 3701 and 3702, followed by a jump to 3711.
        /// </summary>
        public const int RID_GSTINDIA_SUM = 3701;
        public const int RID_GSTINDIA_SUM_ONENTER = 3702;

        /// <summary>
        /// A long run from 3711 to 3802 without gaps in value. Many base members have SUM, ERETURN
        /// or ONENTER variants at unrelated positions, so look each variant up by name.
        /// </summary>
        public const int RID_GST_R1 = 3711;
        public const int RID_GST_R2 = 3712;
        public const int RID_GST_R3 = 3713;
        public const int RID_GST_R4 = 3714;
        public const int RID_GST_R8 = 3715;
        public const int RID_GSTR1_7_10 = 3716;
        public const int RID_GSTR1_12 = 3717;
        public const int RID_GSTR2_7 = 3718;
        public const int RID_GSTR3_TABLE6_1_AND_6_3 = 3719;
        public const int RID_GSTR3_TABLE6_2_AND_6_4 = 3720;
        public const int RID_GSTR3_TABLE6_5 = 3721;
        public const int RID_GSTR3_TABLE6_7_AND_8 = 3722;
        public const int RID_GSTR3_TABLE7_1 = 3723;
        public const int RID_GSTR3_TABLE7_2 = 3724;
        public const int RID_GSTR3_TABLE7_3 = 3725;
        public const int RID_GSTR1_TABLE13_2 = 3726;
        public const int RID_GSTR1_8 = 3727;
        public const int RID_GSTR2_13 = 3728;
        public const int RID_GSTR_FORM_3B = 3729;
        public const int RID_GST_TAX_ON_ADVANCE = 3730;
        public const int RID_GST_ADVANCE_ADJUSTED = 3731;
        public const int RID_RCM_LIABILITY_VCH = 3732;
        public const int RID_GSTR_3B_VCH_LIST = 3733;
        public const int RID_GST_ADVANCE_REF_DET = 3734;
        public const int RID_GST_TAX_ON_ADVANCE_LIST = 3735;
        public const int RID_GST_ADVANCE_ADJUSTED_LIST = 3736;
        public const int RID_GST_R1_TEMP = 3737;
        public const int RID_GST_R1_SUM = 3738;
        public const int RID_GSTR1_TABLE11 = 3739;
        public const int RID_GST_R2_SUM = 3740;
        public const int RID_RCM_LIABILITY_BATCH_VCHS = 3741;
        public const int RID_GST_R1_INVALID_DATA = 3742;
        public const int RID_GST_R2_JSON_MISMATCH_SUMMARY = 3743;
        public const int RID_GST_R4_SUM = 3744;
        public const int RID_GST_R2_JSON_MISMATCH_DET = 3745;
        public const int RID_INWARD_SUPPLY_REG = 3746;
        public const int RID_OUTWARD_SUPPLY_REG = 3747;
        public const int RID_GSTINDIA_SUM_FOR_COMPOSITION = 3748;
        public const int RID_GST_TAX_RATE_WISE_STOCK = 3749;
        public const int RID_GST_ITC_04_MFG_2_JW = 3750;
        public const int RID_GST_ITC_04_JW_2_MFG = 3751;
        public const int RID_GST_EWAY_BILL = 3752;
        public const int RID_GST_EWAY_BILL_ERETURN = 3753;
        public const int RID_GST_EWAY_BILL_MASTER_DET = 3754;
        public const int RID_GST_EWAY_BILL_MASTER_DET_ERETURN = 3755;
        public const int RID_GST_R2A_SUMMARY = 3756;
        public const int RID_GST_R2A_DETAIL = 3757;
        public const int RID_GST_R2A_QUAT_SUMMARY = 3758;
        public const int RID_RECONCILE_GST_ACC_SALE = 3759;
        public const int RID_RECONCILE_GST_ACC_PURCHASE = 3760;
        public const int RID_RECONCILE_GST_ACC_ACCOUNT = 3761;
        public const int RID_RECON_GSTR2A_PARTYWISE_COMPARE = 3762;
        public const int RID_GST_EWAY_BILL_AUDIT_DET = 3763;
        public const int RID_ACC_GST_SEARCH_ON_PORTAL = 3764;
        public const int RID_GST_R2A_SUMMARY_SAVED = 3765;
        public const int RID_GST_R9 = 3766;
        public const int RID_GST_MONTHLY_RETURN_SUM = 3767;
        public const int RID_GST_MONTHLY_RETURN = 3768;
        public const int RID_GST_R6 = 3769;
        public const int RID_GST_R6_ERETURN = 3770;
        public const int RID_GST_MONTHLY_RETURN_ONENTER = 3771;
        public const int RID_GST_R9_ON_ENTER = 3772;
        public const int RID_GST_R9_ANNUAL_RETURN_SUM = 3773;
        public const int RID_GST_R9_ANNUAL_RETURN = 3774;
        public const int RID_GST_R9_ANNUAL_RETURN_ONENTER = 3775;
        public const int RID_GST_R9A_ANNUAL_RETURN_SUM = 3776;
        public const int RID_GST_R9A_ANNUAL_RETURN = 3777;
        public const int RID_GST_R1_RECONCILE_SAVED = 3778;
        public const int RID_GST_R1_RECONCILE = 3779;
        public const int RID_GST_R1_RECONCILE_QUAT = 3780;
        public const int RID_GST_R1_PARTY_WISE_SUM = 3781;
        public const int RID_GST_R1_PARTY_WISE_COMP = 3782;
        public const int RID_GST_R1_PARTY_WISE_DET = 3783;
        public const int RID_GST_RFD_STMT_1A = 3784;
        public const int RID_GST_RFD_STMT_1A_RETURN = 3785;
        public const int RID_GST_SAHAJ_RETURN_SUM = 3786;
        public const int RID_GST_SAHAJ_RETURN = 3787;
        public const int RID_GST_SUGAM_RETURN_SUM = 3788;
        public const int RID_GST_SUGAM_RETURN = 3789;
        public const int RID_GST_REGULAR_RETURN_SUM = 3790;
        public const int RID_GST_REGULAR_RETURN = 3791;
        public const int RID_GST_REGULAR_RETURN_ONENTER = 3792;
        public const int RID_GST_EWB_CHECK_DISTANCE = 3793;
        public const int RID_GST_SAHAJ_RETURN_ONENTER = 3794;
        public const int RID_GST_R9_ERETURN = 3795;
        public const int RID_GST_R9A_ERETURN = 3796;
        public const int RID_GST_SUGAM_RETURN_ONENTER = 3797;
        public const int RID_GST_CMP_08_SUM = 3798;
        public const int RID_GST_CMP_08 = 3799;
        public const int RID_GST_RFD_STMT_1A_ON_ENTER = 3800;
        public const int RID_GST_REGISTER = 3801;
        public const int RID_GST_ITEM_PARTY_SUM = 3802;
        /// <summary>
        /// 3821–3824 after 3803–3820 left unused.
        /// </summary>
        public const int RID_INPUT_TAX_CLAIMABLE = 3821;
        public const int RID_INPUT_TAX_CLAIMABLE_DET = 3822;
        public const int RID_GST_EXCISE_CLAIMABLE = 3823;
        public const int RID_GST_EXCISE_CLAIMABLE_DET = 3824;
        /// <summary>
        /// 3851–3887 without gaps. After 3887 the next value in declaration order is 3889.
        /// </summary>
        public const int RID_GST_ERETURN_R1 = 3851;
        public const int RID_GST_ERETURN_R2 = 3852;
        public const int RID_GST_ERETURN = 3853;
        public const int RID_GST_RCM_DET = 3854;
        public const int RID_GST_RCM_SUM = 3855;
        public const int RID_EXPENSE_GST_NATURE_WISE = 3856;
        public const int RID_GST_NATURE_EXPENSE_WISE = 3857;
        public const int RID_SALE_TYPE_SUM_GST = 3858;
        public const int RID_GST_EXPENSE_DET = 3859;
        public const int RID_SALE_TYPE_SUM_DET_GST = 3860;
        public const int RID_QRY_ON_GSTIN = 3861;
        public const int RID_GST_COMMON_MISTAKES = 3862;
        public const int RID_GSTR_3B_ERETURN = 3863;
        public const int RID_QRY_ON_HSNCODE = 3864;
        public const int RID_GST_PARTY_WISE_PURC_SUMM = 3865;
        public const int RID_GST_PARTY_WISE_PURC_DET = 3866;
        public const int RID_GST_ERETURN_R4 = 3867;
        public const int RID_GST_TAX_CAT_WISE_DET = 3868;
        public const int RID_GST_ITC_04_ERETURN = 3869;
        public const int RID_GST_PURCHASE_REGISTER = 3870;
        public const int RID_GST_PURCHASE_REGISTER_ERETURN = 3871;
        public const int RID_GST_REGULAR_ERETURN = 3872;
        public const int RID_GST_SAHAJ_ERETURN = 3873;
        public const int RID_GST_SUGAM_ERETURN = 3874;
        public const int RID_GST_PURCHASE_EXPENSE_WISE_ITC_SUM = 3875;
        public const int RID_GST_PURCHASE_EXPENSE_WISE_ITC = 3876;
        public const int RID_GST_BILL_WISE_ITC_REVERSAL = 3877;
        public const int RID_GST_HSN_WISE_SUMMARY = 3878;
        public const int RID_GST_BILL_WISE_ITC_REVERSAL_SUM = 3879;
        public const int RID_GST_HSN_WISE_SUMMARY_ON_ENTER = 3880;
        public const int RID_GST_TAX_RATE_WISE_LIABLITY_SUM = 3881;
        public const int RID_GST_TAX_RATE_WISE_LIABLITY = 3882;
        public const int RID_GST_EXPENSE_WISE_ITC_REVERSAL = 3883;
        public const int RID_GST_RFD_S05 = 3884;
        public const int RID_GST_RFD_S05_ERETURN = 3885;
        public const int RID_GST_RFD_S05B = 3886;
        public const int RID_GST_RFD_S05B_ERETURN = 3887;
        public const int RID_GST_RFD_S04 = 3889;
        /// <summary>
        /// Values from here continue consecutively through 4000, so the 3990s band is fully used by
        /// the GST members that follow.
        /// </summary>
        public const int RID_GST_RFD_S04_ERETURN = 3990;
        public const int RID_GST_RFD_S04_ON_ENTER = 3991;
        public const int RID_GST_R1_3B_RECONCILE_SUM = 3992;
        public const int RID_GST_R1_3B_RECONCILE_DET = 3993;
        public const int RID_GST_3B_RECONCILE_SUM = 3994;
        public const int RID_GST_3B_RECONCILE_DET = 3995;
        public const int RID_GST_MONTHLY_ITC_TAGGING_PARTY_WISE = 3996;
        public const int RID_GST_R2A_REGISTER_VCHWISE = 3997;
        public const int RID_GST_R2A_REGISTER_PARTYWISE = 3998;
        public const int RID_GSTR1_FILING_STATUS = 3999;
        public const int RID_GST_MONTHLY_ITC_TAGGING_VCH_WISE = 4000;
        public const int RID_GST_UP_EWAYBILL_REG = 4001;
        public const int RID_GST_KFC_RETURN_SUM = 4002;
        public const int RID_GST_KFC_RETURN = 4003;
        public const int RID_GST_EINV_GEN_IRN_DET = 4004;

        /// <summary>
        /// 4005–4008 continue from 4004 without gaps.
        /// </summary>
        public const int RID_GST_ANNEX1_TRANSACTION_ERROR = 4005;
        public const int RID_GST_EINV_GEN_IRN_DET_ERETURN = 4006;
        public const int RID_GST_ITC_CLAIMED_REGISTER_PARTY_WISE = 4007;
        public const int RID_GST_ITC_CLAIMED_REGISTER_DATE_WISE = 4008;

        /// <summary>
        /// 4009–4012 continue the sequence. RID_GST_R2_JSON_MISMATCH_SUMMARY_PARTY_WISE (4012) sits
        /// here, far from its related members at 3743 and 3745.
        /// </summary>
        public const int RID_GST_RETURN1_SUM = 4009;
        public const int RID_GST_RETURN1 = 4010;

        public const int RID_GST_RETURN1_ONENTER = 4011;
        public const int RID_GST_R2_JSON_MISMATCH_SUMMARY_PARTY_WISE = 4012;

        /// <summary>
        /// 4013–4017 without gaps.
        /// </summary>
        public const int RID_GSTR4_ANNUAL_RETURN_SUM = 4013;
        public const int RID_GSTR4_ANNUAL_RETURN = 4014;
        public const int RID_GSTR4_ANNUAL_RETURN_DET = 4015;
        public const int RID_GSTR4_ANNUAL_ERETURN = 4016;
        public const int RID_GSTR4_TRANSACTION_ERROR = 4017;

        /// <summary>
        /// 4018–4028 without gaps. RID_GSTR1_WEF_AUG2020_SUM (4018) is not equal to
        /// NOTE_RID_GSTR1_WEF_AUG2020_SUM (13); the two belong to different families.
        /// </summary>
        public const int RID_GSTR1_WEF_AUG2020_SUM = 4018;
        public const int RID_GSTR1_WEF_AUG2020 = 4019;
        public const int RID_GSTR1_WEF_AUG2020_DET = 4020;
        public const int RID_GSTR1_WEF_AUG2020_ERETURN = 4021;
        public const int RID_GSTR_2B_RECONCILE_SUM = 4022;
        public const int RID_GSTR_2B_RECONCILE_PARTYWISE_COMPARE = 4023;
        public const int RID_GSTR_2B_RECONCILE_PARTYWISE_DET = 4024;
        public const int RID_GST_MONTHLY_ITC_TAGGING_PARTY_WISE_2B = 4025;
        public const int RID_GST_MONTHLY_ITC_TAGGING_VCH_WISE_2B = 4026;
        public const int RID_GST_MONTHLY_RCM_REGISTER = 4027;
        public const int RID_GST_R2B_JSON_MISMATCH_SUMMARY = 4028;



        /// <summary>
        /// Declared out of numeric order: 4082, 4079, 4080, 4081, 4083, 4084, 4086, 4096. Further
        /// values in this band (4077, 4078, 4085, 4091–4095, 4097) are declared elsewhere in the
        /// class.
        /// </summary>
        public const int RID_RCM_PAID_VS_CLAIMED = 4082;
        public const int RID_ITC_CLAIMED_VS_UTILIZATION = 4079;
        public const int RID_GSTR_3B_2A_RECONCILE_JSON_DATA = 4080;
        public const int RID_GSTR_3B_2B_RECONCILE_JSON_DATA = 4081;
        public const int RID_GST_RECON_BOOKS_3B_2A = 4083;
        public const int RID_GST_RECON_BOOKS_3B_2B = 4084;
        public const int RID_GST_GSTR1_GEN_SUMMARY = 4086;
        public const int RID_GSTR1_COMPARE_SUMMARY_DATA = 4096;

        /// <summary>
        /// 4054–4057 then 4059. 4058 is unused, and 4053 is declared further down as
        /// RID_GSTR1_TABLE14.
        /// </summary>
        public const int RID_INVOICE_MANAGEMENT_SYSTEM = 4054;
        public const int RID_GSTR_2A_2B_RECONCILE_PARTY_WISE = 4055;
        public const int RID_GSTR_2A_2B_RECONCILE_PARTY_WISE_COMPARE = 4056;
        public const int RID_GSTR_2A_2B_RECONCILE_VCH_WISE = 4057;
        public const int RID_GSTR_2A_2B_RECONCILE_VCH_WISE_DET = 4059;
     
        /// <summary>
        /// 4029–4043 are declared here, after the 4054 block. RID_GSTR1_TABLE14 (4053) is placed
        /// among them between 4037 and 4038.
        /// </summary>
        public const int RID_GST_R2B_REGISTER_VCHWISE = 4029;
        public const int RID_GST_R2B_REGISTER_PARTYWISE = 4030;
        public const int RID_GST_R1_IFF = 4031;
        public const int RID_GST_R1_IFF_DETS = 4032;
        public const int RID_GST_R1_IFF_ERETURN = 4033;
        public const int RID_GST_GEN_PRINT_EWAY_EINVOICE = 4034;
        public const int RID_GST_EINVOICE_AUDIT_DET = 4035;
        public const int RID_GST_GENERATED_EWAYBILL_DET = 4036;
        public const int RID_GST_GSTR1_UPLOAD_ERRORS = 4037;
        public const int RID_GSTR1_TABLE14 = 4053;
        public const int RID_GST_R2_JSON_MISMATCH_SUM_IMPG = 4038;
        public const int RID_GST_R2_JSON_MISMATCH_SUM_PARTY_WISE_IMPG = 4039;
        public const int RID_GST_R2_JSON_MISMATCH_DET_IMPG = 4040;
        public const int RID_GST_ELECTRONIC_CASH_CREDIT_LEDGER = 4041;
        public const int RID_GST_CASH_CREDIT_LEDGER_LIVE_BALANCES = 4077;
        public const int RID_GST_ELECTRONIC_LIABILITY_REGISTER = 4078;
        public const int RID_GST_CREDIT_REVERSAL_RECLAIM_STMT = 4085;
        public const int RID_GST_INPUT_CLAIM_SUMMARY = 4042;
        public const int RID_GST_R2B_JSON_MISMATCH_SUM_IMPG = 4043;
        /// <summary>
        /// 4046–4049. 4044 and 4045 are unused, as are 4050–4052.
        /// </summary>
        public const int RID_GST_CLAUSE_44_FOR_TAX_AUDIT_SUM = 4046;
        public const int RID_GST_CLAUSE_44_FOR_TAX_AUDIT_DET = 4047;
        public const int RID_GSTR_FORM_3B_WEF_AUG22 = 4048;
        public const int RID_GSTR_3B_WEF_AUG22_ERETURN = 4049;

        /// <summary>
        /// 4500–4514 without gaps.
        /// </summary>
        public const int RID_ECOM_OS_ANALYSIS = 4500;
        public const int RID_ECOM_SETTLEMENT_SUM = 4501;
        public const int RID_ECOM_OS_ANALYSIS_ONENTER = 4502;
        public const int RID_ECOM_SETTLEMENT_DET = 4503;
        public const int RID_ECOM_ORDERS_LISTING = 4504;
        public const int RID_ECOM_MP_WISE_SALES = 4505;
        public const int RID_ECOM_TOP_PERFORMING_SKU = 4506;
        public const int RID_ECOM_ORDER_ID_HISTORY = 4507;
        public const int RID_ECOM_PROFITABILITY = 4508;
        public const int RID_ECOM_GOODS_RETURN_VERIFICATION = 4509;
        public const int RID_ECOM_ORDER_CONSUMPTION_SUM = 4510;
        public const int RID_ECOM_ORDER_CONSUMPTION_DET = 4511;
        public const int RID_ECOM_RETURN_ANALYSIS_DATE_WISE = 4512;
        public const int RID_ECOM_RETURN_ANALYSIS_MONTH_WISE = 4513;
        public const int RID_ECOM_RETURN_ANALYSIS_MP_WISE = 4514;

        /// <summary>
        /// 4951–4957 without gaps. RID_INVALID_PAN (4957) differs from RID_ACC_INVALID_PAN (73).
        /// </summary>
        public const int RID_CHECK_JUNK_CHARACTER_REP = 4951;
        public const int RID_ITEM_TAX_CATEGORY_VALIDATE = 4952;
        public const int RID_CHECK_ITC_CO_VALUES = 4953;
        public const int RID_DATABASE_STATISTICS = 4954;
        public const int RID_INCONSISTENT_DATA = 4955;
        public const int RID_INCOMPLETE_MASTER = 4956;
        public const int RID_INVALID_PAN = 4957;

        /// <summary>
        /// 5001–5014 without gaps.
        /// </summary>
        public const int RID_DOC = 5001;
        public const int RID_DOC_BARCODE = 5002;
        public const int RID_FORM_ISSDET = 5003;
        public const int RID_ITEM_BATCHDET = 5004;
        public const int RID_LABEL = 5005;
        public const int RID_STATEMENT = 5006;
        public const int RID_ST_FORM_REM = 5007;
        public const int RID_INV_VCH = 5008;
        public const int RID_FA_VCH = 5009;
        public const int RID_ITEM_BARCODE = 5010;
        public const int RID_BARCODE = 5011;
        public const int RID_INVOICE = 5012;
        public const int RID_CONFIRMATION_OF_VAT = 5013;
        public const int RID_CALL_RECEIPT_SALES = 5014;

        /// <summary>
        /// 5051–5053 without gaps.
        /// </summary>
        public const int RID_DIRECT_MAIL = 5051;
        public const int RID_DIRECT_SMS = 5052;
        public const int RID_TRIGGER_MAIL_SMS = 5053;

        /// <summary>
        /// 5201 and 5204; 5202 and 5203 are unused.
        /// </summary>
        public const int RID_CONSIGNMENT_ORDER_WISE_BALANCES = 5201;
        public const int RID_CONSIGNMENT_ORDER_WISE_DET = 5204;

        /// <summary>
        /// 5208–5210 without gaps, even though the middle declaration has different indentation.
        /// </summary>
        public const int RID_GST_SUMMARY = 5208;
public const int RID_GST_OUTPUT = 5209;

        public const int RID_GST_OUTPUT_ONENTER = 5210;

        /// <summary>
        /// 5221–5231 without gaps.
        /// </summary>
        public const int RID_FOR_JSON_NAMAN = 5221;
        public const int RID_MARKET_FEE_REGISTER = 5222;
        public const int RID_MARKET_FEE_REGISTER_SUM = 5223;
        public const int RID_STOCK_NOT_DELIVERED = 5224;

        public const int RID_ADHATIYA_STOCK_STATEMENT = 5225;
        public const int RID_INTEREST_REPORT = 5226;
        public const int RID_BARDANA_CRATE_ISSUE_RECEIPT = 5227;
        public const int RID_BARDANA_CRATE_ISSUE_RECEIPT_DET = 5228;
        public const int RID_M_FORM = 5229;
        public const int RID_INTEREST_REPORT_LEDGER = 5230;
        public const int RID_GST_EWAY_BILL_CANCEL_REG = 5231;
        /// <summary>
        /// 220 is declared here among the 52xx values but belongs to the 200–217 band by number. It
        /// is the only member of that band outside that block.
        /// </summary>
        public const int RID_BROKER_OUTSTANDING_SUM_EXTRA = 220;

        /// <summary>
        /// SAVEID_ values form their own space starting at 10001, far above every RID_ value shown,
        /// so a SAVEID_ and a RID_ cannot be confused by value alone. 10001–10007 run without gaps.
        /// </summary>
        public const int SAVEID_AMOUNT_PAYABLE = 10001;
        public const int SAVEID_BILLS_PAYABLE = 10002;
        public const int SAVEID_BILLS_PAYABLE_UDYAM = 10003;
        public const int SAVEID_BILLS_PAYABLE_FIFO = 10004;
        public const int SAVEID_AGEING_PAYABLE_FIFO = 10005;
        public const int SAVEID_AGEING_PAYABLE = 10006;
        public const int SAVEID_SALESMAN_PAYABLE = 10007;
        /// <summary>
        /// 10092 and 10093 are declared here, but numerically they follow the columnar block that
        /// ends at 10091.
        /// </summary>
        public const int SAVEID_INT_BILLS_RECEIVABLE = 10092;
        public const int SAVEID_INT_BILLS_PAYABLE = 10093;
        /// <summary>
        /// 10011–10018 without gaps. There is no SAVEID_ for a plain sales or payment register in
        /// this run.
        /// </summary>
        public const int SAVEID_PURCHASE_REGISTER = 10011;
        public const int SAVEID_SALES_RETURN_REGISTER = 10012;
        public const int SAVEID_PURCHASE_RETURN_REGISTER = 10013;
        public const int SAVEID_JOURNAL_REGISTER = 10014;
        public const int SAVEID_CONTRA_REGISTER = 10015;
        public const int SAVEID_DEBIT_NOTE_REGISTER = 10016;
        public const int SAVEID_CREDIT_NOTE_REGISTER = 10017;
        public const int SAVEID_RECEIPT_REGISTER = 10018;
        /// <summary>
        /// 10051–10059 without gaps. This is the columnar counterpart of the 10011–10018 run,
        /// offset by 40 for most members (10011 → 10051).
        /// </summary>
        public const int SAVEID_COL_PURCHASE_REGISTER = 10051;
        public const int SAVEID_COL_SALES_RETURN_REGISTER = 10052;
        public const int SAVEID_COL_PURCHASE_RETURN_REGISTER = 10053;
        public const int SAVEID_COL_PAYMENT_REGISTER = 10054;
        public const int SAVEID_COL_RECEIPT_REGISTER = 10055;
        public const int SAVEID_COL_JOURNAL_REGISTER = 10056;
        public const int SAVEID_COL_CONTRA_REGISTER = 10057;
        public const int SAVEID_COL_DEBIT_NOTE_REGISTER = 10058;
        public const int SAVEID_COL_CREDIT_NOTE_REGISTER = 10059;
        /// <summary>
        /// 10061–10074 without gaps.
        /// </summary>
        public const int SAVEID_INV_PURCHASE_REGISTER = 10061;
        public const int SAVEID_INV_SALES_RETURN_REGISTER = 10062;
        public const int SAVEID_INV_PURCHASE_RETURN_REGISTER = 10063;
        public const int SAVEID_INV_MATERIAL_ISSUE_REGISTER = 10064;
        public const int SAVEID_INV_MATERIAL_RECEIPT_REGISTER = 10065;
        public const int SAVEID_INV_STOCK_TRANSFER_REGISTER = 10066;
        public const int SAVEID_INV_PRODUCTION_REGISTER = 10067;
        public const int SAVEID_INV_UNASSEMBLE_REGISTER = 10068;
        public const int SAVEID_INV_STOCK_JOURNAL_REGISTER = 10069;
        public const int SAVEID_INV_SALE_ORDER_REGISTER = 10070;
        public const int SAVEID_INV_PURCHASE_ORDER_REGISTER = 10071;
        public const int SAVEID_INV_SALE_QUOTATION_REGISTER = 10072;
        public const int SAVEID_INV_PURCHASE_QUOTATION_REGISTER = 10073;
        public const int SAVEID_INV_PURCHASE_INDENT_REGISTER = 10074;
        /// <summary>
        /// 10081–10091 without gaps. The plain INV_ members at 10061 and above are not offset from
        /// these by one fixed amount.
        /// </summary>
        public const int SAVEID_INV_COL_SALE_REGISTER = 10081;
        public const int SAVEID_INV_COL_PURCHASE_REGISTER = 10082;
        public const int SAVEID_INV_COL_SALES_RETURN_REGISTER = 10083;
        public const int SAVEID_INV_COL_PURCHASE_RETURN_REGISTER = 10084;
        public const int SAVEID_INV_COL_MATERIAL_ISSUE_REGISTER = 10085;
        public const int SAVEID_INV_COL_MATERIAL_RECEIPT_REGISTER = 10086;
        public const int SAVEID_INV_COL_STOCK_TRANSFER_REGISTER = 10087;
        public const int SAVEID_INV_COL_SALE_ORDER_REGISTER = 10088;
        public const int SAVEID_INV_COL_PURCHASE_ORDER_REGISTER = 10089;
        public const int SAVEID_INV_COL_SALE_QUOTATION_REGISTER = 10090;
        public const int SAVEID_INV_COL_PURCHASE_QUOTATION_REGISTER = 10091;
        /// <summary>
        /// 10095 follows 10093; 10094 is unused.
        /// </summary>
        public const int SAVEID_BATCHWISE_STOCK = 10095;
        /// <summary>
        /// 10021 is declared after 10095. Together with 10022 and 10023 below it, it forms a 1002x
        /// block that sits between the 1001x and 1005x runs.
        /// </summary>
        public const int SAVEID_PURCHASE_TYPE_SUM_GST = 10021;

        /// <summary>
        /// 10022 and 10023 continue directly from SAVEID_PURCHASE_TYPE_SUM_GST (10021).
        /// </summary>
        public const int SAVEID_RECONCILE_GSTR2B_VCH = 10022;
        public const int SAVEID_RECONCILE_GSTR2B_IMPG = 10023;

        /// <summary>
        /// As a const, the literal is compiled into every caller. Editing it here changes behaviour
        /// only in code rebuilt against the new text.
        /// </summary>
        public const string GenStdDocName = "STANDARD"; // generic std document name. do not change

        /// <summary>
        /// PRSUBID_ values from 1 to 12 without gaps. PRSUBID_BODY_BROUGHTDOWN (9) comes after
        /// PRSUBID_FOOTER (8), so the BODY members are not contiguous.
        /// </summary>
        public const int PRSUBID_PAGE_SETTING = 1;
        public const int PRSUBID_HEADER = 2;
        public const int PRSUBID_BODY_ITEM = 3;
        public const int PRSUBID_BODY_SUBTOTAL = 4;
        public const int PRSUBID_BODY_BS = 5;
        public const int PRSUBID_BODY_CARRYOVER = 6;
        public const int PRSUBID_BODY_TOTAL = 7;
        public const int PRSUBID_FOOTER = 8;
        public const int PRSUBID_BODY_BROUGHTDOWN = 9;
        public const int PRSUBID_BODY_ACCOUNT = 10;
        public const int PRSUBID_VAT_FLD_TYPE = 11;
        public const int PRSUBID_VAT_CATEGORY_TYPE = 12;
        /// <summary>
        /// Four header variants form a 2×2 grid: first page (13, 14) versus continuation pages (15,
        /// 16), each in portrait then landscape. Landscape is always the odd value plus one within
        /// each pair.
        /// </summary>
        public const int PRSUBID_REPORTS_HEADER_FIRST_PAGE_PORTRAIT = 13;
        public const int PRSUBID_REPORTS_HEADER_FIRST_PAGE_LANDSCAPE = 14;
        public const int PRSUBID_REPORTS_HEADER_CONT_PAGES_PORTRAIT = 15;
        public const int PRSUBID_REPORTS_HEADER_CONT_PAGES_LANDSCAPE = 16;

        /// <summary>
        /// 17–20 are packing-detail counterparts of the item, total, carryover and broughtdown
        /// members. They follow a different order from the base values 3, 7, 6, 9.
        /// </summary>
        public const int PRSUBID_BODY_ITEM_PACKING_DET = 17;
        public const int PRSUBID_BODY_PACKING_DET_TOTAL = 18;
        public const int PRSUBID_BODY_CARRYOVER_PACKING_DET = 19;
        public const int PRSUBID_BODY_BROUGHTDOWN_PACKING_DET = 20;
        /// <summary>
        /// 21–26 without gaps. PRSUBID_BODY_COMPONENTS (26) comes after
        /// PRSUBID_BODY_COMPONENTS_TOTALS (25).
        /// </summary>
        public const int PRSUBID_BODY_EARNINGS = 21;
        public const int PRSUBID_BODY_DEDUCTIONS = 22;
        public const int PRSUBID_BODY_CONTRIBUTIONS = 23;
        public const int PRSUBID_BODY_ADJUSTMENTS = 24;
        public const int PRSUBID_BODY_COMPONENTS_TOTALS = 25;
        public const int PRSUBID_BODY_COMPONENTS = 26;

        /// <summary>
        /// The "1" variants at 31–37 mirror base members 3, 4, 5, 6, 7, 9 and 10, but not by one
        /// fixed offset. ITEM goes 3 → 31 (+28), while BROUGHTDOWN goes 9 → 36 (+27) and ACCOUNT
        /// goes 10 → 37 (+27). Map each member by name, not arithmetic.
        /// </summary>
        public const int PRSUBID_BODY_ITEM1 = 31;
        public const int PRSUBID_BODY_SUBTOTAL1 = 32;
        public const int PRSUBID_BODY_BS1 = 33;
        public const int PRSUBID_BODY_CARRYOVER1 = 34;
        public const int PRSUBID_BODY_TOTAL1 = 35;
        public const int PRSUBID_BODY_BROUGHTDOWN1 = 36;
        public const int PRSUBID_BODY_ACCOUNT1 = 37;
        
        /// <summary>
        /// 38 and 39 directly follow the "1" variants. 27 to 30 are unused in this family.
        /// </summary>
        public const int PRSUBID_SUB_HEADER1 = 38;
        public const int PRSUBID_SUB_HEADER2 = 39;

        /// <summary>
        /// 51 and 52, portrait then landscape, separate from the header grid at 13–16.
        /// </summary>
        public const int PRSUBID_STANDARD = 51;
        public const int PRSUBID_STANDARD_LANDSCAPE = 52;
        /// <summary>
        /// CA_ values are declared in no numeric order and range from 7 to 149. Check the whole
        /// list before choosing a new one; for example, 62, 63 and 106 here sit far from the
        /// 120–149 values below.
        /// </summary>
        public const int CA_SEND_EMAIL = 62;
        public const int CA_SEND_SMS = 63;
        public const int CA_SEND_TO_MSG_CENTRE = 106;
        public const int CA_GST_EWAY_BILL = 115;
        public const int CA_GST_R2_RECONCILE = 122;
        /// <summary>
        /// Four RID_ values are declared among the CA_ constants. 4093 is unused between
        /// RID_GST_TDS_TCS_CREDIT_RECEIVED_DATA (4092) and RID_GST_EWAY_BILL_ERRLIST (4094).
        /// </summary>
        public const int RID_GST_ERETURN_ERRLIST = 4091;
        public const int RID_GST_TDS_TCS_CREDIT_RECEIVED_DATA = 4092;
        public const int RID_GST_EWAY_BILL_ERRLIST = 4094;
        public const int RID_GST_EINV_ERRLIST = 4095;

        /// <summary>
        /// 120–129 are all used by CA_ members, some declared above (CA_GST_R2_RECONCILE is 122)
        /// and some here. They are declared out of order: 128 comes second in this group.
        /// </summary>
        public const int CA_GST_R6 = 120;
        public const int CA_GST_RFD_STMT_04 = 128;
        public const int CA_GST_R1_RECONCILE = 121;
        public const int CA_GST_RFD_STMT_1A = 123;
        public const int CA_SEND_NOTIFICATION = 124;
        public const int CA_GST_PURCHASE_REGISTER = 125;
        public const int CA_GST_RFD_STMT_05 = 126;
        public const int CA_GST_RFD_STMT_05B = 127;
        public const int CA_GST_R1_3B_RECONCILE = 129;
        public const int CA_GSTSUM_INDIA = 133;

        /// <summary>
        /// 138 is separate from the 133–135 group that surrounds it in the declarations.
        /// </summary>
        public const int CA_GST_EINVOICE_IRN_DET = 138;

        /// <summary>
        /// This group mixes low values (7, 11, 23, 30, 70) with 111 and 134–149. The low values
        /// repeat numbers used by the PRID_, RID_ and CC_ families, so a CA_ value is meaningful
        /// only as a CA_.
        /// </summary>
        public const int CA_GST_FORM_3B = 134;
        public const int CA_ACC_REGISTER = 111;
        public const int CA_COL_ACC_REG = 7;
        public const int CA_POS_SETTLEMENT_DET = 23;
        public const int CA_BALANCE_SHEET = 11;
        public const int CA_PROFIT_LOSS = 70;
        public const int CA_DEPRECIATION = 30;
        public const int CA_GST_ITC_TAGGING = 135;
        public const int CA_GST_RECON_BOOKS_3B = 147;
        public const int CA_GST_2A_2B_RECONCILE_PARTY = 141;
        public const int CA_GST_LIABILITY_REGISTER = 149;
        /// <summary>
        /// Two colour constants written in hexadecimal. They are plain ints and share no numbering
        /// with the ID families above.
        /// </summary>
        public const int COLOR_RED = 0x5555C3;

        public const int COLOR_ORANGE = 0x937A6;
        /// <summary>
        /// A RID_ value declared after the colour constants. 4097 follows
        /// RID_GSTR1_COMPARE_SUMMARY_DATA (4096) in value, even though the two are far apart in the
        /// declarations.
        /// </summary>
        public const int RID_GST_GSTR3B_GEN_SUMMARY = 4097;
    }
}
