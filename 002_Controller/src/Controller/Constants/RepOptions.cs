/*
 * Defines integer option ids for report settings, grouped into bands by value: dates from 1,
 * numbers from 51, flags from 101, amounts and tax rates from 201, names, choices and texts from
 * 251, booleans from 400, email from 451, SMS from 500, master selections from 551, custom actions
 * from 700, and one internal option at 2100. The same namespace block declares the stock parameter
 * types: StockParamDetail holds a parameter's name, kind and list of StockParamValue entries,
 * StockParamType gives that kind, and StockParamConfig keeps a parameter's settings and restricted
 * values as private fields.
 */
using System.Collections.Generic;

namespace Controller.Constants
{
    /// <summary>
    /// The constants are plain ints, and the value is the only thing that identifies an option, so
    /// the compiler does not stop two names from sharing a value. A new option needs a number that
    /// is not yet used, and the bands leave gaps, so the next free value is not always one past the
    /// last line of a group.
    /// </summary>
    public class RepOptions
    {
        // Document Dates
        public const int OPT_START_DATE = 1;
        /// <summary>
        /// The three fixed dates (1–3) have OPT_ANY_ counterparts exactly 3 higher (4–6), so
        /// OPT_REP_DATE 3 pairs with OPT_ANY_REP_DATE 6. The _CR variants exist only for start (8)
        /// and end (9).
        /// </summary>
        public const int OPT_END_DATE = 2;
        public const int OPT_REP_DATE = 3;

        public const int OPT_ANY_START_DATE = 4;
        public const int OPT_ANY_END_DATE = 5;
        public const int OPT_ANY_REP_DATE = 6;

        public const int OPT_SIGN_DATE = 7;
        public const int OPT_ANY_START_DATE_CR = 8;
        public const int OPT_ANY_END_DATE_CR = 9;

        // Numbers
        public const int OPT_DAYS_IN_YEAR = 51;
        /// <summary>
        /// Numeric options run without gaps from 51 to 63, with the generic slots OPT_INT1 to
        /// OPT_INT3 (57–59) in the middle, so the next free number in this band is 64.
        /// </summary>
        public const int OPT_START_PAGE_NO = 52;
        public const int OPT_END_PAGE_NO = 53;
        public const int OPT_PAGE_OFFSET = 54;
        public const int OPT_NO_COPIES = 55;
        public const int OPT_GRACE_DAYS = 56;
        public const int OPT_INT1 = 57;
        public const int OPT_INT2 = 58;
        public const int OPT_INT3 = 59;
        
        public const int OPT_OF_NO = 60;
        public const int OPT_BROKERAGE_MODE = 61;
        public const int OPT_PRINT_START_PAGE_NO_FROM = 62;
        public const int OPT_COPY_TITLE_NO = 63;

