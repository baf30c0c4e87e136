/*
 * Gives each kind of master record a short code and a few other records int IDs from 1001 up; the
 * class is not static, so it can be instantiated, but it only holds constants.
 */
namespace Domain.Constants;

public class MasterConstants
{
    /// <summary>
    /// Codes 1 to 14 run without a gap; after them the values jump to 26, 52, 57 to 69 and 102 to
    /// 103.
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
    
    public const short MAST_SERIES_GRP_MAST = 26;
    public const short BILL_REFGRP_MAST = 52;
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
    public const short FAQ_GRP_ENQUIRY_MAST = 102;
    public const short FAQ_GRP_SUPPORT_MAST = 103;

    /// <summary>
    /// These are int, not short, and start at 1001, above every master code here, so none of them
    /// equals a master code.
    /// </summary>
    public const int LICENSEDET_ID = 1001;
    public const int REPOPTION_ID = 1002;
    public const int VCHEXTRAINFO_ID = 1003;
    public const int STDDOCCONFIG_ID = 1004;
    public const int PAGESETTINGS_ID = 1005;
    public const int ITEMGSTDET_ID = 1006;
}
