/*
 * Gathers integer codes used across masters and vouchers: master-type identifiers, H1 control
 * codes, image kinds, GST dealer and tax types, auto-numbering components, config record IDs, name
 * lengths and warning levels. Each group is its own numbering scheme, so one number can mean
 * different things in different groups (CUR_MAST and UC_BRANCH_INFO are both 7). A master's MAST
 * code also differs from its H1 code: ACC_MAST is 2, while H1_ACC is 1. These are compile-time
 * constants, so callers build the values into their own code, and after a change here those
 * callers must be rebuilt.
 */
namespace Controller.Constants
{
    public class MasterConstants
    {
        /// <summary>
        /// 1 blocks and 2 deactivates; 0 matches neither constant.
        /// </summary>
        public const int BLOCK_MASTER = 1;
        public const int DEACTIVATE_MASTER = 2;

        /// <summary>
        /// Kinds 1 and 2 equal GlobalVars.ImageSrc Master and Voucher; kinds 3 and 4 have no
        /// counterpart in that enum.
        /// </summary>
        public const short MASTER_IMAGE = 1;
        public const short VOUCHER_IMAGE = 2;
        public const short USER_IMAGE = 3;
        public const short USER_SIGN_IMAGE = 4;

        /// <summary>
        /// Master-type codes run from 1 to 34 and then 36, with no constant for 35. They are
        /// declared short and widen to int implicitly wherever an int is expected.
        /// </summary>
        public const short AGRP_MAST = 1;
        public const short ACC_MAST = 2;
        public const short CCGRP_MAST = 3;
        public const short CC_MAST = 4;
        public const short IGRP_MAST = 5;
        public const short ITEM_MAST = 6;
        public const short CUR_MAST = 7;
        public const short UNIT_MAST = 8;
        public const short BS_MAST = 9;
        public const short MCGRP_MAST = 10;
        public const short MC_MAST = 11;
        public const short FORM_MAST = 12;
        public const short ST_MAST = 13;
        public const short PT_MAST = 14;
        public const short BOM_MAST = 15;
        public const short UNITCON_MAST = 16;
        public const short CURCON_MAST = 17;
        public const short SN_MAST = 18;
        public const short BROKER_MAST = 19;
        public const short AUTHOR_MAST = 20;
        public const short SERIES_MAST = 21;
        public const short TDS_MAST = 22;
        public const short PARTY_MAST = 23;
        public const short BRANCH_MAST = 24;
        public const short TAX_CATEGORY_MAST = 25;
        public const short MAST_SERIES_GRP_MAST = 26;
        public const short EMPLOYEE_MAST = 27;
        public const short EMP_GRP_MAST = 28;
        public const short SALARY_COMPONENT_MAST = 29;
        public const short DS_MAST = 30;
        public const short MS_MAST = 31;
        public const short SCHEME_MAST = 32;
        public const short EXECUTIVE_MAST = 33;
        public const short CONT_GRP_MAST = 34;
        public const short CONTACT_MAST = 36;

        /// <summary>
        /// A second band of master types starts at 51. Up to CITY_MAST (57) these equal the H1
        /// codes of the same masters, but from 58 they part: REGION_MAST is 58 while H1_REGION_MAST
        /// is 61.
        /// </summary>
        public const short VCH_SERIES_GRP_MAST = 51;
        public const short BILL_REFGRP_MAST = 52;
        public const short BATCH_REFGRP_MAST = 53;
        public const short ORDER_REFGRP_MAST = 54;
        public const short COUNTRY_MAST = 55;
        public const short STATE_MAST = 56;
        public const short CITY_MAST = 57;
        public const short REGION_MAST = 58;
        public const short AREA_MAST = 59;
        public const short CONT_DEPT_MAST = 60;
        public const short CRM_SOURCE_MAST = 61;
        public const short CALL_CLOSE_SUB_STATUS_MAST = 62;
        public const short NEXT_ACTION_MAST = 63;
        public const short SALUTATION_MAST = 64;
        public const short CALL_OPEN_SUB_STATUS_MAST = 65;
        public const short CALL_CATEGORY_ENQUIRY_MAST = 66;
        public const short CALL_CATEGORY_SUPPORT_MAST = 67;
        public const short TRADE_MAST = 68;
        public const short ITEM_CATEGORY_MAST = 69;
        public const short ACC_CATEGORY_MAST = 70;
        public const short USER_MAST = 71;

        /// <summary>
        /// Shares the value 7 with CUR_MAST, so a switch over master types would treat it as
        /// CUR_MAST.
        /// </summary>
        public const short UC_BRANCH_INFO = 7;