        // Flags
        public const int OPT_PRINT_PAGE_NO = 101;
        /// <summary>
        /// Flag options run from 101 to 166 with no gaps, one per line, so the next free flag value
        /// is 167.
        /// </summary>
        public const int OPT_PRINT_VCH_NO = 102;
        public const int OPT_SKIP_PAGE = 103;
        public const int OPT_PRINT_NAR = 104;
        public const int OPT_PRINT_AF = 105;
        public const int OPT_PRINT_OF = 106;
        public const int OPT_ALT_UNIT = 107;
        public const int OPT_ALT_CUR = 108;
        public const int OPT_SHOW_VAL = 109;
        public const int OPT_INCLUDE_ZERO = 110;
        public const int OPT_ITEM_DETAILS = 111;
        public const int OPT_BATCH_DETAILS = 112;
        public const int OPT_COVERING_LETTER = 113;
        public const int OPT_PRINT_ADDRESS = 114;
        public const int OPT_PRINT_DOC = 115;
        public const int OPT_FULL_DET = 116;
        public const int OPT_SHOW_BIFURCATION = 117;
        public const int OPT_PRINT_HEADER_ONCE = 118;
        public const int OPT_INCLUDE_MASTER1 = 119;
        public const int OPT_INCLUDE_MASTER2 = 120;
        public const int OPT_PRINT_MC = 121;
        public const int OPT_PRINT_SHORTNAR = 122;
        public const int OPT_PRINT_GRNO = 123;
        public const int OPT_INCLUDE_MASTER3 = 124;
        public const int OPT_INCLUDE_MASTER4 = 125;
        public const int OPT_PRINT_STNO = 126;
        public const int OPT_ITEM_ALIAS_DESC = 127;
        public const int OPT_BILL_DETAILS = 128;
        public const int OPT_ORDER_DETAILS = 129;
        public const int OPT_PRINT_BILLING_DET = 130;
        public const int OPT_CUR_BIFURCATION = 131;
        public const int OPT_PRINT_ADDITIONAL_INFO = 132;
        public const int OPT_INCLUDE_ST_PT_MAST = 133;
        public const int OPT_INCLUDE_ORDER = 134;
        public const int OPT_INCLUDE_PDC = 135;
        public const int OPT_CONTACT_DETAIL = 136;
        public const int OPT_FREE_QTY_BIFURCATION = 137;
        public const int OPT_INCLUDE_RETURN = 138;
        public const int OPT_PRINT_MOBILE_NO = 139;
        public const int OPT_PRINT_ITEM_SERIALNO_DET = 140;
        public const int OPT_APPLY_FILTER = 141;
        public const int OPT_PRINT_BATCH_DET = 142;
        public const int OPT_PRINT_PARAM_DET = 143;
        public const int OPT_INCLUDE_MASTER5 = 144;
        public const int OPT_INCLUDE_MASTER6 = 145;
        public const int OPT_TAX_BIFURCATION = 146;
        public const int OPT_SHOW_LAST_YEAR_VALUES = 147;
        public const int OPT_INCLUDE_UNAPPROVED_VCH = 148;
        public const int OPT_TAXRATE_FILTER = 149;
        public const int OPT_PRINT_ACC_WISE = 150;
        public const int OPT_PRINT_ITEM_WISE = 151;
        public const int OPT_SHOW_QTY = 152;
        public const int OPT_SHOW_DIRECT_CHILD_ONLY = 153;
        public const int OPT_PRINT_BILL_REF_NAR = 154;
        public const int OPT_SHOW_VAT = 155;
        public const int OPT_LEDGER_RECONCILE = 156;
        public const int OPT_PRINT_EMP_WISE = 157;
        public const int OPT_SPLIT_MRP_ENTERIES = 158;
        public const int OPT_APPLY_JOBID_FILTER = 159;
        public const int OPT_COMPOUND_UNIT = 160;
        public const int OPT_UPDATE_STOCK = 161;
        public const int OPT_PRINT_CONTACT_WISE = 162;
        public const int OPT_PACKING_UNIT = 163;
        public const int OPT_INCLUDE_HSNCODE = 164;
        public const int OPT_SHOW_REPORT_NOTES_IN_COL = 165;
        public const int OPT_PRINT_PAYMENT_QR_CODE = 166;
        
        // Amounts
        public const int OPT_AMT1 = 201;
        /// <summary>
        /// Amounts (201–204) and tax rates (205–211) form one unbroken run, so OPT_TAX_RATE1 is 205
        /// and not a fresh start. OPT_TAX_RATEn equals 204 + n, so OPT_TAX_RATE6 is 210, and
        /// OPT_DOUBLE_WO_ZERO takes 211.
        /// </summary>
        public const int OPT_AMT2 = 202;
        public const int OPT_RATE = 203;
        public const int OPT_BROKERAGE_RATE = 204;

        // Tax
        public const int OPT_TAX_RATE1 = 205;
        public const int OPT_TAX_RATE2 = 206;
        public const int OPT_TAX_RATE3 = 207;
        public const int OPT_TAX_RATE4 = 208;
        public const int OPT_TAX_RATE5 = 209;
        public const int OPT_TAX_RATE6 = 210;
        public const int OPT_DOUBLE_WO_ZERO = 211;
        
