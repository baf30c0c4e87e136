/*
 * Keeps process-wide application settings in one static class: groups of numbered code constants
 * for additional-info field slots, utility actions, log categories, stock-balance modes and cloud
 * sync states, plus private static fields that static properties expose for reading and writing.
 * Most properties only pass the value straight to or from their field. MASTER_TABLE_STRING,
 * ACTIVE_MASTER_TABLE and ACTIVE_MASTER_CLOUD_TABLE choose between a local and a cloud master
 * table name by testing _CS_ENABLED, CS_STATUS_BULK_UPLOAD and CLOUD_SYNC_STATS together, so those
 * flags must be set before the table names are read or written. TCP_BUSY_SERVER_IP falls back to
 * "localhost" when nothing usable is stored. Because the class is static, a value written by one
 * caller is what every other caller in the process reads next, and fields never assigned keep
 * their defaults of null, false or 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain.DTOs;
using Controller.DTOs;


namespace Controller.Constants
{
    /// <summary>
    /// Static class that holds constants and module level variables
    /// which can be accessed anywhere within the module just by referring the variable.
    /// No object creation is required.
    /// </summary>
    public static partial class CompSettings
    {
        /// <summary>
        /// Backing field for STATUS_PENDING; it stays null until that property is assigned.
        /// </summary>
        private static string _Status_Pending;

        /// <summary>
        /// The Field Shows the ADDition Action for the Particular Form
        /// </summary>
        public const int ADDN_INFO_ACC_NAME_ALIAS = 1;
        /// <summary>
        /// The account codes form a single numbering from 1 to 22 with no gaps or repeats. A new
        /// account field should therefore take 23 so it cannot collide with an existing slot.
        /// </summary>
        public const int ADDN_INFO_ACC_PARENT_GRP_NAME = 2;
        public const int ADDN_INFO_ACC_PARENT_GRP_ALIAS = 3;
        public const int ADDN_INFO_ACC_OP_FIELD1 = 4;
        public const int ADDN_INFO_ACC_OP_FIELD2 = 5;
        public const int ADDN_INFO_ACC_CURRENT_BAL = 6;

        public const int ADDN_INFO_ACC_ADD1 = 7;
        public const int ADDN_INFO_ACC_ADD2 = 8;
        public const int ADDN_INFO_ACC_ADD3 = 9;
        public const int ADDN_INFO_ACC_ADD4 = 10;

        /// <summary>
        /// Contact codes 11 to 15 follow directly after the last address code (10), which keeps the
        /// account numbering continuous.
        /// </summary>
        public const int ADDN_INFO_ACC_TEL_NO = 11;
        public const int ADDN_INFO_ACC_FAX = 12;
        public const int ADDN_INFO_ACC_MOBILE_NO = 13;
        public const int ADDN_INFO_ACC_EMAIL = 14;
        public const int ADDN_INFO_ACC_CONT_PERSON = 15;

        /// <summary>
        /// Codes 16 to 18 continue the same sequence, and the group is ordered so that no two
        /// account fields share a value.
        /// </summary>
        public const int ADDN_INFO_ACC_TIN = 16;
        public const int ADDN_INFO_ACC_LST_NO = 17;
        public const int ADDN_INFO_ACC_CST_NO = 18;

        public const int ADDN_INFO_ACC_STATION = 19;
        public const int ADDN_INFO_ACC_TRANSPORT = 20;

        /// <summary>
        /// Codes 21 and 22 are the highest in the account group.
        /// </summary>
        public const int ADDN_INFO_ACC_PAN_NO = 21;
        public const int ADDN_INFO_ACC_CATEGORY = 22;


        /// <summary>
        /// The two adjustment modes are 0 and 1. Because 0 is also the default of any int field, an
        /// int that should hold one of these but was never assigned reads as
        /// SRNO_ADJMODE_CONTINUOUS.
        /// </summary>
        public const int SRNO_ADJMODE_CONTINUOUS = 0;
        public const int SRNO_ADJMODE_DISCRETE = 1;

        /// <summary>
        /// For the same reason, an unassigned int meant to hold a warning indicator compares equal
        /// to SERIALNO_WARNING_STOP, since that value is 0.
        /// </summary>
        public const int SERIALNO_WARNING_STOP = 0;
        public const int SERIALNO_WARNING_KEEPMUM = 1;
        public const int SERIALNO_WARNING_WARNONLY = 2;

        /// <summary>
        /// The item codes run from 1 to 17 and reuse the same numbers as the account, contact and
        /// employee groups. A value such as 4 only means something once the caller knows which
        /// group it was read against.
        /// </summary>
        public const int ADDN_INFO_ITEM_NAME_ALIAS = 1;
        public const int ADDN_INFO_ITEM_PARENT_GRP_NAME = 2;
        public const int ADDN_INFO_ITEM_PARENT_GRP_ALIAS = 3;
        /// <summary>
        /// Price fields take slots 4 and 5 here, which pushes the optional fields to 6 and 7. By
        /// contrast, ADD_INFO_ACC_OP_FIELD1 is 4 but ADD_INFO_ITEM_OP_FIELD1 is 6, so a suffix
        /// shared across groups does not give a shared number.
        /// </summary>
        public const int ADDN_INFO_ITEM_MRP = 4;
        public const int ADDN_INFO_ITEM_SALES_PRICE = 5;
        public const int ADDN_INFO_ITEM_OP_FIELD1 = 6;
        public const int ADDN_INFO_ITEM_OP_FIELD2 = 7;
        public const int ADDN_INFO_ITEM_CURRENT_STOCK = 8;

        public const int ADDN_INFO_ITEM_DESC_1 = 9;
        public const int ADDN_INFO_ITEM_DESC_2 = 10;
        public const int ADDN_INFO_ITEM_DESC_3 = 11;
        public const int ADDN_INFO_ITEM_DESC_4 = 12;

        /// <summary>
        /// ADD_INFO_ITEM_CURRENT_STOCK_ALT (17) is a separate slot from ADD_INFO_ITEM_CURRENT_STOCK
        /// (8), not an alias for it.
        /// </summary>
        public const int ADDN_INFO_ITEM_HSN_CODE = 13;
        public const int ADDN_INFO_ITEM_TAX_PERCENT = 14;
        public const int ADDN_INFO_ITEM_CATEGORY = 15;
        public const int ADDN_INFO_ITEM_PURC_PRICE = 16;
        public const int ADDN_INFO_ITEM_CURRENT_STOCK_ALT = 17;


        /// <summary>
        /// The contact group numbers 1 to 13. Codes 1 to 5 mean the same kinds of field as codes 1
        /// to 5 of the account group.
        /// </summary>
        public const int ADDN_INFO_CONT_NAME_ALIAS = 1;
        public const int ADDN_INFO_CONT_PARENT_GRP_NAME = 2;
        public const int ADDN_INFO_CONT_PARENT_GRP_ALIAS = 3;
        public const int ADDN_INFO_CONT_OP_FIELD1 = 4;
        public const int ADDN_INFO_CONT_OP_FIELD2 = 5;

        /// <summary>
        /// Contacts have three address lines (6 to 8), while accounts have four, so the codes for
        /// the later fields sit lower than their account counterparts.
        /// </summary>
        public const int ADDN_INFO_CONT_ADD1 = 6;
        public const int ADDN_INFO_CONT_ADD2 = 7;
        public const int ADDN_INFO_CONT_ADD3 = 8;

        /// <summary>
        /// In this group the fax code (10) comes before mobile (11). The employee group below
        /// reverses that order, so the same field name maps to a different number in each group.
        /// </summary>
        public const int ADDN_INFO_CONT_TEL_NO = 9;
        public const int ADDN_INFO_CONT_FAX = 10;
        public const int ADDN_INFO_CONT_MOBILE_NO = 11;
        public const int ADDN_INFO_CONT_EMAIL = 12;

        public const int ADDN_INFO_CONT_ORGANISATION = 13;

        /// <summary>
        /// The employee group numbers 1 to 15. Its first five codes line up with codes 1 to 5 of
        /// the account and contact groups.
        /// </summary>
        public const int ADDN_INFO_EMP_NAME_ALIAS = 1;
        public const int ADDN_INFO_EMP_PARENT_GRP_NAME = 2;
        public const int ADDN_INFO_EMP_PARENT_GRP_ALIAS = 3;
        public const int ADDN_INFO_EMP_OP_FIELD1 = 4;
        public const int ADDN_INFO_EMP_OP_FIELD2 = 5;

        public const int ADDN_INFO_EMP_ADD1 = 6;
        public const int ADDN_INFO_EMP_ADD2 = 7;
        public const int ADDN_INFO_EMP_ADD3 = 8;
        public const int ADDN_INFO_EMP_ADD4 = 9;

        /// <summary>
        /// Here mobile is 11 and fax is 12, the reverse of the contact group where fax is 10 and
        /// mobile is 11.
        /// </summary>
        public const int ADDN_INFO_EMP_TEL_NO = 10;
        public const int ADDN_INFO_EMP_MOBILE_NO = 11;
        public const int ADDN_INFO_EMP_FAX = 12;
        public const int ADDN_INFO_EMP_EMAIL = 13;

        /// <summary>
        /// Codes 14 and 15 are the highest in the employee group.
        /// </summary>
        public const int ADDN_INFO_EMP_CURRENT_STATUS = 14;
        public const int ADDN_INFO_EMP_DOJ = 15;

        /// <summary>
        /// The literal 0000 is plain decimal 0, because C# does not read a leading zero as octal.
        /// The utility codes therefore run from 0 to 13, and 0 is also what an unassigned int such
        /// as _UTILITY_OPTION holds.
        /// </summary>
        public const int UTILITY_MAST_BAL_UPDATION = 0000;
        public const int UTILITY_BATCH_PRICE_UPDATION = 1;
        public const int UTILITY_ORDER_PRICE_UPDATION = 2;
        public const int UTILITY_REGEN_HELP_FILE_WITH_FP = 3;
        public const int UTILITY_UPDATE_VOUCHER_VAT_SUM = 4;
        public const int UTILITY_CHALLAN_AMOUNT_UPDATION = 5;
        public const int UTILITY_AUTO_BCN_GENERATION = 6;
        public const int UTILITY_CHECK_INCOMPLETE_VOUCHERS = 7;
        public const int UTILITY_REGEN_HELP_FILE_ONLY = 8;
        public const int UTILITY_PARAM_NETT_AMOUNT_UPDATION = 9;
        public const int UTILITY_CRM_VOUCHERS_UPDATION = 10;
        public const int UTILITY_ACC_VOUCHERS_ITEM_SRNO_UPDATION = 11;
        public const int UTILITY_RE_WRITE_BOOK = 12;
        public const int UTILITY_REGEN_DUAL_VCH = 13;


        /// <summary>
        /// This constant is declared as short, unlike its int neighbours. Comparing it with an int
        /// widens it to int without any loss.
        /// </summary>
        public const short CONFIG_SAVE_ACTION_OTHER = 169;

        /// <summary>
        /// These four codes repeat values already used by the UTILITY_ group above; for example, 1
        /// is also UTILITY_BATCH_PRICE_UPDATION. Code must know which group an int came from before
        /// it tests it against either set.
        /// </summary>
        public const int UTILITY_BILLING_DETAILS_UPDATION = 1;
        public const int UTILITY_SETTLEMENT_DETAILS_UPDATION = 2;
        public const int UTILITY_SERIAL_NO_UPDATION = 3;
        public const int UTILITY_OPTIONAL_FIELDS_UPDATION = 4;

        //added for adding in dlog parameters
        public const int WORKED_ON_MASTER = 1;
        /// <summary>
        /// The log categories run from 1 to 9, and none of them is 0, so an int field that was
        /// never assigned matches no category.
        /// </summary>
        public const int WORKED_ON_TRANSACTION = 2;
        public const int WORKED_ON_REPORT = 3;
        public const int WORKED_ON_CONFIG = 4;
        public const int WORKED_ON_UTILITIES = 5;
        public const int WORKED_ON_DATA_IE = 6;
        public const int WORKED_ON_LOGIN_LOGOUT = 7;
        public const int WORKED_ON_ADMIN_TASK = 8;
        public const int WORKED_ON_BULK_UPDATION = 9;
        
        /// <summary>
        /// The statistic types are 1 to 4, and 0 is left outside the range.
        /// </summary>
        public const int BUSY_STAT_TYPE_VAT_SPECIFIC = 1;
        public const int BUSY_STAT_TYPE_VAT_GENERIC = 2;
        public const int BUSY_STAT_TYPE_EXCISE_ST = 3;
        public const int BUSY_STAT_TYPE_TDS_TCS = 4;

        /// <summary>
        /// Three stock-balance states, 0 to 2. A field holding one of them that was never assigned
        /// reads 0, which is DO_NOT_MAINTAIN_STK_BAL_AT_ITEM_LEVEL.
        /// </summary>
        public const int DO_NOT_MAINTAIN_STK_BAL_AT_ITEM_LEVEL = 0;//STOCK BALANCE AT ALL ITEMS LEVEL - CURRENT_STOCK
        public const int DO_NOT_MAINTAIN_STK_BAL_IN_ALL_ITEMS = 1;
        public const int DO_NOT_MAINTAIN_STK_BAL_NOT_APPLICABLE = 2;//NOT APPLICABLE FOR NON INVENTORY DB -  CURRENT_STOCK

        /// <summary>
        /// //Below constants are for Store Procedure used in T-SQL type action.
        /// </summary>

        private static string _ADDRESS_TABLE_STRING;
        /// <summary>
        /// Backing fields for the matching *_TABLE_STRING properties below. Each stays null until
        /// its property is set.
        /// </summary>
        private static string _VOUCHER_TABLE_STRING;
        private static string _REJECTION_TABLE_STRING;
        private static string _OPENING_INFO_TABLE_STRING;
        private static string _EWAYBILL_TABLE_STRING;
        private static string _E_INVOICE_TABLE_STRING;
        private static string _VOUCHER_MASTER_TABLE_STRING;
        private static string _VCHSERIES_TABLE_STRING;
        /// <summary>
        /// MASTER_TABLE_STRING returns one of these two names depending on the cloud sync flags.
        /// ACTIVE_MASTER_TABLE and ACTIVE_MASTER_CLOUD_TABLE also write into them.
        /// </summary>
        private static string _MASTER_TABLE_STRING;
        private static string _MASTER_CLOUD_TABLE_STRING;

        /// <summary>
        /// These fields hold the names most recently routed through ACTIVE_MASTER_TABLE and
        /// ACTIVE_MASTER_CLOUD_TABLE, and those properties' getters return them.
        /// </summary>
        private static string _activeMasterTable;
        private static string _activeMasterCloudTable;

        /// <summary>
        /// Backing fields for VOUCHER_DISCOUNT_LEVEL, last_grid_row_no, VOUCHERS_SAVE_ACTION and
        /// GRID_SERIAL_NO. The two ints read 0 and the two strings read null until they are set.
        /// </summary>
        private static int _VOUCHER_DISCOUNT_LEVEL;
        private static int _LAST_GRID_ROW_NO;
        private static string _VOUCHERS_SAVE_ACTION;
        private static string _GRID_SERIAL_NO;

        private static string _TRANRECMLT_MAX_RECORDS;
        private static string _GRID_CALC_ON;

        /// <summary>
        /// Backing field for First_Voucher_Added_Session, which is false until it is set.
        /// </summary>
        private static bool _First_Voucher_Added_Session;

        private static bool _VOUCHER_EATING_IMG_ENABLED;

        /// <summary>
        /// Folder path strings that stay null until assigned.
        /// </summary>
        private static string _THERMAL_PRINT_FOLDER;
        private static string _PDF_PRINT_FOLDER;

        /// <summary>
        /// This field is exposed through the property SAVING_ACTION, not through a property named
        /// after the field.
        /// </summary>
        private static string _CONFIG_SAVE_ACTION;

        private static string _LAST_USED_MASTER_ADD_MODIFY;
        /// <summary>
        /// This lowercase field backs TEMP_ADDMOD_ACTION.
        /// </summary>
        private static int temp_addmod_action;
        private static bool _VOUCHER_SAVE_AND_AUTO_PRINT;

        /// <summary>
        /// These int settings default to 0.
        /// </summary>
        private static int _MASTER_GRID_ADDN_INFO_IND;
        private static int _SRNO_ADJUSTMENT_MODE;
        private static int _SERIALNO_WARNING_INDICATOR;
        private static int _SERIALNO_ADJUSTMENT_MODE;

        /// <summary>
        /// DateTime fields that hold DateTime.MinValue until they are assigned.
        /// </summary>
        private static DateTime _FY_START;
        private static DateTime _FY_END;
        private static DateTime _BOOKS_FROM;

        /// <summary>
        /// Reference-typed freeze settings that stay null until set. FREEZE_STATUS is a separate
        /// bool and is not derived from this object.
        /// </summary>
        private static FreezeConfigDTO _FREEZE_INFO;

        private static bool _FREEZE_STATUS;
        /// <summary>
        /// The list stays null until FREEZE_INFO_COLL is assigned, so callers must check for null
        /// before enumerating it.
        /// </summary>
        private static IList<AccountFreezeEntryDTO> _FREEZE_INFO_COLL;


        /// <summary>
        /// Maps int keys to DateTime values. It stays null until MASTER_FREEZE_INFO_COLL is
        /// assigned, so a lookup needs a null check first.
        /// </summary>
        private static Dictionary<int, DateTime> _MASTER_FREEZE_INFO_COLL;

        /// <summary>
        /// Same shape and null default as the master map, set through VOUCHER_FREEZE_INFO_COLL.
        /// </summary>
        private static Dictionary<int, DateTime> _VOUCHER_FREEZE_INFO_COLL;

     
        /// <summary>
        /// Backing field for VOUCHER_SEARCH_CRITERIA.
        /// </summary>
        private static bool _VOUCHER_SEARCH_CRITERIA;

        /// <summary>
        /// Holds an int that defaults to 0, which matches UTILITY_MAST_BAL_UPDATION.
        /// </summary>
        private static int _UTILITY_OPTION;
        private static bool _DESKTOP_SYSTEM;

        private static bool _EINVOICE_ENABLED;
        private static bool _NEW_BILLING_LAYOUT_ENABLED;

        /// <summary>
        /// Backing fields for VALIDATION_MESSAGES (null until set) and SERIES_ID_FOR_SALES (0 until
        /// set).
        /// </summary>
        private static string _VALIDATION_MESSAGES;
        private static int _SERIES_ID_FOR_SALES;

        /// <summary>
        /// Backing fields for MY_REPORT_MODIFY_MODE and MY_REPORT_ADD_MODE. They are independent of
        /// each other, so nothing here stops both from being true at once.
        /// </summary>
        private static bool _MY_REPORT_MODIFY_MODE;
        private static bool _MY_REPORT_ADD_MODE;

        /// <summary>
        /// Backing fields for PB_MY_REPORT_ADD and PB_MY_REPORT_MODIFY. These are separate from the
        /// MY_REPORT_ mode flags above.
        /// </summary>
        private static bool _PB_MY_REP_ADD;
        private static bool _PB_MY_REP_MODIFY;

        /// <summary>
        /// These fields back the public properties _current_stock_at_ledger_level and
        /// _stk_balance_maintained. The uppercase fields and the underscore-lowercase properties
        /// are different members.
        /// </summary>
        private static double _CURRENT_STOCK_AT_LEDGER_LEVEL;
        private static int _STK_BALANCE_MAINTAINED;
        /// <summary>
        /// The Field Shows whether this system is voucher based or not
        /// </summary>
        private static bool _VOUCHER_BASED;

        //Added to List out Branches in SA
        private static bool _LOADED_FROM_SA;

        /// <summary>
        /// Path strings exposed through xml_report_base_application_path and
        /// xml_report_base_data_path.
        /// </summary>
        private static string _xml_report_base_application_path;
        private static string _xml_report_base_data_path;

        //Added For Identifying BusyServer Installation
        private static bool _TCP_BUSY_SERVER_ENABLED;

        //Added for Enhanced Field for EWAYBILL
        private static bool _E_WAY_BILL_ENABLED;

        private static bool _MASTER_ADD_MOD_FORM_OPENED;

        /// <summary>
        /// Backing fields for STORE_PROCS_ENAGLED and REGISTRY_APPLICATION_PATH, which keep their
        /// spelling as written.
        /// </summary>
        private static bool _STORE_PROCS_ENAGLED;
        private static string _REGISTRY_APPLICATION_PATH;

        /// <summary>
        /// Int identifiers that default to 0 until set through their properties.
        /// </summary>
        private static int _TERMINAL_ID_FOR_VOUCHER_NO;
        private static int _SERIES_RENUM_SEQ_ID;
        private static int _SERIES_RENUM_MST_ID;

        private static bool _BACKGROUND_WORKER_ACTIVE;
        /// <summary>
        /// Arrays exposed through VATClass and VATPercent. Their getters return the stored array
        /// itself, so a caller that changes an element changes what every other reader sees.
        /// </summary>
        private static string[] _VATClass;
        private static float[] _VATPercent;


        /// <summary>
        /// Backing field for CHANGE_OF_FY.
        /// </summary>
        private static bool _CHANGE_OF_FY;

        private static bool _STOCK_IMG_ENABLED;

        private static bool _POST_MISCV_IN_STOCK;

        private static bool _SERIES_RENUM_ENABLED;
        private static bool _AFTER_BACKGROUND_WORKER_IN_MENU;
        private static bool _ACCOUNT_KEEPING;
        private static bool _GST_MODE_FOR_OFFLINE;
        private static bool _RESTRICTED_MENUS;
        private static bool _RESTRICTED_SERIES_ACCESS;
        /// <summary>
        /// The list stays null until STOCKPARAM is assigned.
        /// </summary>
        private static List<StockParamDetail> _STOCKPARAM;
        private static bool _IS_STOCK_GRAPTICKER_ENABLED;
        /// <summary>
        /// Screen dimensions that default to 0 until set through VCH_NARR_SCREEN_HEIGHT and
        /// VCH_NARR_SCREEN_WIDTH.
        /// </summary>
        private static int _VCH_NARR_SCREEN_HEIGHT;
        private static int _VCH_NARR_SCREEN_WIDTH;

        /// <summary>
        /// Added to return the current index for serial no adjustment
        /// </summary>
        private static bool _SRNO_LAST_INDEX_LOADED_AT_INIT;
        
        //For Selecting Application Location Path
        private static string _DBInstanceName;
        /// <summary>
        /// Backing fields for LICENCExml_FIELD_LIMIT_OVER, TCP_BUSY_SERVER_PORT and
        /// BUSY_SERVER_SYNC.
        /// </summary>
        private static bool _LICENCExml_FIELD_LIMIT_OVER;
        private static int _TCP_BUSY_SERVER_PORT;
        private static bool _BUSY_SERVER_SYNC;

        /// <summary>
        /// The IP field can stay null or empty, because TCP_BUSY_SERVER_IP supplies a fallback when
        /// it reads.
        /// </summary>
        private static string _TCP_BUSY_SERVER_SERIVCE_NAME;
        private static string _TCP_BUSY_SERVER_IP;

        private static string _DASH_BOARD_TIME_OPTIONS;

        private static bool _BUSY_FIRST_LAUNCH;
        private static bool _PRODUCT_ACTIVATED;
        private static string _MY_REPORT_FILE;
        private static bool _HIDE_COMM_ON_PRINT;
        private static bool _STD_BAL_CONFIRM_LETTER_PRINT;
        /// <summary>
        /// This field has no property in this class.
        /// </summary>
        private static string _COMPANY_NAME;
        private static bool _USE_SCAN_BARCODE;
        private static bool _IS_FIRST_RUN_AFTER_INSTALL;
        private static bool _ELECTRONIC_ENABLED;
        private static bool _AGEING_MODIFY_MODE;
        private static bool _AGEING_ADD_MODE;

        /// <summary>
        /// Backing fields for ADD_INFO_ENABLED and LAST_401_ENABLED.
        /// </summary>
        private static bool _ADD_INFO_ENABLED;
        private static bool _LAST_401_ENABLED;

        /// <summary>
        /// Bill-wise and credit-limit flags, each exposed through a pass-through property of the
        /// same name.
        /// </summary>
        private static bool _BILL_WISE_ENABLED;
        private static bool _BILL_WISE_CREDIT_DAYS;
        private static bool _NET_BAL_DIFFEREN_BETWEEN_BILL;
        private static bool _CR_LIMIT_EXCEEDED_STAT;
        private static bool _CREDIT_DAYS_EXCEEDED_STAT; //added in 24-08-2016

        private static bool _RESTARTED_TO_SYNC_DB_CHANGES;

        private static bool _EXCISE_ENABLED;
        private static bool _EXCISE_99REG;

        /// <summary>
        /// Series type strings that stay null until their properties are assigned.
        /// </summary>
        private static string _PURC_SERIES_TYPE;
        private static string _PURC_RET_SERIES_TYPE;
        private static string _SALE_SERIES_TYPE;
        private static string _SALE_RET_SERIES_TYPE;
        private static string _CHALLAN_SERIES_TYPE;


        /// <summary>
        /// Backing fields for TDS_ENABLED, TDS_NARRATION, TRANSPORT_FLD_ENABLED and
        /// TDS_LEDGER_IN_PTY.
        /// </summary>
        private static bool _TDS_ENABLED;
        private static string _TDS_NARRATION;
        private static bool _TRANSPORT_FLD_ENABLED;
        private static bool _TDS_LEDGER_IN_PTY;
       
        private static bool _AUDIT;

        /// <summary>
        /// This field is exposed through MASTER_EDIT_STAT.
        /// </summary>
        private static bool _IS_MASTER_EDIT;

        private static string _MENU_NAME;

        private static bool _SHOW_COST_ALLOCATION_TAB;
        //Added on 03-09-2018
        private static bool _CONS_REGN;
        private static bool _CONST_TYPE;
        private static bool _CP_PT_FROM;
        private static bool _BOM_DETAILS;
        private static bool _RECALC_DIR_GROSS_EXP_BOOK;
        private static bool _SUB_SCAN_TO_PRODUCTION_ENABLED;

        private static bool _LABOUR_ENABLED; //Added on 2019-02-05
        private static bool _LABOUR_STENABLED;

        //for TDS from Sales
        private static bool _LIFETIME_CAPPING_SALES;
        /// <summary>
        /// The type is Int64, so RECEIPT_AMT_SALES holds whole numbers only and any fractional part
        /// is lost before it is stored.
        /// </summary>
        private static Int64 _RECEIPT_AMT_SALES;
        /// <summary>
        /// Backing fields for SRNO_UPLOAD_MODE, CUST_CLEAR_SETTINGS_DURING_UPDATE,
        /// SYNC_MSG_ON_CLOUD_SERVICE and SYNC_RUN_MODE.
        /// </summary>
        private static int _SRNO_UPLOAD_MODE;
        private static bool _CUST_CLEAR_SETTINGS_DURING_UPDATE;
        private static string _SYNC_MSG_ON_CLOUD_SERVICE;
        private static bool _SYNC_RUN_MODE;
        private static bool _SALES_TDS_ENABLED;
        private static string _SALES_TDS_NARRATION;
        private static bool _TDS_LEDGER_IN_CUST;

        /// <summary>
        /// This field has no property here. The master table accessors read it directly as the
        /// first of their three cloud conditions, so while it is false they always use the local
        /// master table name.
        /// </summary>
        private static bool _CS_ENABLED; //added on 2019-11-29 for Cloud Services
        private static bool _CS_MANUAL_ONLINE_MODE;

        private static bool _WARN_SALE_LOSS;
        private static bool _WARN_PUR_LOSS;
        private static bool _WARN_SALE_RETURN_LOSS;
        private static bool _WARN_PURCHASE_RETURN_LOSS;

        /// <summary>
        /// This field is exposed as ADD_OR_MODIFY_WHILE_RENUM.
        /// </summary>
        private static int _ADD_OR_MODIFY;

        /// <summary>
        /// Backing fields for RT_LOSS and the SPEED_DSL_ host and port settings. The port defaults
        /// to 0.
        /// </summary>
        private static bool _RT_LOSS;
        private static string _SPEED_DSL_HOST_NAME;
        private static int _SPEED_DSL_PORT_NO;
        private static bool _CENTRAL_DB_NEW_INSTALLATION;
        /// <summary>
        /// Holds CONFIG_ACTION_TYPE, which defaults to 0. That value is not one of CS_ADD,
        /// CS_MODIFY or CS_DELETE.
        /// </summary>
        private static Int32 _CONFIG_ACTION_TYPE;
        private static string _UPD_GRID_TRANID;
        /// <summary>
        /// A reference returned as-is by CURRENT_BRANCH, so changes made through it are seen by
        /// every reader.
        /// </summary>
        private static BranchDTO _CURRENT_BRANCH; //Added on 2020-07-15 for BO Report Export

        private static string _GATE_ENTRY_REFERENCE_NO;
        private static bool _NEW_SHIPPING_LAYOUT_ENABLED;

        /// <summary>
        /// This object stays null until it is set, and no property exposes it in this class.
        /// </summary>
        private static StSurchargeDto _ST_SURCHARGE;

        /// <summary>
        /// Server and folder path strings that stay null until assigned.
        /// </summary>
        private static string _DB_SERVER_IP;
        private static string _DB_SERVER_PATH;
        private static string _ROOT_PATH;
        private static string _DATA_PATH;

        #region common function module variables
        /// <summary>
        /// Backing fields for My_Text_Change and File_Browse. The explicit false matches the
        /// default a bool field would have anyway.
        /// </summary>
        private static Boolean _MyTextEditChange;
        private static Boolean _File_Browse = false;
        #endregion

        /// <summary>
        /// The bulk upload flag is the second of the three conditions that make the master table
        /// accessors use the cloud table name.
        /// </summary>
        private static bool _CS_STATUS_BULK_UPLOAD;
        private static Int32 _CS_BULK_UPLOAD_MODE;
        private static Int64 _CS_LAST_TRAN_ID_SYNCED;
        /// <summary>
        /// Nullable, so null means no value has been recorded. That is different from a stored 0.
        /// </summary>
        private static Int64? _BCKUP_MAX_TRANID;
        private static Int32 _CS_TOTAL_SIZE; //Total size of the acutal records in the database in KB
        private static Int32 _CS_BACKUP_SIZE;//Total size of the Backup File in KB
        /// <summary>
        /// Nullable timestamp, where null means no sync time has been recorded.
        /// </summary>
        private static DateTime? _CS_DB_LAST_SYNC_S;
        private static Int64 _CS_CENTRAL_DB_ID;
        private static string _CS_LAST_SYNC_STATUS;
        /// <summary>
        /// The sync statistics flag is the third condition in the master table name selection.
        /// </summary>
        private static bool _CLOUD_SYNC_STATS;
        
        private static bool _CS_NEW_CONN_REQ; //Property used to check during connection
        /// <summary>
        /// Nullable start and end times, so each one can be unset on its own.
        /// </summary>
        private static DateTime? _DB_SYNC_STRT_DT;
        private static DateTime? _DB_SYNC_END_DT;

        private static int _PASSWORD_EXP_DAYS;

        private static bool _PASSWORD_STRENGTH_ENABLED;
        /// <summary>
        /// Tracking fields that default to 0 and false, with no properties in this class.
        /// </summary>
        private static Int64 _CS_LAST_INCR_TRAN_ID_SYNCED;
        private static bool _IS_STAGING_TABLE_EMPTY;

        /// <summary>
        /// Bulk upload status codes 0 to 3, with 4 added just below. The leading zeros are decimal.
        /// The property CS_STATUS_BULK_UPLOAD is a bool, so these int codes are not stored in it.
        /// </summary>
        public const int CS_STATUS_BULK_UPLOAD_PENDING = 00;
        public const int CS_STATUS_BULK_UPLOAD_START = 01;
        public const int CS_STATUS_BULK_UPLOAD_COMPLETED = 02;
        public const int CS_STATUS_BULK_UPLOAD_ERROR = 03;

        //Added for diff types of uploads..AWS is default mode cos desktop vsn will remain same..only path will change
        public const int CS_STATUS_BULK_UPLOAD_PENDING_SQS = 04;
        /// <summary>
        /// The upload modes are 1 to 4. An unassigned CS_BULK_UPLOAD_MODE reads 0, which matches
        /// none of them.
        /// </summary>
        public const int CS_BULK_UPLOAD_AWS_MODE = 01;   
        public const int CS_BULK_UPLOAD_COMPRESSED_MODE = 02;  
        public const int CS_BULK_UPLOAD_UNCOMPRESSED_MODE = 03;
        public const int CS_BULK_UPLOAD_AWS_MYSQL_MODE = 04;

        /// <summary>
        /// Action codes 1 to 3. CS_ADD and CS_MODIFY equal INPUT_MODE_ADD and INPUT_MODE_MODIFY
        /// numerically, but they are separate constants.
        /// </summary>
        public const int CS_ADD = 01;
        public const int CS_MODIFY = 02;
        public const int CS_DELETE = 03;

        //To identify the type of transactions which can be synced to remote db        
        public const int CS_TYPE_CONFIG = 01; //Master Config data , Settings Constants
        /// <summary>
        /// Together with CS_TYPE_CONFIG (1), the sync transaction types form one continuous
        /// numbering.
        /// </summary>
        public const int CS_TYPE_USER = 02; //User, Profiles creation dat
        public const int CS_TYPE_MASTER = 03; //Master related Transactions
        public const int CS_TYPE_VOUCHER = 04; //Voucher Transactions
        public const int CS_TYPE_VCHSERIES_CONFIG = 05; //Voucher Series configuration changes
        public const int CS_TYPE_MAST_CONFIG = 06; //Master voucher series configuration changes
        public const int CS_TYPE_CHANGE_FY = 07; //Change of FY process
        public const int CS_TYPE_VCHSERIES_NUMBERING = 08; //Voucher Series Numbering for locking the set
        public const int CS_TYPE_STD_INVOICE_PRINT_CONFIG = 09; //Config changes related to print
        public const int CS_TYPE_AGEING_CONFIG_TIME_SLAB = 10; //Ageing Time Slab changes 
        public const int CS_TYPE_BANKRECO_ENTRIES = 11; //For Bank reco related vouchers
        public const int CS_TYPE_CLEAR_AND_AUTOADJ_REF = 12; //Bill to Bill journals
        public const int CS_TYPE_REJECTION_DETAILS = 13; //Rejection details captured from DC
        public const int CS_TYPE_OPENING_INFO = 14; //Account Opening Info
        /// <summary>
        /// From this point the types carry no inline comment but keep the sequence unbroken, 15 to
        /// 19.
        /// </summary>
        public const int CS_TYPE_EWAYBILL = 15;
        public const int CS_TYPE_EINV = 16;
        public const int CS_TYPE_BILLING_SHIPPING_DET = 17;
        public const int CS_TYPE_TRANSPORT_DET = 18;
        public const int CS_TYPE_TRANSPORT_MISC = 19;
        /// <summary>
        /// These two constants lack the TYPE infix but share the 1 to 22 sequence with the CS_TYPE_
        /// values. A new type should take 23 to stay distinct.
        /// </summary>
        public const int CS_CHANGE_NAME_GRP_FY = 20;
        public const int CS_UPDATE_FOLIO_SUMM_FY = 21; //Temp actn type to record in the dlog tbl when folio summ for a fy is updated
        public const int CS_TYPE_VCHSERIES_RENUM = 22;

        //Constants for the upload of incremental transaction
        public const int CS_STATUS_INCR_UPLOAD_PENDING = 00;
        /// <summary>
        /// The incremental status codes reuse 0 to 2. ERROR is 2 here, while the bulk upload ERROR
        /// is 3 and the bulk COMPLETED is 2, so codes cannot be compared across the two sets.
        /// </summary>
        public const int CS_STATUS_INCR_UPLOAD_START = 01;
        public const int CS_STATUS_INCR_UPLOAD_ERROR = 02;

        /// <summary>
        /// The hex literal 0x02 is just 2.
        /// </summary>
        public const int CLOUD_SYNC_INCREMENTAL_SERVICE_VERSION = 0x02; //Added to support all version >= 2 for incr upload method

        /// <summary>
        /// Error origin codes 0 to 2. An unassigned int reads as ERROR_ORIGIN_UNKNOWN.
        /// </summary>
        public const int ERROR_ORIGIN_UNKNOWN = 00; //Sync stops due to unknown reasons
        public const int ERROR_ORIGIN_DESKTOP = 01; //Sync stops due to processing error at desktop
        public const int ERROR_ORIGIN_SERVICE = 02; //Sync stops due to insertion error on the remote server

        //Added for enabling blob file type in xml/json

        public const int CS_FORMAT_TYPE_XML = 01; //Project upto year 2017-18
        /// <summary>
        /// The two format types are 1 and 2, and 0 matches neither.
        /// </summary>
        public const int CS_FORMAT_TYPE_JSON = 02; //Project Added 2018-18


        /// <summary>
        /// Input modes 1 and 2.
        /// </summary>
        public const int INPUT_MODE_ADD = 1;
        public const int INPUT_MODE_MODIFY = 2;


        //Added to identify the source of master
        public const int SOURCE_NONE = 0;
        /// <summary>
        /// SOURCE_NONE is 0, so a field that was never assigned already reads as having no source.
        /// </summary>
        public const int SOURCE_BO = 1;
        public const int SOURCE_HO = 2;


        /// <summary>
        /// This int is separate from the bool _TRANSPORT_FLD_ENABLED. Setting either one leaves the
        /// other unchanged.
        /// </summary>
        private static Int32 _transport_enabled;
        
        /// <summary>
        /// Two int fields in one declaration, both 0 until assigned.
        /// </summary>
        private static int _cust_chk_cr_days, _cust_amt_exd;

        #region  *****************Properties******************************

        /// <summary>
        /// The first of many pass-through properties. Whether the field is written with the class
        /// prefix or without it, the same static field is reached.
        /// </summary>
        public static string PURC_SERIES_TYPE
        {

            get { return CompSettings._PURC_SERIES_TYPE; }
            set { CompSettings._PURC_SERIES_TYPE = value; }
        
        
        }


        /// <summary>
        /// The property name keeps its spelling as written and reads the same field it writes.
        /// </summary>
        public static bool STORE_PROCS_ENAGLED
        {

            set { _STORE_PROCS_ENAGLED = value; }
            get { return _STORE_PROCS_ENAGLED; }
        
        }

        public static string REGISTRY_APPLICATION_PATH
        {

            set { CompSettings._REGISTRY_APPLICATION_PATH = value; }
            get { return CompSettings._REGISTRY_APPLICATION_PATH; }
        
        }

        public static string PURC_RET_SERIES_TYPE
        {

            get { return CompSettings._PURC_RET_SERIES_TYPE; }
            set { CompSettings._PURC_RET_SERIES_TYPE = value; }


        }

        public static string SALE_SERIES_TYPE
        {

            get { return CompSettings._SALE_SERIES_TYPE; }
            set { CompSettings._SALE_SERIES_TYPE = value; }


        }


        public static string SALE_RET_SERIES_TYPE
        {

            get { return CompSettings._SALE_RET_SERIES_TYPE; }
            set { CompSettings._SALE_RET_SERIES_TYPE = value; }


        }

        public static string CHALLAN_SERIES_TYPE
        {

            get { return CompSettings._CHALLAN_SERIES_TYPE; }
            set { CompSettings._CHALLAN_SERIES_TYPE = value; }
        
        }

        public static bool LOADED_FROM_SA
        {

            get { return _LOADED_FROM_SA; }
            set { CompSettings._LOADED_FROM_SA = value; }
        
        }


        /// <summary>
        /// The property name differs from its field _ADD_OR_MODIFY, but it stores and returns that
        /// field unchanged.
        /// </summary>
        public static int ADD_OR_MODIFY_WHILE_RENUM
        {
            get { return _ADD_OR_MODIFY; }
            set { CompSettings._ADD_OR_MODIFY = value; }
        }

        
            /// <summary>
            /// Pass-through flag. The get and set order inside the block has no effect.
            /// </summary>
            public static bool VOUCHER_EATING_IMG_ENABLED{
             
            set { CompSettings._VOUCHER_EATING_IMG_ENABLED = value; }
            get { return CompSettings._VOUCHER_EATING_IMG_ENABLED; }
        
        }

        public static bool POST_MISCV_IN_STOCK
        {
            set { CompSettings._POST_MISCV_IN_STOCK = value; }
            get { return CompSettings._POST_MISCV_IN_STOCK; }

        }

        public static bool TDS_LEDGER_IN_PTY
        {
            set { CompSettings._TDS_LEDGER_IN_PTY = value; }
            get { return CompSettings._TDS_LEDGER_IN_PTY; }

        }

        public static bool AUDIT
        {
            set { _AUDIT = value; }
            get { return _AUDIT; }
        
        }


        public static bool DESKTOP_SYSTEM
        {

            set { _DESKTOP_SYSTEM = value; }
            get { return _DESKTOP_SYSTEM; }

        }

        public static bool EINVOICE_ENABLED
        {
            set { CompSettings._EINVOICE_ENABLED = value; }
            get { return CompSettings._EINVOICE_ENABLED; }
        }

        public static bool NEW_BILLING_LAYOUT_ENABLED
        {
            set { CompSettings._NEW_BILLING_LAYOUT_ENABLED = value; }
            get { return CompSettings._NEW_BILLING_LAYOUT_ENABLED; }
        }

        public static bool MASTER_ADD_MOD_FORM_OPENED
        {

            set { CompSettings._MASTER_ADD_MOD_FORM_OPENED = value; }
            get { return CompSettings._MASTER_ADD_MOD_FORM_OPENED; }

        }

        /// <summary>
        /// Expression-bodied pass-through to _Status_Pending. It stays null until set.
        /// </summary>
        public static string STATUS_PENDING { get => _Status_Pending; set => _Status_Pending = value; }
        /// <summary>
        /// Auto-property with its own hidden storage, false until assigned.
        /// </summary>
        public static bool REMTRAN_RUNNING { get; set; }
        /// <summary>
        /// Int pass-through that defaults to 0.
        /// </summary>
        public static int VOUCHER_DISCOUNT_LEVEL{

            set { CompSettings._VOUCHER_DISCOUNT_LEVEL = value; }
            get { return CompSettings._VOUCHER_DISCOUNT_LEVEL; }
        
        }

        public static int SERIES_ID_FOR_SALES
        {

            set { CompSettings._SERIES_ID_FOR_SALES = value; }
            get { return CompSettings._SERIES_ID_FOR_SALES; }
        
        }
        /// <summary>
        /// String pass-through that stays null until set.
        /// </summary>
        public static string VOUCHERS_SAVE_ACTION
        {

            set { CompSettings._VOUCHERS_SAVE_ACTION = value; }
            get { return CompSettings._VOUCHERS_SAVE_ACTION; }
        
        }

        /// <summary>
        /// Pass-through for _SRNO_UPLOAD_MODE.
        /// </summary>
        public static int SRNO_UPLOAD_MODE
        {
            get { return _SRNO_UPLOAD_MODE; }
            set { _SRNO_UPLOAD_MODE = value; }
        }
        public static string GRID_SERIAL_NO
        {

            set { CompSettings._GRID_SERIAL_NO = value; }
            get { return CompSettings._GRID_SERIAL_NO; }
        
        }

        
        /// <summary>
        /// Property for processing tran records from remote table.
        /// </summary>
        public static string TRANRECMLT_MAX_RECORDS
        {

            // Kept as a string and null until assigned.
            set { CompSettings._TRANRECMLT_MAX_RECORDS = value; }
            get { return CompSettings._TRANRECMLT_MAX_RECORDS; }
        
        }

        /// <summary>
        /// Another string setting that stays null until set.
        /// </summary>
        public static string GRID_CALC_ON
        {

            set { CompSettings._GRID_CALC_ON = value; }
            get { return CompSettings._GRID_CALC_ON; }

        }

        /// <summary>
        /// Pass-through flag. Like every static here, one write is seen by all later readers in the
        /// process.
        /// </summary>
        public static bool First_Voucher_Added_Session
        {

            set { CompSettings._First_Voucher_Added_Session = value; }
            get { return CompSettings._First_Voucher_Added_Session; }
        
        }

        public static bool VOUCHER_SAVE_AND_AUTO_PRINT
        {

            get { return CompSettings._VOUCHER_SAVE_AND_AUTO_PRINT; }
            set { CompSettings._VOUCHER_SAVE_AND_AUTO_PRINT = value; }
        }



        /// <summary>
        /// BELOW CONSTANTS ARE FOR BUSY STORE PROCEDURES
        /// </summary>
        public static string ADDRESS_TABLE_STRING
        {
            // Plain pass-through. Unlike MASTER_TABLE_STRING, this name does not depend on any
            // cloud flag.
            set { _ADDRESS_TABLE_STRING = value; }
            get { return _ADDRESS_TABLE_STRING; }
        }

        public static string VOUCHER_TABLE_STRING
        {
            set { _VOUCHER_TABLE_STRING = value; }
            get { return _VOUCHER_TABLE_STRING; }
        }

        public static string REJECTION_TABLE_STRING
        {
            set { _REJECTION_TABLE_STRING = value; }
            get { return _REJECTION_TABLE_STRING; }
        }

        public static string OPENING_INFO_TABLE_STRING
        {
            set { _OPENING_INFO_TABLE_STRING = value; }
            get { return _OPENING_INFO_TABLE_STRING; }
        }

        public static string EWAYBILL_TABLE_STRING
        {
            set { _EWAYBILL_TABLE_STRING = value; }
            get { return _EWAYBILL_TABLE_STRING; }
        }

        public static string E_INVOICE_TABLE_STRING
        {
            set { _E_INVOICE_TABLE_STRING = value; }
            get { return _E_INVOICE_TABLE_STRING; }
        }

        public static string VOUCHER_MASTER_TABLE_STRING
        {
            set { _VOUCHER_MASTER_TABLE_STRING = value; }
            get { return _VOUCHER_MASTER_TABLE_STRING; }
        }

        public static string VCHSERIES_TABLE_STRING
        {
            set { _VCHSERIES_TABLE_STRING = value; }
            get { return _VCHSERIES_TABLE_STRING; }
        }

        /// <summary>
        /// The setter stores the local master table name whatever the flags are. The getter picks
        /// between local and cloud names at the moment it is read.
        /// </summary>
        public static string MASTER_TABLE_STRING
        {
            set
            {
                // Assigning here never touches _MASTER_CLOUD_TABLE_STRING.
                _MASTER_TABLE_STRING = value;
            }

            get 
            {
                try
                {
                    // All three flags must be true to return the cloud name. For example, with
                    // _CS_ENABLED true, CS_STATUS_BULK_UPLOAD true but CLOUD_SYNC_STATS false, the
                    // local name is returned. Turning CLOUD_SYNC_STATS on later switches the
                    // result without any table name being reassigned.
                    if (_CS_ENABLED && CS_STATUS_BULK_UPLOAD == true && CLOUD_SYNC_STATS == true)
                    {
                        // This name may be null if no cloud table name has been set through
                        // ACTIVE_MASTER_TABLE or ACTIVE_MASTER_CLOUD_TABLE.
                        return _MASTER_CLOUD_TABLE_STRING;
                    }
                    return _MASTER_TABLE_STRING;
                }
                catch
                {
                    // If evaluating the flags throws, the local name is returned, so a read never
                    // surfaces an exception here.
                    return _MASTER_TABLE_STRING;
                }
            }

            
        }

        /// <summary>
        /// The setter routes the given name to the cloud or local field using the same three-flag
        /// test as MASTER_TABLE_STRING. The getter returns whatever name the setter last recorded
        /// as active.
        /// </summary>
        public static string ACTIVE_MASTER_TABLE
        {
            set
            {
                // The flags are checked at write time, so setting the name before the cloud flags
                // are on stores it as the local name.
                if (_CS_ENABLED && CS_STATUS_BULK_UPLOAD == true && CLOUD_SYNC_STATS == true)
                {
                    // Trace with all three flags true: setting "X" stores "X" as the cloud name
                    // and as the active cloud name, while the active local name becomes the
                    // current local field. Reading ACTIVE_MASTER_TABLE afterwards returns that
                    // local name, not "X".
                    _MASTER_CLOUD_TABLE_STRING = value;
                    _activeMasterCloudTable = _MASTER_CLOUD_TABLE_STRING;
                    _activeMasterTable = _MASTER_TABLE_STRING;
                }
                else
                {
                    // Trace with any flag false: setting "X" makes "X" both the local master table
                    // name and the active name, so reading ACTIVE_MASTER_TABLE returns "X".
                    _MASTER_TABLE_STRING = value;
                    _activeMasterTable = value;
                }
            }

            get
            {
                // Returns null until the setter has run at least once.
                return _activeMasterTable;
            }
        }

        public static string ACTIVE_MASTER_CLOUD_TABLE
        {
            set
            {
                // The cloud name is always overwritten first, whatever the flags are.
                _MASTER_CLOUD_TABLE_STRING = value;

                // After the previous line, _MASTER_CLOUD_TABLE_STRING equals value, so both
                // branches leave _activeMasterCloudTable holding the given value.
                if (_CS_ENABLED && CS_STATUS_BULK_UPLOAD == true && CLOUD_SYNC_STATS == true)
                {
                    _activeMasterCloudTable = _MASTER_CLOUD_TABLE_STRING;
                }
                else
                {
                    _activeMasterCloudTable = value;
                }
            }

            get
            {

                    // Returns null until ACTIVE_MASTER_CLOUD_TABLE or ACTIVE_MASTER_TABLE has set
                    // the active cloud name.
                    return _activeMasterCloudTable;
            }
        }


        /// <summary>
        /// Int pass-through that defaults to 0.
        /// </summary>
        public static int TERMINAL_ID_FOR_VOUCHER_NO
        {

            set { _TERMINAL_ID_FOR_VOUCHER_NO = value; }
            get { return _TERMINAL_ID_FOR_VOUCHER_NO; }
        
        }

        public static int SERIES_RENUM_SEQ_ID
        {
            set { _SERIES_RENUM_SEQ_ID = value; }
            get { return _SERIES_RENUM_SEQ_ID; }
        
        }

        public static int SERIES_RENUM_MST_ID
        {
            set { _SERIES_RENUM_MST_ID = value; }
            get { return _SERIES_RENUM_MST_ID; }

        }

        public static bool BACKGROUND_WORKER_ACTIVE
        {

            set { _BACKGROUND_WORKER_ACTIVE = value; }
            get { return _BACKGROUND_WORKER_ACTIVE; }
        
        }

        /// <summary>
        /// The stored array is returned by reference. Replacing it through the setter swaps the
        /// whole array for all readers.
        /// </summary>
        public static string[] VATClass {
            set { _VATClass = value; }
            get { return _VATClass; }
        }

        /// <summary>
        /// Same by-reference behaviour as VATClass. The two arrays are set separately, so nothing
        /// here keeps their lengths equal.
        /// </summary>
        public static float[] VATPercent
        {
            set { _VATPercent = value; }
            get { return _VATPercent; }

        }


        /// <summary>
        /// For recording change of fy action in dlog tbl for Cloud Sync
        /// </summary>
        public static bool CHANGE_OF_FY
        {
            // Pass-through. The setter does nothing beyond storing the value.
            set
            {
                _CHANGE_OF_FY = value;
            }

            get
            {
                return _CHANGE_OF_FY;
            }
        }
    

        public static bool STOCK_IMG_ENABLED
        {
            set
            {
                _STOCK_IMG_ENABLED = value;
           
            }

            get
            {
                return _STOCK_IMG_ENABLED;
            }
        }

        public static bool SERIES_RENUM_ENABLED
        {
            set
            {
                _SERIES_RENUM_ENABLED = value;

            }

            get
            {
                return _SERIES_RENUM_ENABLED;
            }
        }

        /// <summary>
        /// Pass-through flag, false by default.
        /// </summary>
        public static bool AFTER_BACKGROUND_WORKER_IN_MENU
        {

            set
            { _AFTER_BACKGROUND_WORKER_IN_MENU = value; }
            get { return _AFTER_BACKGROUND_WORKER_IN_MENU; }
        }

        public static int VCH_NARR_SCREEN_HEIGHT
        {

            set { _VCH_NARR_SCREEN_HEIGHT = value; }
            get { return _VCH_NARR_SCREEN_HEIGHT; }
        }

        public static int VCH_NARR_SCREEN_WIDTH
        {

            set { _VCH_NARR_SCREEN_WIDTH = value; }
            get { return _VCH_NARR_SCREEN_WIDTH; }
        }



        /// <summary>
        /// Plain flag pass-through.
        /// </summary>
        public static bool ACCOUNT_KEEPING
        {
            set { _ACCOUNT_KEEPING = value; }
            get { return _ACCOUNT_KEEPING; }
        
        }


        public static bool GST_MODE_FOR_OFFLINE
        {

            set { _GST_MODE_FOR_OFFLINE = value; }
            get { return _GST_MODE_FOR_OFFLINE; }
        
        }

        public static bool RESTRICTED_MENUS
        {

            set { _RESTRICTED_MENUS = value; }
            get { return _RESTRICTED_MENUS; }
        
        }

        public static bool RESTRICTED_SERIES_ACCESS
        {

            set { _RESTRICTED_SERIES_ACCESS = value; }
            get { return _RESTRICTED_SERIES_ACCESS; }
        
        
        }

        /// <summary>
        /// The property name differs from the field _MyTextEditChange, but it reads and writes that
        /// field directly.
        /// </summary>
        public static Boolean My_Text_Change
        {
            get { return _MyTextEditChange; }
            set { _MyTextEditChange = value; }
        }
        public static Boolean File_Browse
        {
            get { return _File_Browse; }
            set { _File_Browse = value; }
        }



        /// <summary>
        /// Added to return the current index for serial no adjustment
        /// </summary>
        public static bool SRNO_LAST_INDEX_LOADED_AT_INIT
        {

            set { _SRNO_LAST_INDEX_LOADED_AT_INIT = value; }
            get { return _SRNO_LAST_INDEX_LOADED_AT_INIT; }
        
        }
        public static string DBInstanceName
        {
            set { _DBInstanceName = value; }
            get { return _DBInstanceName; }

        }

        public static bool LICENCExml_FIELD_LIMIT_OVER
        {
            set { _LICENCExml_FIELD_LIMIT_OVER = value; }
            get { return _LICENCExml_FIELD_LIMIT_OVER; }

        }

       

        /// <summary>
        /// Pass-through flag that keeps the property's spelling as written.
        /// </summary>
        public static bool IS_STOCK_GRAPTICKER_ENABLED
        {

            set { _IS_STOCK_GRAPTICKER_ENABLED = value; }
            get { return _IS_STOCK_GRAPTICKER_ENABLED; }
        }

        /// <summary>
        /// The port defaults to 0 until assigned.
        /// </summary>
        public static Int32 TCP_BUSY_SERVER_PORT
        {
            set { _TCP_BUSY_SERVER_PORT = value; }
            get { return _TCP_BUSY_SERVER_PORT; }

        }
        public static bool TCP_BUSY_SERVER_ENABLED
        {
            set { _TCP_BUSY_SERVER_ENABLED = value; }
            get { return _TCP_BUSY_SERVER_ENABLED; }

        }

         /// <summary>
        /// For Busy Server Synchronization - For Service
        /// </summary>
        public static bool BUSY_SERVER_SYNC
        {
            set { _BUSY_SERVER_SYNC = value; }
            get { return _BUSY_SERVER_SYNC; }
           

        }


        public static string TCP_BUSY_SERVER_SERIVCE_NAME
        {
            set { _TCP_BUSY_SERVER_SERIVCE_NAME = value; }
            get { return _TCP_BUSY_SERVER_SERIVCE_NAME; }
        }

        
        /// <summary>
        /// The setter stores the value as given, including null or an empty string. Only the getter
        /// applies the fallback.
        /// </summary>
        public static string TCP_BUSY_SERVER_IP
        {
            set { _TCP_BUSY_SERVER_IP = value; }
            get
            {
                // Null and "" both read back as "localhost". A string of spaces is not empty, so
                // it is returned unchanged.
                if (String.IsNullOrEmpty(_TCP_BUSY_SERVER_IP))
                    return "localhost";
                else
                    return _TCP_BUSY_SERVER_IP;
            }

        }


        /// <summary>
        /// String pass-through that stays null until set.
        /// </summary>
        public static string DASH_BOARD_TIME_OPTIONS
        {
            set { _DASH_BOARD_TIME_OPTIONS = value; }
            get { return _DASH_BOARD_TIME_OPTIONS; }

        }

        public static bool BUSY_FIRST_LAUNCH
        {
            set { _BUSY_FIRST_LAUNCH = value; }
            get { return _BUSY_FIRST_LAUNCH; }

        }


        public static bool PRODUCT_ACTIVATED
        {
            set { _PRODUCT_ACTIVATED = value; }
            get { return _PRODUCT_ACTIVATED; }

        }

        public static bool HIDE_COMM_ON_PRINT
        {
            set { _HIDE_COMM_ON_PRINT = value; }
            get { return _HIDE_COMM_ON_PRINT; }

        }

        public static bool STD_BAL_CONFIRM_LETTER_PRINT
        {
            set { _STD_BAL_CONFIRM_LETTER_PRINT = value; }
            get { return _STD_BAL_CONFIRM_LETTER_PRINT; }

        }



        //Added on 2018-07-29 for My Reports
        public static string MY_REPORT_FILE
        {

            set { _MY_REPORT_FILE = value; }
            get { return _MY_REPORT_FILE; }
        }


        /// <summary>
        /// Pass-through flag for voucher search.
        /// </summary>
        public static bool VOUCHER_SEARCH_CRITERIA
        {

            set { _VOUCHER_SEARCH_CRITERIA = value; }
            get { return _VOUCHER_SEARCH_CRITERIA; }
        }
        
        
        
        public static string TDS_NARRATION
        {

            set { CompSettings._TDS_NARRATION = value; }
            get { return CompSettings._TDS_NARRATION; }
        }

        

        
        
        /// <summary>
        /// Second of the three conditions in the master table accessors. Flipping it changes which
        /// name MASTER_TABLE_STRING returns.
        /// </summary>
        public static bool CS_STATUS_BULK_UPLOAD
        {

            set { _CS_STATUS_BULK_UPLOAD = value; }
            get { return _CS_STATUS_BULK_UPLOAD; }
        

        }


        /// <summary>
        /// Defaults to 0, which is not one of the CS_BULK_UPLOAD_ mode constants.
        /// </summary>
        public static Int32 CS_BULK_UPLOAD_MODE
        {

            set { _CS_BULK_UPLOAD_MODE = value; }
            get { return _CS_BULK_UPLOAD_MODE; }


        }

        /// <summary>
        /// The getter returns the stored id. If that read throws, it resets the field to 0 and
        /// returns 0, so callers get 0 instead of an exception.
        /// </summary>
        public static Int64 CS_LAST_TRAN_ID_SYNCED
        {

            set { _CS_LAST_TRAN_ID_SYNCED = value; }
            get
            {
                try
                {
                    return _CS_LAST_TRAN_ID_SYNCED;
                }
                catch
                {
                    _CS_LAST_TRAN_ID_SYNCED = 0;
                    return 0;
                }
            }
        }

        /// <summary>
        /// Nullable, so null and 0 stay distinct for callers.
        /// </summary>
        public static Int64? BCKUP_MAX_TRANID
        {

            set { _BCKUP_MAX_TRANID = value; }
            get { return _BCKUP_MAX_TRANID; }
        
        }

        /// <summary>
        /// Int32 holds at most 2,147,483,647, so the largest size this can record is 2,147,483,647
        /// KB.
        /// </summary>
        public static Int32 CS_TOTAL_SIZE
        {

            set { _CS_TOTAL_SIZE = value; }
            get { return _CS_TOTAL_SIZE; }
        }


        /// <summary>
        /// A 64-bit id that defaults to 0 until it is registered.
        /// </summary>
        public static Int64 CS_CENTRAL_DB_ID  //Added on 2019-12-06 to register a unique clouddbid for tcp progress updates at desktop..to process it
        {

            set { _CS_CENTRAL_DB_ID = value; }
            get { return _CS_CENTRAL_DB_ID; }
        }


        /// <summary>
        /// Same Int32 KB range limit as CS_TOTAL_SIZE.
        /// </summary>
        public static Int32 CS_BACKUP_SIZE
        {

            set { _CS_BACKUP_SIZE = value; }
            get { return _CS_BACKUP_SIZE; }
        }

        public static string CS_LAST_SYNC_STATUS
        {

            set { _CS_LAST_SYNC_STATUS = value; }
            get { return _CS_LAST_SYNC_STATUS; }

        }

        /// <summary>
        /// For STATISTICS added on 2018-11-30
        /// </summary>
        public static string MENU_NAME //Which drop down menu the user has selected on the Menu bar
        {
            set { _MENU_NAME = value; }
            get { return _MENU_NAME; }
        }

        public static bool MY_REPORT_MODIFY_MODE
        {

            set { _MY_REPORT_MODIFY_MODE = value; }
            get { return CompSettings._MY_REPORT_MODIFY_MODE; }
        
        }

        public static bool MY_REPORT_ADD_MODE
        {

            set { CompSettings._MY_REPORT_ADD_MODE = value; }
            get { return CompSettings._MY_REPORT_ADD_MODE; }

        }

        /// <summary>
        /// Third of the three conditions in the master table accessors. The setter only stores the
        /// value and does not re-route any table name.
        /// </summary>
        public static bool CLOUD_SYNC_STATS
        {
            set {
                _CLOUD_SYNC_STATS = value;
            }
            get { return _CLOUD_SYNC_STATS; }

        }

        /// <summary>
        /// Returns the stored reference, so any change made through it is seen by every reader.
        /// </summary>
        public static BranchDTO CURRENT_BRANCH
        {
            set { _CURRENT_BRANCH = value; }
            get { return _CURRENT_BRANCH; }
        }


        public static string GATE_ENTRY_REFERENCE_NO
        {
            set { _GATE_ENTRY_REFERENCE_NO = value; }
            get { return _GATE_ENTRY_REFERENCE_NO; }
        }

        public static string VALIDATION_MESSAGES
        {
            set { _VALIDATION_MESSAGES = value; }
            get { return _VALIDATION_MESSAGES; }
        }

        /// <summary>
        /// Reference pass-through that stays null until set. FREEZE_STATUS is stored separately.
        /// </summary>
        public static FreezeConfigDTO FREEZE_INFO
        {
            set { _FREEZE_INFO = value; }
            get { return _FREEZE_INFO; }
        }

        public static bool FREEZE_STATUS
        {
            set { _FREEZE_STATUS = value; }
            get { return _FREEZE_STATUS; }
        }



        public static string DB_SERVER_IP
        {

            set { _DB_SERVER_IP = value; }
            get { return _DB_SERVER_IP; }


        }

        /// <summary>
        /// Added for cloud sync registration for last used volume ID
        /// </summary>
        private static string _VOLUME_SERIAL;
        /// <summary>
        /// Pass-through for the field declared just above it.
        /// </summary>
        public static string VOLUME_SERIAL
        {

            set { _VOLUME_SERIAL = value; }
            get { return _VOLUME_SERIAL; }


        }


       

    
        /// <summary>
        /// Returns the stored list itself. Adding or removing items through the getter changes it
        /// for all readers.
        /// </summary>
        public static IList<AccountFreezeEntryDTO> FREEZE_INFO_COLL
        {

            set { _FREEZE_INFO_COLL = value; }
            get { return _FREEZE_INFO_COLL; }
        
        }

        /// <summary>
        /// The list stays null until it is assigned.
        /// </summary>
        public static List<StockParamDetail> STOCKPARAM
        {

            set { _STOCKPARAM = value; }
            get { return _STOCKPARAM; }
        }


        /// <summary>
        /// Returns the stored dictionary. Lookups need a null check and ContainsKey or TryGetValue,
        /// because the indexer throws on a missing key.
        /// </summary>
        public static Dictionary<int, DateTime> MASTER_FREEZE_INFO_COLL
        {

            set { _MASTER_FREEZE_INFO_COLL = value; }
            get { return _MASTER_FREEZE_INFO_COLL; }
        }

        /// <summary>
        /// Same null and missing-key rules as MASTER_FREEZE_INFO_COLL.
        /// </summary>
        public static Dictionary<int, DateTime> VOUCHER_FREEZE_INFO_COLL
        {

            set { _VOUCHER_FREEZE_INFO_COLL = value; }
            get { return _VOUCHER_FREEZE_INFO_COLL; }
        }


        /// <summary>
        /// The property names say REPORT while the fields say REP. Both still map one-to-one.
        /// </summary>
        public static bool PB_MY_REPORT_MODIFY//This for adding COLUMNS in the PB
        {

            set { _PB_MY_REP_MODIFY = value; }
            get { return _PB_MY_REP_MODIFY; }
        }

        public static bool PB_MY_REPORT_ADD
        {

            set { _PB_MY_REP_ADD = value; }
            get { return _PB_MY_REP_ADD; }
        }
        public static string DB_SERVER_PATH
        {

            set { _DB_SERVER_PATH = value; }
            get { return _DB_SERVER_PATH; }


        }
        //Below two properties display in File-->Information all folders related to busy
        public static string ROOT_PATH
        {

            set { _ROOT_PATH = value; }
            get { return _ROOT_PATH; }


        }

        public static string DATA_PATH
        {

            set { _DATA_PATH = value; }
            get { return _DATA_PATH; }


        }


        /// <summary>
        /// Lowercase name for the _LAST_GRID_ROW_NO pass-through, defaulting to 0.
        /// </summary>
        public static int last_grid_row_no
        {
            get { return _LAST_GRID_ROW_NO; }
            set { CompSettings._LAST_GRID_ROW_NO = value; }
        
        }
        public static bool CUST_CLEAR_SETTINGS_DURING_UPDATE
        {
            get { return _CUST_CLEAR_SETTINGS_DURING_UPDATE; }
            set { _CUST_CLEAR_SETTINGS_DURING_UPDATE = value; }
        }
        public static bool ELECTRONIC_ENABLED
        {
            set { _ELECTRONIC_ENABLED = value; }
            get { return _ELECTRONIC_ENABLED; }
        
        }

       
        /// <summary>
        /// A public property despite its underscore name. It wraps the uppercase double field, not
        /// a field of the same name.
        /// </summary>
        public static double _current_stock_at_ledger_level  // this is to store at ledger levelE. 0 or 1 
        {
            get { return _CURRENT_STOCK_AT_LEDGER_LEVEL; }
            set { _CURRENT_STOCK_AT_LEDGER_LEVEL = value; }
        
        
        }

        /// <summary>
        /// A public int property backed by _STK_BALANCE_MAINTAINED, defaulting to 0.
        /// </summary>
        public static int _stk_balance_maintained  // this is to store at ledger levelE. 0 or 1 
        {
            get { return _STK_BALANCE_MAINTAINED; }
            set { _STK_BALANCE_MAINTAINED = value; }


        }


        /// <summary>
        /// Path pass-through that stays null until assigned.
        /// </summary>
        public static string xml_report_base_application_path
        {
            set
            {
                _xml_report_base_application_path = value;
            }
            get
            {
                return _xml_report_base_application_path;
            }
        }

        public static string xml_report_base_data_path
        {
            set
            {
                _xml_report_base_data_path = value;
            }
            get
            {
                return _xml_report_base_data_path;
            }
        }
       

        public static bool E_WAY_BILL_ENABLED
        {

            set { _E_WAY_BILL_ENABLED = value; }
            get { return _E_WAY_BILL_ENABLED; }

        }
         

        /// <summary>
        /// Exposes _CONFIG_SAVE_ACTION under a different name. It is unrelated to the short
        /// constant CONFIG_SAVE_ACTION_OTHER.
        /// </summary>
        public static string SAVING_ACTION
        {

            set { _CONFIG_SAVE_ACTION = value; }
            get { return _CONFIG_SAVE_ACTION; }
        }

        public static string LAST_USED_MASTER_ADD_MODIFY
        {

            set { _LAST_USED_MASTER_ADD_MODIFY = value; }
            get { return _LAST_USED_MASTER_ADD_MODIFY; }
        
        }

        /// <summary>
        /// Uppercase property over the lowercase field temp_addmod_action.
        /// </summary>
        public static int TEMP_ADDMOD_ACTION
        {

            set { temp_addmod_action = value; }
            get { return temp_addmod_action; }

        }


        /// <summary>
        /// The credit flags are stored independently, and setting one does not change the other.
        /// </summary>
        public static bool CREDIT_DAYS_EXCEEDED_STAT //added in 24-08-2016
        {
            set { _CREDIT_DAYS_EXCEEDED_STAT = value; }
            get { return _CREDIT_DAYS_EXCEEDED_STAT; }
        }
        public static bool CR_LIMIT_EXCEEDED_STAT
        {
            set { _CR_LIMIT_EXCEEDED_STAT = value; }
            get { return _CR_LIMIT_EXCEEDED_STAT; }

        }
        public static bool BILL_WISE_ENABLED
        {
            set { _BILL_WISE_ENABLED = value; }
            get { return _BILL_WISE_ENABLED; }

        }
        public static bool BILL_WISE_CREDIT_DAYS
        {
            set { _BILL_WISE_CREDIT_DAYS = value; }
            get { return _BILL_WISE_CREDIT_DAYS; }

        }
        public static bool NET_BAL_DIFFEREN_BETWEEN_BILL
        {
            set { _NET_BAL_DIFFEREN_BETWEEN_BILL = value; }
            get { return _NET_BAL_DIFFEREN_BETWEEN_BILL; }
        }

        /// <summary>
        /// Exposes _IS_MASTER_EDIT under the name MASTER_EDIT_STAT.
        /// </summary>
        public static bool MASTER_EDIT_STAT{

            set { _IS_MASTER_EDIT = value; }
            get { return _IS_MASTER_EDIT; }


        }


        //property for handling 401--local_exception in sql while the user is selecting non existing files in import data fr Tally and other rdbms
        public static bool LAST_401_ENABLED
        {
            set { _LAST_401_ENABLED = value; }
            get { return _LAST_401_ENABLED; }

        }


        public static bool SHOW_COST_ALLOCATION_TAB
        {
            set { _SHOW_COST_ALLOCATION_TAB = value; }
            get { return _SHOW_COST_ALLOCATION_TAB; }

        }

              
        public static bool ADD_INFO_ENABLED
        {
            set { _ADD_INFO_ENABLED = value; }
            get { return _ADD_INFO_ENABLED; }

        }

        /// <summary>
        /// Independent of AGEING_ADD_MODE, so nothing here keeps the two from being true together.
        /// </summary>
        public static bool AGEING_MODIFY_MODE
        {

            set { _AGEING_MODIFY_MODE = value; }
            get {
                    return _AGEING_MODIFY_MODE; 
            }
        
        }

        public static bool AGEING_ADD_MODE
        {

            set { _AGEING_ADD_MODE = value; }
            get {
                    return _AGEING_ADD_MODE;
            }

        }

        public static bool RESTARTED_TO_SYNC_DB_CHANGES
        {
            set { _RESTARTED_TO_SYNC_DB_CHANGES = value; }
            get { return _RESTARTED_TO_SYNC_DB_CHANGES; }

        }

        /// <summary>
        /// Auto-property with hidden storage, false until set.
        /// </summary>
        public static bool CS_DB_SYNC_INC_COMPLETED
        {
            set;
            get;
        }

        /// <summary>
        /// Property spelled PASWORD over the field spelled PASSWORD. Both are the same setting.
        /// </summary>
        public static bool PASWORD_STRENGTH_ENABLED
        {
            set { _PASSWORD_STRENGTH_ENABLED = value; }
            get { return _PASSWORD_STRENGTH_ENABLED; }

        }


        //CENTRAL SETUP STARTS

        public static bool EXCISE_ENABLED
        {

            set { _EXCISE_ENABLED = value; }
            get { return _EXCISE_ENABLED; }

        }


        public static bool EXCISE_99REG
        {

            set { _EXCISE_99REG = value; }
            get { return _EXCISE_99REG; }

        }

        public static bool TDS_ENABLED
        {
            set { CompSettings._TDS_ENABLED = value; }
            get { return CompSettings._TDS_ENABLED; }
        }


        public static Boolean SUB_SCAN_TO_PRODUCTION_ENABLED
        {

            set { CompSettings._SUB_SCAN_TO_PRODUCTION_ENABLED = value; }
            get { return CompSettings._SUB_SCAN_TO_PRODUCTION_ENABLED; }


        }

        public static bool TRANSPORT_FLD_ENABLED
        {
            set { CompSettings._TRANSPORT_FLD_ENABLED = value; }
            get { return CompSettings._TRANSPORT_FLD_ENABLED; }
        }

        /// <summary>
        /// An int setting, separate from the bool TRANSPORT_FLD_ENABLED.
        /// </summary>
        public static Int32 transport_enabled
        {

            get { return _transport_enabled; }
            set { CompSettings._transport_enabled = value; }
        }


        public static bool LABOUR_ENABLED
        {

            set { _LABOUR_ENABLED = value; }
            get { return _LABOUR_ENABLED; }
            
        }

        public static bool LABOUR_STENABLED
        {

            set { _LABOUR_STENABLED = value; }
            get { return _LABOUR_STENABLED; }

        }


        #region for TDS from Sales
        public static bool LIFETIME_CAPPING_SALES
        {
            set { CompSettings._LIFETIME_CAPPING_SALES = value; }
            get { return CompSettings._LIFETIME_CAPPING_SALES; }
        }

        /// <summary>
        /// Whole-number amount, stored as Int64.
        /// </summary>
        public static Int64 RECEIPT_AMT_SALES
        {
            set { CompSettings._RECEIPT_AMT_SALES = value; }
            get { return CompSettings._RECEIPT_AMT_SALES; }
        }

        public static bool SALES_TDS_ENABLED
        {
            set { CompSettings._SALES_TDS_ENABLED = value; }
            get { return CompSettings._SALES_TDS_ENABLED; }
        }

        public static string SALES_TDS_NARRATION
        {

            set { CompSettings._SALES_TDS_NARRATION = value; }
            get { return CompSettings._SALES_TDS_NARRATION; }
        }

        #endregion

       
        /// <summary>
        /// Pass-through for _CS_NEW_CONN_REQ.
        /// </summary>
        public static bool CS_NEW_CONN_REQ
        {
            get { return _CS_NEW_CONN_REQ; }
            set { _CS_NEW_CONN_REQ = value; }
        }

        /// <summary>
        /// Public auto-properties despite their underscore names. The ints default to 0 and the
        /// strings to null.
        /// </summary>
        public static Int32 _Cs_type_Cinfo { get; set; }
        public static Int32 _Cs_type_Cprofile { get; set; }
        public static Int32 _Cs_type_Cmast { get; set; }
        public static Int32 _Cs_type_Cvch { get; set; }
        public static string _RECEIPT_SERIES_TYPE { get; set; }
        public static string _PAYMENTS_SERIES_TYPE { get; set; }
        public static string _JOURNALS_SERIES_TYPE { get; set; }
        public static string _CONTRA_SERIES_TYPE { get; set; }
        public static string _CREDITNOTE_SERIES_TYPE { get; set; }
        public static string _DEBITNOTE_SERIES_TYPE { get; set; }

        /// <summary>
        /// Nullable start time, which can be cleared by assigning null.
        /// </summary>
        public static DateTime? DB_SYNC_STRT_DT
        {
            set { _DB_SYNC_STRT_DT = value; }
            get { return _DB_SYNC_STRT_DT; }
        }
        public static DateTime? CS_DB_LAST_SYNC_S
        {
            set { _CS_DB_LAST_SYNC_S = value; }
            get { return _CS_DB_LAST_SYNC_S; }

        }
        public static DateTime? DB_SYNC_END_DT
        {
            set { _DB_SYNC_END_DT = value; }
            get { return _DB_SYNC_END_DT; }
        }

        /// <summary>
        /// Pass-through flag for the sync run mode.
        /// </summary>
        public static bool SYNC_RUN_MODE
        {
            set { _SYNC_RUN_MODE = value; }
            get { return _SYNC_RUN_MODE; }
        }

        public static string SYNC_MSG_ON_CLOUD_SERVICE
        {

            set { _SYNC_MSG_ON_CLOUD_SERVICE = value; }
            get { return _SYNC_MSG_ON_CLOUD_SERVICE; }
            
        }

        public static bool WARN_SALE_LOSS
        {
            set { CompSettings._WARN_SALE_LOSS = value; }
            get { return CompSettings._WARN_SALE_LOSS; }
        }

        public static bool WARN_PUR_LOSS
        {
            set { CompSettings._WARN_PUR_LOSS = value; }
            get { return CompSettings._WARN_PUR_LOSS; }
        }

        public static bool WARN_SALE_RETURN_LOSS
        {
            set { CompSettings._WARN_SALE_RETURN_LOSS = value; }
            get { return CompSettings._WARN_SALE_RETURN_LOSS; }
        }

        public static bool WARN_PURCHASE_RETURN_LOSS
        {
            set { CompSettings._WARN_PURCHASE_RETURN_LOSS = value; }
            get { return CompSettings._WARN_PURCHASE_RETURN_LOSS; }
        }

        public static bool RT_LOSS
        {
            set { _RT_LOSS = value; }
            get { return _RT_LOSS; }
        }


        public static string SPEED_DSL_HOST_NAME
        {
            set { _SPEED_DSL_HOST_NAME = value; }
            get { return _SPEED_DSL_HOST_NAME; }

        }

        public static int SPEED_DSL_PORT_NO
        {
            set { CompSettings._SPEED_DSL_PORT_NO = value; }
            get { return CompSettings._SPEED_DSL_PORT_NO; }
        }

        /// <summary>
        /// Pass-through flag, false by default.
        /// </summary>
        public static bool CENTRAL_DB_NEW_INSTALLATION
        {
            set { CompSettings._CENTRAL_DB_NEW_INSTALLATION = value; }
            get { return CompSettings._CENTRAL_DB_NEW_INSTALLATION; }
        }

        /// <summary>
        /// Defaults to 0, which is none of the CS_ action codes, until it is set.
        /// </summary>
        public static Int32 CONFIG_ACTION_TYPE//can be CS_ADD, CS_MODIFY
        {

            set { _CONFIG_ACTION_TYPE = value; }
            get { return _CONFIG_ACTION_TYPE; }


        }

        public static string UPD_GRID_TRANID
        {

            set { _UPD_GRID_TRANID = value; }
            get { return _UPD_GRID_TRANID; }
            
        }


        //CENTRAL SETUP ENDS


        /// <summary>
        /// CHANGES BASED ON THE CURRENT STOCK PARAMETER SINGLE/MULTI BATCH AND SINGLE/MULTI GODOWN, B->BATCH, W->WAREHOUSE
        /// </summary>
        #region STOCK_PARAM_VARIABLES
        public static Int32 _DASH_LOAD_TIME_IN_SEC { set; get; } //Added for dash charts
        /// <summary>
        /// Auto-properties each keep their own hidden storage and default to false or 0.
        /// </summary>
        public static bool _IS_SUPER_ADMIN { get; set; } //Added to showcase extra field in filter creation
        public static bool _XREF_MISSING { get; set; } //Added to identify if xref is created wrongly
        public static bool CALLED_FROM_MAIN_SCOPE { get; set; } //Added to verify we came from the entry point "Check verison of DB", for service opening
        public static Int32 _dist_ledgr_cnt { get; set; } //Added to handle stat ticker speed in silver db (high load)
        public static long last_run_trig_id { set; get; }  // Added for FreeBusy
        public static int trig_counter { set; get; }  // Added for FreeBusy
        public static int last_trig_code { set; get; }  // Added for FreeBusy
        /// <summary>
        /// A plain auto-property whose setter accepts any int.
        /// </summary>
        public static int species_cnt { set; get; }  // Must be 47 always. For FreeBusy licensing
        public static bool _IS_FY_ENDED { get; set; }  // Added to BusyComponents.cs to check if voucher fy date is changed
        public static bool STRT_INTERCEPT_HANDLING { set; get; }  // Need to turn ON only once.
        public static bool stop_directing_incr_trigs_to_cs { set; get; }  // After each DB open, desktop must forcecully open an incr con
        public static bool stop_sending_incr_changes { set; get; }  // for RE-SYNC only..to all completion 
        public static bool _DB_SYNC_EXITING { set; get; }  // while shutting down..nothing should be running
        public static bool _server_dead { set; get; }  // If firebird server has died full stop.
        public static bool _DL_AUTO_SWITCH { set; get; }
        public static bool _RE_WRITE_INPROGRESS { set; get; }  // Rewrite of book has started
        public static bool _SSMS_OPENED { set; get; }
        public static bool _ALLOW_STYLEBOOK { set; get; }
        public static bool EK_RUNNING { set; get; }  // When the kernel runs ..must be at start and end always
        public static bool core_Thd_Running { set; get; }  //While coreThd runs 
        /// <summary>
        /// The setter is private, so only code inside CompSettings can change this state. Outside
        /// readers see 0 until then.
        /// </summary>
        public static Int32 _DB_CS_STATE { private set; get; }  //1=DEMO Mem DB STARTED, 2=INCR/RESYNC 3=SEARCHING FOR SERVER ELSEWHERE STARTED, 4=SERVER FOUND ON LOCAL NETWORK, 5=SERVER NOT FOUND LOCALLY AND IN OTHER LOCATIONS..HOP ON TO BUSY CS, 6=SYNC WITH BUSY CS SERVER
        public static bool CS_CON_ESTABLISHED { get; set; }  //TRUE = FB CS is open DEFAULT OR FALSE = BUSY CS CHOSEN

        #endregion
        /// <summary>
        /// Auto-property, false until it is assigned.
        /// </summary>
        public static bool _PROD_CONTAINS_STOCK { set; get; }  //Required if serial no tracking happens in Labour DB

        #endregion

    }
}