        /// <summary>
        /// These are short like the master codes, while the two OTHERS codes below are int and lie
        /// in a different range (312 and 313).
        /// </summary>
        public const short FAQ_GRP_ENQUIRY_MAST = 102;
        public const short FAQ_GRP_SUPPORT_MAST = 103;

        public const int FAQ_GRP_ENQUIRY_OTHERS = 312;
        public const int FAQ_GRP_SUPPORT_OTHERS = 313;

        /// <summary>
        /// Base codes that step by 50, from 201 to 451. They do not line up with the H1_OF1 codes:
        /// OF1_MC_MAST and H1_OF1_ITEMMAST are both 301.
        /// </summary>
        public const short OF1_ITEM_MAST = 201;
        public const short OF1_ACC_MAST = 251;
        public const short OF1_MC_MAST = 301;
        public const short OF1_EMP_MAST = 351;
        public const short OF1_CONTACT_MAST = 401;
        public const short OF1_CC_MAST = 451;

        /// <summary>
        /// Success is 0, so a status that was never set reads as success.
        /// </summary>
        public const short CLOSE_SUB_STATUS_TYPE_SUCCESS = 0;
        public const short CLOSE_SUB_STATUS_TYPE_FAIL = 1;


        public const int BILL_REFGRP_NAME_LEN = 10;
        public const int GRP_NAME_LEN = 40;
        public const int SHORTMAST_NAME_LEN = 30;

        /// <summary>
        /// Dealer types start at 0 for unregistered, so an int that was never set reads as
        /// unregistered.
        /// </summary>
        public const int GST_TYPE_OF_DEALER_UNREG = 0;
        public const int GST_TYPE_OF_DEALER_REG = 1;
        public const int GST_TYPE_OF_DEALER_COMPOSITION = 2;
        public const int GST_TYPE_OF_DEALER_UIN_USER = 3;
        public const int GST_TYPE_OF_DEALER_OVERSEAS_TOURIST = 4;
        public const int GST_TYPE_OF_DEALER_GOVERNMENT_BODY = 5;

        public const int TAX_TYPE_TDS = 1;
        public const int TAX_TYPE_TCS = 2;
        public const int TAX_TYPE_TDS_SALARY = 3;
        /// <summary>
        /// First of the config record IDs, which run from 1001; the block at the end reuses 1007
        /// and 1008.
        /// </summary>
        public const int LICENSEDET_ID = 1001;

        //Ledger Types
        public const int LEDGER_TYPE_GENERAL = 0;
        public const int LEDGER_TYPE_SUB = 1;

        /// <summary>
        /// 0 means not required; 1 and 2 choose between the item master and the voucher.
        /// </summary>
        public const int SPECIFY_NOT_REQD = 0;
        public const int SPECIFY_IN_ITEMMAST = 1;
        public const int SPECIFY_IN_VOUCHER = 2;

        /// <summary>
        /// H1 codes for single masters run from 1 to 29 in their own order, not the order of the
        /// MAST codes: H1_ITEM is 3, while ITEM_MAST is 6.
        /// </summary>
        public const int H1_ACC = 1;
        public const int H1_AGRP = 2;
        public const int H1_ITEM = 3;
        public const int H1_IGRP = 4;
        public const int H1_CC = 5;
        public const int H1_CCGRP = 6;
        public const int H1_UNIT = 7;
        public const int H1_CUR = 8;
        public const int H1_BS = 9;
        public const int H1_MC = 10;
        public const int H1_FORM = 11;
        public const int H1_ST = 12;
        public const int H1_PT = 13;
        public const int H1_MCGRP = 14;
        public const int H1_BROKER = 15;
        public const int H1_BOM = 16;
        public const int H1_AUTHOR = 17;
        public const int H1_SERIES = 18;
        public const int H1_TDS = 19;
        public const int H1_PARTYMAST = 20;
        public const int H1_EMP_GRP = 21;
        public const int H1_EMPLOYEE = 22;
        public const int H1_SAL_COMP = 23;

        public const int H1_DS = 24;
        public const int H1_MS = 25;

        public const int H1_CONTACT = 26;
        public const int H1_CONT_GRP = 27;
        public const int H1_EXECUTIVE = 28;

        public const int H1_SCHEME = 29;