        /// <summary>
        /// Name, choice, text and path options start at 251 and run to 337 with one gap at 303–304.
        /// They continue at 351, 352 and 361, and 338–350 and 353–360 are not assigned in this
        /// class.
        /// </summary>
        public const int OPT_MASTER_NAME1 = 251;
        public const int OPT_MASTER_NAME2 = 252;
        public const int OPT_MONTH = 253;
        public const int OPT_DOC_FORMAT_NAME = 254;
        public const int OPT_WIN_DRV_NAME = 255;
        public const int OPT_DOS_DRV_NAME = 256;
        public const int OPT_VCH_SERIES_NAME = 257;
        public const int OPT_IUT = 258;
        public const int OPT_ENTRY_STATUS = 259;
        public const int OPT_MASTER_NAME3 = 260;
        public const int OPT_MASTER_NAME4 = 261;
        public const int OPT_START_MONTH = 262;
        public const int OPT_FORM_AMT_TYPE = 263;
        public const int OPT_INT_CAL_TYPE = 264;
        public const int OPT_QUARTER = 265;
        public const int OPT_END_MONTH = 266;
        public const int OPT_CUR_TYPE = 267;
        public const int OPT_ITEM_INFO = 268;
        public const int OPT_ACCOUNT_INFO = 269;
        public const int OPT_CUR_TRAN = 270;
        public const int OPT_PRINT_PAGE_TYPE = 271;
        public const int OPT_VCHTYPE = 272;
        public const int OPT_PRINT_TYPE = 273;
        public const int OPT_ST_PT_MAST_NAME = 274;
        public const int OPT_VCH_SERIES_GROUP = 275;            
        public const int OPT_BALANCING_MODE = 276;
        public const int OPT_LIST_GENERAL = 277;
        public const int OPT_USER_NAME = 278;
        public const int OPT_PDC_ENTRY_TYPE = 279;
        public const int OPT_PAPER_TYPE = 280;
        public const int OPT_REF_GROUP = 281;
        public const int OPT_SUMMARY_TYPE = 282;
        public const int OPT_TRANSPORT_ENTRIES = 283;
        public const int OPT_TRAN_TYPE = 284;
        public const int OPT_MASTER_NAME5 = 285;
        public const int OPT_MASTER_NAME6 = 286;
        public const int OPT_ANALYSIS_TYPE = 287;
        public const int OPT_MONTH_QUARTERLY = 288;
        public const int OPT_APPROVAL_STATUS = 289;
        public const int OPT_PENDING_DOC_CHOICE = 290;
        public const int OPT_SERVICE_TAX_CATEGORY = 291;
        public const int OPT_MASTER_SERIES_GROUP = 292;
        public const int OPT_LEDGER_TYPE = 293;
        public const int OPT_BRANCH_NAME = 294;
        public const int OPT_SVM = 295;
        public const int OPT_MASTER_TYPE = 296;
        public const int OPT_BATCH_ENTRY_STATUS = 297;
        public const int OPT_START_QUARTER = 298;
        public const int OPT_END_QUARTER = 299;
        public const int OPT_BATCH_STATUS_FOR = 300;
        public const int OPT_SPOOL_FILE = 301;
        public const int OPT_VCH_NO = 302;
        /// <summary>
        /// 302 is followed by 305, leaving 303 and 304 unassigned.
        /// </summary>
        public const int OPT_SECOND_VCH_NO = 305;
        /// <summary>
        /// OPT_TEXTn equals 305 + n for all ten, so OPT_TEXT7 is 312.
        /// </summary>
        public const int OPT_TEXT1 = 306;
        public const int OPT_TEXT2 = 307;
        public const int OPT_TEXT3 = 308;
        public const int OPT_TEXT4 = 309;
        public const int OPT_TEXT5 = 310;
        public const int OPT_TEXT6 = 311;
        public const int OPT_TEXT7 = 312;
        public const int OPT_TEXT8 = 313;
        public const int OPT_TEXT9 = 314;
        public const int OPT_TEXT10 = 315;
        public const int OPT_SIGN_PLACE = 316;
        public const int OPT_FILE_PATH1 = 317;
        public const int OPT_GLOBAL_QUERY = 318;
        public const int OPT_TEMPLATE_FILE_PATH = 319;
        public const int OPT_SPECIAL_CHARACTER = 320;
        public const int OPT_TEXT_UNIT = 321;
        public const int OPT_TEXT_ALT_UNIT = 322;
        public const int OPT_FILE_PATH2 = 323;
        public const int OPT_SPECIFY_JOBID = 324;
        public const int OPT_SPECIFY_TRACKINGNO = 325;
        public const int OPT_FILTER_TRACKINGNO = 326;
        public const int OPT_FILTER_CALLS = 327;
        public const int OPT_MASTER_BRANCHNAME = 328;
        public const int OPT_CALL_NO = 329;
        public const int OPT_FILTER_AMC = 330;
        public const int OPT_FILTER_AMC_TYPE = 331;
        public const int OPT_INTEREST_TYPE = 332;
        public const int OPT_FILE_PATH3 = 333;
        public const int OPT_FILE_PATH4 = 334;
        public const int OPT_REPORT_PERIOD = 335;
        public const int OPT_LIST_GENERAL1 = 336;
        public const int OPT_LIST_GENERAL2 = 337;
        public const int OPT_CHS1 = 351;
        public const int OPT_CHS2 = 352;
        public const int OPT_CHAR1 = 361;
        
        // Boolean
        public const int OPT_BOOL1 = 400;
        /// <summary>
        /// The boolean band starts at 400 and not at 401, so OPT_BOOLn equals 399 + n, and
        /// OPT_BOOL13 is 412.
        /// </summary>
        public const int OPT_BOOL2 = 401;
        public const int OPT_BOOL3 = 402;
        public const int OPT_BOOL4 = 403;
        public const int OPT_BOOL5 = 404;
        public const int OPT_BOOL6 = 405;
        public const int OPT_BOOL7 = 406;
        public const int OPT_BOOL8 = 407;
        public const int OPT_BOOL9 = 408;
        public const int OPT_BOOL10 = 409;
        public const int OPT_BOOL11 = 410;
        public const int OPT_BOOL12 = 411;
        public const int OPT_BOOL13 = 412;
        
        /// <summary>
        /// ALL_ACC and GRP_ACC reuse the values 1 and 2, the same numbers as OPT_START_DATE and
        /// OPT_END_DATE. An int holding 1 cannot by itself tell which is meant; only the context
        /// that reads it decides which set of values applies.
        /// </summary>
        public const int ALL_ACC = 1;
        public const int GRP_ACC = 2;

        // Email
        public const int OPT_EMAIL_TO = 451;
        /// <summary>
        /// Email options run from 451 to 459 without gaps.
        /// </summary>
        public const int OPT_EMAIL_SUBJECT = 452;
        public const int OPT_EMAIL_BODY = 453;
        public const int OPT_EMAIL_ATTACHMENT_FILE_NAME = 454;
        public const int OPT_EMAIL_CC = 455;
        public const int OPT_EMAIL_BCC = 456;
        public const int OPT_EMAIL_HEADER = 457;
        public const int OPT_EMAIL_FOOTER = 458;
        public const int OPT_EMAIL_CC_TO_BROKER = 459;
        
        //SMS
        public const int OPT_SMS_PORT = 500;
        /// <summary>
        /// SMS options start at the round value 500 and end at 502.
        /// </summary>
        public const int OPT_SMS_MOBILE_NUMBER = 501;
        public const int OPT_SMS_BY_PHONE = 502;
        