        public const int H1_VCH_SERIES_GRP = 51;
        public const int H1_BILL_REFGRP = 52;
        public const int H1_BATCH_REFGRP = 53;
        public const int H1_ORDER_REFGRP = 54;
        public const int H1_COUNTRY_MAST = 55;
        public const int H1_STATE_MAST = 56;
        public const int H1_CITY_MAST = 57;
        public const int H1_MAST_SERIES_GRP = 58;
        public const int H1_BRANCH_MAST = 59;
        public const int H1_TAX_CATEGORY_MAST = 60;
        public const int H1_REGION_MAST = 61;
        public const int H1_AREA_MAST = 62;
        public const int H1_CONT_DEPT_MAST = 63;
        public const int H1_SOURCE_MAST = 64;
        public const int H1_CLOSE_CALL_SUB_STATUS = 65;
        public const int H1_NEXT_ACTION = 66;
        public const int H1_SALUTATION_MAST = 67;
        public const int H1_OPEN_CALL_SUB_STATUS = 68;
        public const int H1_ENQUIRY_CALL_CATEGORY = 69;
        public const int H1_SUPPORT_CALL_CATEGORY = 70;
        public const int H1_SUPPORT_FAQ_GRP = 71;
        public const int H1_ENQUIRY_FAQ_GRP = 72;
        public const int H1_TRADE_MAST = 73;
        public const int H1_ITEM_CATEGORY_MAST = 74;
        public const int H1_ACC_CATEGORY_MAST = 75;
        /// <summary>
        /// These name-aspect codes sit inside the H1 list but reuse 1 to 3, the same numbers as
        /// H1_ACC, H1_AGRP and H1_ITEM.
        /// </summary>
        public const int NA_NAME = 1;
        public const int NA_ALIAS = 2;
        public const int NA_MULTIPLE_ALIAS = 3;

        /// <summary>
        /// From 101 the H1 codes name kinds of account, such as cash and bank, party, sale and
        /// purchase, rather than single masters.
        /// </summary>
        public const int H1_CASHBANK = 101;
        public const int H1_NOCASHBANK = 102;
        public const int H1_PARTY = 103;
        public const int H1_PARTYCASHBANK = 104;
        public const int H1_SALE = 105;
        public const int H1_PURC = 106;
        public const int H1_JRNL = 107;
        public const int H1_BANK = 108;
        public const int H1_DUTIES_TAXES = 109;
        public const int H1_STOCK = 110;

        public const int H1_PARTYLOAN = 111; //LIABILITY CONTROL + LOAN

        /// <summary>
        /// Codes 151 to 154 split sale and purchase types by VAT and GST.
        /// </summary>
        public const int H1_ST_VAT = 151;
        public const int H1_ST_GST = 152;
        public const int H1_PT_VAT = 153;
        public const int H1_PT_GST = 154;

        //Account Control - Occurance Matrix
        public const int H1_AG_NOPLRS = 201;
        public const int H1_AG_NOPLR = 202;
        public const int H1_AG_PARTY = 203;
        public const int H1_AG_PARTYLOAN = 204;
        public const int H1_AG_PARTYCASHBANK = 205;
        public const int H1_AG_PARTYBANK_OD = 206;

        //Item Control - Occurance Matrix
        public const int H1_ITEM_STOCK = 251;
        public const int H1_ITEM_NOSTOCK = 252;

        //Executive Control - Occurance Matrix
        public const int H1_EXECUTIVE_SUPPORT = 261;
        public const int H1_EXECUTIVE_ENQUIRY = 262;

        //My Fields Control Value
        public const int H1_OF1_ITEMMAST = 301;
        /// <summary>
        /// These step by 50 only up to 451 and then jump to 551; H1_DS_SINGLE and H1_MS_SINGLE, at
        /// 501 and 502, sit in that gap.
        /// </summary>
        public const int H1_OF1_ACCMAST = 351;
        public const int H1_OF1_MCMAST = 401;
        public const int H1_OF1_EMPMAST = 451;
        public const int H1_OF1_CONMAST = 551;
        public const int H1_OF1_CCMAST = 601;
        public const int H1_DS_SINGLE = 501;
        public const int H1_MS_SINGLE = 502;

        /// <summary>
        /// SUBTRACT is 0, so an operation code that was never set reads as subtract, not add.
        /// </summary>
        public const int SUBTRACT = 0;
        public const int ADD = 1;
        public const int MODIFY = 2;

        /// <summary>
        /// Fixed account codes; there is no constant for 2 or 3.
        /// </summary>
        public const int ACC_CASH = 1;
        public const int ACC_SALE = 4;
        public const int ACC_PURC = 5;

        public const int METHOD_NEWREF = 1;
        public const int METHOD_ADJUSTMENT = 2;


        //Item serial no.