        // Masters
        public const int OPT_ACC_RANGE = 551;
        /// <summary>
        /// The four range options step by two (551, 553, 555, 557), leaving 552, 554, 556 and 558
        /// unassigned. Single-master name options then run from 559 to 586 without gaps.
        /// </summary>
        public const int OPT_ITEM_RANGE = 553;
        public const int OPT_MC_RANGE = 555;
        public const int OPT_CC_RANGE = 557;
        public const int OPT_ACC_NAME = 559;
        public const int OPT_AGRP_NAME = 560;
        public const int OPT_ITEM_NAME = 561;
        public const int OPT_IGRP_NAME = 562;
        public const int OPT_MC_NAME = 563;
        public const int OPT_MCGRP_NAME = 564;
        public const int OPT_CC_NAME = 565;
        public const int OPT_CCGRP_NAME = 566;
        public const int OPT_UNIT_NAME = 567;
        public const int OPT_BS_NAME = 568;
        public const int OPT_ST_NAME = 569;
        public const int OPT_PT_NAME = 570;
        public const int OPT_BOM_NAME = 571;
        public const int OPT_BROKER_NAME = 572;
        public const int OPT_AUTHOR_NAME = 573;
        public const int OPT_QUOTATION_STATUS = 574;
        public const int OPT_CUSTOM_COL_FORMAT_NAME = 575;
        public const int OPT_EMP_RANGE = 576;
        public const int OPT_EMP_NAME = 577;
        public const int OPT_EGRP_NAME = 578;
        public const int OPT_SORT_ACCOUNTS = 579;
        public const int OPT_CONTACT_RANGE = 580;
        public const int OPT_CONTACT_NAME = 581;
        public const int OPT_CONTGRP_NAME = 582;
        public const int OPT_ITEM_CATEGORY = 583;
        public const int OPT_ACC_CATEGORY = 584;
        public const int OPT_DIGITAL_SIGNATURE = 585;
        public const int OPT_DIGITAL_SIGNATURE_SEARCH_TEXT = 586;

        /// <summary>
        /// Every _OF_NAME option in this class has its _OF_VALUE partner at the next integer:
        /// 600/601, 602/603, 604/605 and 606/607 here, and later 651/652, 661/662, 667/668 and
        /// 669/670.
        /// </summary>
        public const int OPT_ACC_OF_NAME = 600;
        public const int OPT_ACC_OF_VALUE = 601;
        public const int OPT_ITEM_OF_NAME = 602;
        public const int OPT_ITEM_OF_VALUE = 603;
        public const int OPT_MC_OF_NAME = 604;
        public const int OPT_MC_OF_VALUE = 605;
        public const int OPT_EMP_OF_NAME = 606;
        public const int OPT_EMP_OF_VALUE = 607;

        public const int OPT_REPORT_FORMAT_NAME = 608;
        public const int OPT_ACCOUNT_PRINTING_OPTIONS = 609;
        public const int OPT_LEDGER_RECONCILIATION_ENTRIES = 610;
        public const int OPT_EMP_INFO = 611;
        public const int OPT_ROUND_OFF = 612;
        public const int OPT_PAYMENT_MODE = 613;
        public const int OPT_EXCLUDE_STKTFR_STPT = 614;
        public const int OPT_SHOW_NO_OF_VCH = 615;
        public const int OPT_REPORT_FORMAT_TYPE = 616;
        public const int OPT_BALANCE_TYPE = 617;
        /// <summary>
        /// 618 and 619 are skipped, and numbering resumes at 620.
        /// </summary>
        public const int OPT_BROKER_RANGE = 620;
        public const int OPT_VATRETURN_CATEGORY = 621;
        public const int OPT_GSTR1_CATEGORY = 622;
        public const int OPT_GSTR2_CATEGORY = 623;
        public const int OPT_GSTR3_CATEGORY = 624;
        public const int OPT_GSTR4_CATEGORY = 625;
        public const int OPT_REGION_TYPE = 626;
        public const int OPT_VCH_PURBILLDATE_CHS = 627;
        public const int OPT_SEPARATE_TAXABLE_ZERO = 628;

        public const int OPT_CONT_OF_NAME = 651;
        public const int OPT_CONT_OF_VALUE = 652;
        public const int OPT_CONTACT_INFO = 653;
        public const int OPT_CALL_TYPE_FILTER = 654;
        public const int OPT_CALL_TYPE_COL = 655;
        public const int OPT_FAQ_GRP = 656;

        public const int OPT_DOC_FORMAT_NAME1 = 657;
        public const int OPT_DAYBOOK_ACC_TYPE = 658;
        public const int OPT_ROUNDOFF_UPTO_AMT = 659;
        public const int OPT_SCHEME_NAME = 660;
        public const int OPT_CC_OF_NAME = 661;
        public const int OPT_CC_OF_VALUE = 662;
        public const int OPT_HSNCODE = 663;
        public const int OPT_NEW_PAGE_FOR_EACH_ENTRY = 664;
        public const int OPT_INST_DET = 665;
        public const int OPT_SECOND_LANG = 666;
        public const int OPT_MAST_OF_NAME1 = 667;
        public const int OPT_MAST_OF_VALUE1 = 668;
        public const int OPT_MAST_OF_NAME2 = 669;
        public const int OPT_MAST_OF_VALUE2 = 670;
        public const int OPT_QUOTATION_TYPE = 671;
        public const int OPT_PO_TYPE = 672;
        public const int OPT_PRIMARY_MASTER_RANGE = 673;
        public const int OPT_SECONDARY_MASTER_RANGE = 674;
        public const int OPT_SHOW_DEFICIENCY = 675;
        public const int OPT_ORDER_TYPE = 676;
        public const int OPT_CHALLAN_TYPE = 677;
        /// <summary>
        /// 678 and 679 are skipped, and after 681 the next value is 690, leaving 682–689
        /// unassigned.
        /// </summary>
        public const int OPT_STOCK_TYPE = 680;
        public const int OPT_STOCK_DETAIL_TYPE = 681;
        public const int OPT_TAX_RATE_REPORT_TYPE = 690;
        public const int OPT_RECONCILE_GST_REPORT_TYPE = 691;
        public const int OPT_ITEM_TAX_CHANGE_ITEM_FILTER = 692;

        /// <summary>
        /// Custom actions take 700–703. The only larger value in the class is the internal
        /// OPT_ONE_DAY_REPORT at 2100, far outside every other band.
        /// </summary>
        public const int OPT_CUSTOM_ACTION1 = 700;
        public const int OPT_CUSTOM_ACTION2 = 701;
        public const int OPT_CUSTOM_ACTION3 = 702;
        public const int OPT_CUSTOM_ACTION4 = 703;

        //Internal Use
        public const int OPT_ONE_DAY_REPORT = 2100;
    }

    /// <summary>
    /// Keeps a parameter name, two int codes, a mandatory flag and a list of ParamRestrictedValue
    /// entries as private fields. They start at their defaults: a null string and list, 0 and
    /// false.
    /// </summary>
    public class StockParamConfig
    {
        private string param;
        private int number;
        private int assignedItemProp;
        private bool isMandatory;
        private List<ParamRestrictedValue> restrictedValues;
    }

    public class StockParamDetail
    {
        /// <summary>
        /// ParamName and ParamValues both start as null, not empty, so code reading a new
        /// StockParamDetail must check for null before using the string or iterating the list.
        /// </summary>
        public string ParamName { get; set; } = null;
        /// <summary>
        /// ParamType is set to Open here, and Open is also default(StockParamType) because its
        /// value is 0.
        /// </summary>
        public StockParamType ParamType { get; set; } = StockParamType.Open;
        private bool IsAssigned = false;
        private int ParamSequenceNo = 0;
        public List<StockParamValue> ParamValues { get; set; } = null;
        /// <summary>
        /// ParamMaxChar starts at 0, and nothing in this class checks ParamValues against it.
        /// </summary>
        public int ParamMaxChar { get; set; }
        public bool TreatPValueAsCF { get; set; }
        
    }

    /// <summary>
    /// Only two distinct values exist: Open is 0 and Predefined is 1. Every other member is an
    /// alias for one of them.
    /// </summary>
    public enum StockParamType
    {
        Open,
        Predefined,
        // The names the parameter entry screens use: a restricted (fixed, value-list) parameter is the
        // predefined one, an open-config parameter the open one.
        Restricted = Predefined,
        /// <summary>
        /// Because the aliases share a value, Restricted == Predefined is true. A switch cannot
        /// list both Predefined and Value as separate cases, since duplicate case labels do not
        /// compile. ToString on the value 1 returns one of the four names with no fixed choice, so
        /// storing by name can read back under a different spelling.
        /// </summary>
        FixedConfig = Predefined,
        Value = Predefined,
        OpenConfig = Open
    }

    /// <summary>
    /// ConFactor starts at 0.0 and both strings start as null.
    /// </summary>
    public class StockParamValue
    {
        public string Value { get; set; } = null;
        public string Alias { get; set; } = null;
        public double ConFactor { get; set; } = 0.0;
        
    }
}