        public const int ITEM_SRNO_AUTO_NUM_COMPONENT_ITEM_ALIAS = 1;
        /// <summary>
        /// Serial-number components 1 to 6 match the batch components below by name and number, but
        /// from 7 they differ: 7 is AUTO_NUM here but CUSTOM for batches, and IGRP_ALIAS is 9 here
        /// but 8 there.
        /// </summary>
        public const int ITEM_SRNO_AUTO_NUM_COMPONENT_MC_ALIAS = 2;
        public const int ITEM_SRNO_AUTO_NUM_COMPONENT_PARTY_ALIAS = 3;
        public const int ITEM_SRNO_AUTO_NUM_COMPONENT_DAY = 4;
        public const int ITEM_SRNO_AUTO_NUM_COMPONENT_MONTH = 5;
        public const int ITEM_SRNO_AUTO_NUM_COMPONENT_YEAR = 6;
        public const int ITEM_SRNO_AUTO_NUM_COMPONENT_AUTO_NUM = 7;
        public const int ITEM_SRNO_AUTO_NUM_COMPONENT_CUSTOM = 8;
        public const int ITEM_SRNO_AUTO_NUM_COMPONENT_IGRP_ALIAS = 9;

        //Item Batch serial no.

        public const int ITEM_BATCH_AUTO_NUM_COMPONENT_ITEM_ALIAS = 1;
        /// <summary>
        /// Batch components add the PGRP alias, list price, main-unit quantity and voucher number
        /// as 9 to 12, and have no AUTO_NUM component.
        /// </summary>
        public const int ITEM_BATCH_AUTO_NUM_COMPONENT_MC_ALIAS = 2;
        public const int ITEM_BATCH_AUTO_NUM_COMPONENT_PARTY_ALIAS = 3;
        public const int ITEM_BATCH_AUTO_NUM_COMPONENT_DAY = 4;
        public const int ITEM_BATCH_AUTO_NUM_COMPONENT_MONTH = 5;
        public const int ITEM_BATCH_AUTO_NUM_COMPONENT_YEAR = 6;
        public const int ITEM_BATCH_AUTO_NUM_COMPONENT_CUSTOM = 7;
        public const int ITEM_BATCH_AUTO_NUM_COMPONENT_IGRP_ALIAS = 8;
        public const int ITEM_BATCH_AUTO_NUM_COMPONENT_PGRP_ALIAS = 9;
        public const int ITEM_BATCH_AUTO_NUM_COMPONENT_LIST_PRICE = 10;
        public const int ITEM_BATCH_AUTO_NUM_COMPONENT_QTY_MAIN_UNIT = 11;
        public const int ITEM_BATCH_AUTO_NUM_COMPONENT_VCH_NUM = 12;


        public const int ITEM_SRNO_STRUCT_COMP_PAD_LEFT = 1;
        public const int ITEM_SRNO_STRUCT_COMP_PAD_RIGHT = 2;

        public const int CONFIG_VCH_SERIES_SYNC = 180;
        /// <summary>
        /// Shares 201 with OF1_ITEM_MAST and H1_AG_NOPLRS, so its meaning depends on which field
        /// holds it.
        /// </summary>
        public const int MC_MAIN_STORE = 201;

        public const int ALT_PER_MAIN = 1; //Alt = Altenate 1Unit = 5Main
        public const int MAIN_PER_ALT = 2; //Main = Main 1Unit = 5Alt


        /// <summary>
        /// Record IDs continue on from LICENSEDET_ID (1001) up to 1008.
        /// </summary>
        public const int REPOPTION_ID = 1002;
        public const int VCHEXTRAINFO_ID = 1003;
        public const int STDDOCCONFIG_ID = 1004;
        public const int PAGESETTINGS_ID = 1005;
        public const int ITEMGSTDET_ID = 1006;
        public const int USERPROFILE_ID = 1007;
        public const int USERPROFILE1_ID = 1008;



        /// <summary>
        /// MOBILE_USER is 0, so a user kind that was never set reads as mobile.
        /// </summary>
        public const int MOBILE_USER = 0;
        public const int CLOUD_SYNC_USER = 1;

        public const int SBT_DONE = 3;


        /// <summary>
        /// Ordered 1 to 3 as keepmum, warn and stop; 0 names none of them.
        /// </summary>
        public const int WARNING_KEEPMUM = 1;
        public const int WARNING_WARNONLY = 2;
        public const int WARNING_STOP = 3;

        /// <summary>
        /// 1007 and 1008 are also the values of USERPROFILE_ID and USERPROFILE1_ID, and
        /// STD_DOC_CONFIG_ID differs from STDDOCCONFIG_ID (1004), so a bare number cannot tell
        /// these apart.
        /// </summary>
        public const int COPY_TITLE_CONFIG_ID = 1007;
        public const int STD_DOC_CONFIG_ID = 1008;
        public const int FA_VCH_STD_CONFIG_ID = 1009;
    }
}
