/*
 * Holds the integer codes a barcode and label designer uses: barcode and data-source types, paper,
 * unit, orientation and size settings, control kinds, image and value sources, the numbered data
 * fields a control can print, font and text styles, print sources, rotations, and a parallel set
 * prefixed ZALSAZO. Every member is a public const, so C# copies each value into the code that
 * uses it at compile time, and a changed number only takes effect in assemblies that are rebuilt.
 * The codes are plain ints rather than enums, so the compiler will not stop a value from one group
 * being passed where another is expected, and many groups reuse the same small numbers.
 */
using System;

namespace Domain.Constants
{
    /// <summary>
    /// Being static, the class cannot be created or inherited; it only gathers the constants and no
    /// member holds state.
    /// </summary>
    public static class BCConstants
    {
        //BarCode type-small letters
        public const int BC_BUSY_DATA = 1;
        /// <summary>
        /// These two codes are 1 and 2, while the ZALSAZO data-source codes below use 0 for the Excel
        /// sheet and 1 for Busy data, so the two sets cannot be swapped.
        /// </summary>
        public const int BC_EXCEL_DATA = 2;
        //BarCode Type
        //BarCode Data type-capital letters
        public const int BC_SIMPLE = 0;
        /// <summary>
        /// Types 5, 6 and 7 pair an item with a batch, serial number or BCN and sit exactly three
        /// above BC_TYPE_BATCH 2, BC_TYPE_SR_NO 3 and BC_TYPE_BCN 4, but they are separate
        /// constants, so renumbering one does not move its pair.
        /// </summary>
        public const int BC_TYPE_ITEM = 1;
        public const int BC_TYPE_BATCH = 2;
        public const int BC_TYPE_SR_NO = 3;
        public const int BC_TYPE_BCN = 4;
        public const int BC_TYPE_ITEM_BATCH = 5;
        public const int BC_TYPE_ITEM_SR_NO = 6;
        public const int BC_TYPE_ITEM_BCN = 7;
        public const int BC_TYPE_ITEM_PARAM = 8;
        /// <summary>
        /// Composite is 9 here while ZALSAZO_COMPOSITE further down is 1, and BC_SIMPLE and
        /// ZALSAZO_SIMPLE are both 0, so only the simple code means the same in both sets.
        /// </summary>
        public const int BC_TYPE_COMPOSITE = 9;
        public const int BC_TYPE_ITEM_LABEL = 10;
        public const int BC_TYPE_ACC_LABEL = 11;
        public const int BC_TYPE_CONTACT_LABEL = 12;

        //BarCode Data - Excel
        public const int BC_EXCEL_COMPOSITE__STRUCTURE = 0;
        //BarCode Data - Busy
        public const int BC_BUSY_COMPOSITE__STRUCTURE = 1;

        //CONTROL PAPER TYPE
        public const int BC_PAPER_TYPE_CUT_SHEET = 0;
        public const int BC_PAPER_TYPE_CONTINUOUS_ROLL = 1;

        //CONTROL SCALE UNIT
        public const int BC_INCHES = 0;
        /// <summary>
        /// The inch and millimetre codes here are 0 and 1, while ZALSAZO_INCHES and ZALSAZO_MILIMETER use 1
        /// and 2.
        /// </summary>
        public const int BC_MILLIMETER = 1;
        /// <summary>
        /// The number of millimetres in an inch, a double unlike the int unit codes around it:
        /// multiplying converts inches to millimetres and dividing goes back, so a 4-inch label is
        /// 4 × 25.4 = 101.6 mm and 50.8 mm is 2 inches.
        /// </summary>
        public const double BC_SCALE_UNIT_MM = 25.4;

        //CONTROL PAPER ORIENTATION
        public const int BC_LANDSCAPE = 0;
        /// <summary>
        /// In the paper groups the first choice is 0, so an int left at its default reads as cut
        /// sheet, inches, landscape and a custom size without anything being set.
        /// </summary>
        public const int BC_PORTRAIT = 1;

        //CONTROL PAPER SIZE TYPE
        public const int BC_CUSTOM = 0;
        public const int BC_PRE_DEFINED = 1;

        //CONTROL PROPERTIES
        public const int BC_PROP_BARCODE = 0;
        /// <summary>
        /// Control kinds run 0 to 6 without gaps; BC_PROP_BARCODE is 0, so an unassigned int kind
        /// compares equal to a barcode.
        /// </summary>
        public const int BC_PROP_PLAINTEXT = 1;
        public const int BC_PROP_DATAFIELD = 2;
        public const int BC_PROP_IMAGE = 3;
        public const int BC_PROP_PICTURE = 4;
        public const int BC_PROP_ITEM_PICTURE = 5;
        public const int BC_PROP_QRCODE = 6;

        //CONTROL IMAGE TYPE
        public const int BC_ITEM_IMAGE = 0;
        /// <summary>
        /// Image sources 0 to 5 are their own group, so BC_EXCEL_IMAGE 3 has the same number as
        /// BC_PROP_IMAGE but a different meaning.
        /// </summary>
        public const int BC_SERIALNO_IMAGE = 1;
        public const int BC_OTHER_IMAGE = 2;
        public const int BC_EXCEL_IMAGE = 3;
        public const int BC_ACC_IMAGE = 4;
        public const int BC_BCN_IMAGE = 5;

        //CONTROL_VALUE_ITEM_ALIAS
        public const int BC_VALUE_ITEM_NAME = 0;
        /// <summary>
        /// The ten numbered aliases run 7 to 16, so alias n is n + 6; for example
        /// BC_VALUE_ITEM_ALIAS4 is 4 + 6 = 10, while the unnumbered BC_VALUE_ITEM_ALIAS is 1.
        /// </summary>
        public const int BC_VALUE_ITEM_ALIAS = 1;
        public const int BC_VALUE_BATCH_NO = 2;
        public const int BC_VALUE_SR_NO = 3;
        public const int BC_VALUE_PARAM_VALUE = 4;
        public const int BC_VALUE_PARAM_ALIAS = 5;
        public const int BC_VALUE_PARAM_BCN = 6;
        public const int BC_VALUE_ITEM_ALIAS1 = 7;
        public const int BC_VALUE_ITEM_ALIAS2 = 8;
        public const int BC_VALUE_ITEM_ALIAS3 = 9;
        public const int BC_VALUE_ITEM_ALIAS4 = 10;
        public const int BC_VALUE_ITEM_ALIAS5 = 11;
        public const int BC_VALUE_ITEM_ALIAS6 = 12;
        public const int BC_VALUE_ITEM_ALIAS7 = 13;
        public const int BC_VALUE_ITEM_ALIAS8 = 14;
        public const int BC_VALUE_ITEM_ALIAS9 = 15;
        public const int BC_VALUE_ITEM_ALIAS10 = 16;

        //CONTROL DATA FIELD ID
        public const int BC_DF_COMP_HEADER = 0;
        /// <summary>
        /// The data field IDs form one unbroken run from BC_DF_COMP_HEADER 0 to
        /// BC_DF_ITEM_MIN_SALE_PRICE_ALT 175, 176 values in all, and no two share a number; the
        /// next free ID is 176.
        /// </summary>
        public const int BC_DF_ITEM_NAME = 1;
        public const int BC_DF_ITEM_ALIAS = 2;
        public const int BC_DF_ITEM_PRINT_NAME = 3;
        public const int BC_DF_UNIT = 4;
        public const int BC_DF_ALT_UNIT = 5;
        public const int BC_DF_CONVERSION_FACTOR = 6;
        public const int BC_DF_MRP = 7;
        public const int BC_DF_SALES_PRICE = 8;
        public const int BC_DF_TRAN_PRICE = 9;
        public const int BC_DF_BATCH_NO = 10;
        public const int BC_DF_MFG_DATE = 11;
        public const int BC_DF_EXP_DATE = 12;
        public const int BC_DF_BATCH_CON_FACTOR = 13;
        public const int BC_DF_SR_NO = 14;
        public const int BC_DF_SR_NO_ALT_QTY = 15;
        /// <summary>
        /// The ten serial-number descriptions take 16 to 25, so BC_DF_SR_NO_DESCn is n + 15;
        /// BC_DF_SR_NO_DESC10 is 10 + 15 = 25.
        /// </summary>
        public const int BC_DF_SR_NO_DESC1 = 16;
        public const int BC_DF_SR_NO_DESC2 = 17;
        public const int BC_DF_SR_NO_DESC3 = 18;
        public const int BC_DF_SR_NO_DESC4 = 19;
        public const int BC_DF_SR_NO_DESC5 = 20;
        public const int BC_DF_SR_NO_DESC6 = 21;
        public const int BC_DF_SR_NO_DESC7 = 22;
        public const int BC_DF_SR_NO_DESC8 = 23;
        public const int BC_DF_SR_NO_DESC9 = 24;
        public const int BC_DF_SR_NO_DESC10 = 25;
        /// <summary>
        /// Parameters 1 to 3 come in three blocks, name 26 to 28, alias 29 to 31 and value 32 to
        /// 34, so PARAMn, PARAM_ALIASn and PARAMn_VALUE are n + 25, n + 28 and n + 31; parameters 4
        /// and 5 sit at 164 to 169 and do not follow that rule.
        /// </summary>
        public const int BC_DF_PARAM1 = 26;
        public const int BC_DF_PARAM2 = 27;
        public const int BC_DF_PARAM3 = 28;
        public const int BC_DF_PARAM_ALIAS1 = 29;
        public const int BC_DF_PARAM_ALIAS2 = 30;
        public const int BC_DF_PARAM_ALIAS3 = 31;
        public const int BC_DF_PARAM1_VALUE = 32;
        public const int BC_DF_PARAM2_VALUE = 33;
        public const int BC_DF_PARAM3_VALUE = 34;
        public const int BC_DF_PARAM_BCN = 35;
        public const int BC_DF_PARAM_CON_FACTOR = 36;
        public const int BC_DF_RATE_OF_TAX = 37;
        public const int BC_DF_DISCOUNT_PERCENT = 38;
        public const int BC_DF_DISCOUNT_AMT = 39;
        public const int BC_DF_ITEM_ADD_FIELD = 40;
        /// <summary>
        /// Optional fields 1 to 10 use 41 to 50, right after BC_DF_ITEM_ADD_FIELD 40, so
        /// BC_DF_ITEM_OPT_FIELDn is n + 40.
        /// </summary>
        public const int BC_DF_ITEM_OPT_FIELD1 = 41;
        public const int BC_DF_ITEM_OPT_FIELD2 = 42;
        public const int BC_DF_ITEM_OPT_FIELD3 = 43;
        public const int BC_DF_ITEM_OPT_FIELD4 = 44;
        public const int BC_DF_ITEM_OPT_FIELD5 = 45;
        public const int BC_DF_ITEM_OPT_FIELD6 = 46;
        public const int BC_DF_ITEM_OPT_FIELD7 = 47;
        public const int BC_DF_ITEM_OPT_FIELD8 = 48;
        public const int BC_DF_ITEM_OPT_FIELD9 = 49;
        public const int BC_DF_ITEM_OPT_FIELD10 = 50;
        /// <summary>
        /// Item descriptions 1 to 10 use 51 to 60 and 11 to 20 continue at 138 to 147, so n + 50
        /// holds only up to 10; BC_DF_ITEM_DESC11 is 138, while 61 is BC_DF_PARAM_QTY_MAIN.
        /// </summary>
        public const int BC_DF_ITEM_DESC1 = 51;
        public const int BC_DF_ITEM_DESC2 = 52;
        public const int BC_DF_ITEM_DESC3 = 53;
        public const int BC_DF_ITEM_DESC4 = 54;
        public const int BC_DF_ITEM_DESC5 = 55;
        public const int BC_DF_ITEM_DESC6 = 56;
        public const int BC_DF_ITEM_DESC7 = 57;
        public const int BC_DF_ITEM_DESC8 = 58;
        public const int BC_DF_ITEM_DESC9 = 59;
        public const int BC_DF_ITEM_DESC10 = 60;
        public const int BC_DF_PARAM_QTY_MAIN = 61;
        public const int BC_DF_PARAM_QTY_ALT = 62;
        public const int BC_DF_PARTY_NAME = 63;
        public const int BC_DF_PARTY_ALIAS = 64;
        public const int BC_DF_PARTY_PRINT_NAME = 65;
        public const int BC_DF_VCH_NO = 66;
        public const int BC_DF_VCH_DATE = 67;
        public const int BC_DF_PURCHASE_BILL_NO = 68;
        public const int BC_DF_PURCHASE_BILL_DATE = 69;
        public const int BC_DF_IGRP_NAME = 70;
        public const int BC_DF_IGRP_ALIAS = 71;
        public const int BC_DF_STOCK_UPDATION_DATE = 72;
        public const int BC_DF_MAIN_UNIT = 73;
        public const int BC_DF_TRAN_PRICE_MAIN = 74;
        public const int BC_DF_TRAN_PRICE_ALT = 75;
        public const int BC_DF_MC_NAME = 76;
        public const int BC_DF_MC_ALIAS = 77;
        public const int BC_DF_MC_PRINT_NAME = 78;
        public const int BC_DF_ITEM_MAST_DESC1 = 79;
        public const int BC_DF_ITEM_MAST_DESC2 = 80;
        public const int BC_DF_ITEM_MAST_DESC3 = 81;
        public const int BC_DF_ITEM_MAST_DESC4 = 82;
        /// <summary>
        /// The month-year forms of the voucher and purchase bill dates get IDs of their own, 83 and
        /// 84, instead of sharing BC_DF_VCH_DATE 67 and BC_DF_PURCHASE_BILL_DATE 69.
        /// </summary>
        public const int BC_DF_VCH_DATE_MONTH_YEAR = 83;
        public const int BC_DF_PURCHASE_BILL_DATE_MONTH_YEAR = 84;
        public const int BC_DF_VCH_NOTES_LINE1 = 85;
        public const int BC_DF_VCH_NOTES_LINE2 = 86;
        public const int BC_DF_VCH_NOTES_LINE3 = 87;
        public const int BC_DF_VCH_NOTES_LINE4 = 88;
        public const int BC_DF_ITEM_NOTES_LINE1 = 89;
        public const int BC_DF_ITEM_NOTES_LINE2 = 90;
        public const int BC_DF_ITEM_NOTES_LINE3 = 91;
        public const int BC_DF_ITEM_NOTES_LINE4 = 92;
        public const int BC_DF_ACC_NOTES_LINE1 = 93;
        public const int BC_DF_ACC_NOTES_LINE2 = 94;
        public const int BC_DF_ACC_NOTES_LINE3 = 95;
        public const int BC_DF_ACC_NOTES_LINE4 = 96;
        public const int BC_DF_VCH_NOTES_LINE5 = 97;
        public const int BC_DF_VCH_NOTES_LINE6 = 98;
        public const int BC_DF_VCH_NOTES_LINE7 = 99;
        public const int BC_DF_VCH_NOTES_LINE8 = 100;
        public const int BC_DF_VCH_NOTES_LINE9 = 101;
        public const int BC_DF_VCH_NOTES_LINE10 = 102;
        public const int BC_DF_ITEM_NOTES_LINE5 = 103;
        public const int BC_DF_ITEM_NOTES_LINE6 = 104;
        public const int BC_DF_ITEM_NOTES_LINE7 = 105;
        public const int BC_DF_ITEM_NOTES_LINE8 = 106;
        public const int BC_DF_ITEM_NOTES_LINE9 = 107;
        public const int BC_DF_ITEM_NOTES_LINE10 = 108;
        public const int BC_DF_ACC_NOTES_LINE5 = 109;
        public const int BC_DF_ACC_NOTES_LINE6 = 110;
        public const int BC_DF_ACC_NOTES_LINE7 = 111;
        public const int BC_DF_ACC_NOTES_LINE8 = 112;
        public const int BC_DF_ACC_NOTES_LINE9 = 113;
        public const int BC_DF_ACC_NOTES_LINE10 = 114;
        /// <summary>
        /// Manufacture and expiry dates have formatted forms besides the plain ones at 11 and 12:
        /// month-year at 115 and 116, and MM_YYYY and MM_YY at 170 to 173.
        /// </summary>
        public const int BC_DF_MFG_DATE_MONTH_YEAR = 115;
        public const int BC_DF_EXP_DATE_MONTH_YEAR = 116;
        public const int BC_DF_CURRENT_STK_MAIN_UNIT = 117;
        public const int BC_DF_CURRENT_STK_ALT_UNIT = 118;
        public const int BC_DF_SYSTEM_DATE = 119;
        public const int BC_DF_SYSTEM_DATE_MONTH_YEAR = 120;
        public const int BC_DF_TRAN_PRICE_ALT_CUR = 121;
        public const int BC_DF_TRAN_CUR_SYMBOL = 122;
        public const int BC_DF_TRAN_CUR_STRING = 123;
        public const int BC_DF_TRAN_CUR_SUB_STRING = 124;
        public const int BC_DF_TRACKING_NO = 125;
        public const int BC_DF_BATCH_NARRATION = 126;
        public const int BC_DF_ITEM_SR_NO = 127;
        public const int BC_DF_SALE_PRICE_ALT = 128;
        public const int BC_DF_SQL_QUERY_DATE = 129;
        public const int BC_DF_SQL_QUERY_NUM = 130;
        public const int BC_DF_SQL_QUERY_TEXT = 131;

        public const int BC_DF_ITEM_PURCHASE_PRICE = 132;
        public const int BC_DF_ITEM_PURCHASE_ALT_PRICE = 133;
        public const int BC_DF_ITEM_HSN = 134;
        public const int BC_DF_ITEM_SALE_PRICE = 135;
        public const int BC_DF_ITEM_SALE_ALT_PRICE = 136;
        public const int BC_DF_ITEM_SALE_PKG_PRICE = 137;
        public const int BC_DF_ITEM_DESC11 = 138;
        public const int BC_DF_ITEM_DESC12 = 139;
        public const int BC_DF_ITEM_DESC13 = 140;
        public const int BC_DF_ITEM_DESC14 = 141;
        public const int BC_DF_ITEM_DESC15 = 142;
        public const int BC_DF_ITEM_DESC16 = 143;
        public const int BC_DF_ITEM_DESC17 = 144;
        public const int BC_DF_ITEM_DESC18 = 145;
        public const int BC_DF_ITEM_DESC19 = 146;
        public const int BC_DF_ITEM_DESC20 = 147;

        //BCN Latest Sales Price
        public const int BC_DF_BCN_LATEST_SALES_PRICE = 148;

        //ItemShortlist datafields
        public const int BC_DF_COMP_HEADER_SL = 149;
        /// <summary>
        /// Shortlist IDs 149 to 159 repeat fields that already have IDs, BC_DF_COMP_HEADER 0
        /// becomes 149 and BC_DF_ITEM_NAME 1 becomes 150, so code matching only the first ID will
        /// not match its _SL twin.
        /// </summary>
        public const int BC_DF_ITEM_NAME_SL = 150;
        public const int BC_DF_ITEM_ALIAS_SL = 151;
        public const int BC_DF_ITEM_PRINT_NAME_SL = 152;
        public const int BC_DF_ITEM_MAST_DESC1_SL = 153;
        public const int BC_DF_ITEM_MAST_DESC2_SL = 154;
        public const int BC_DF_ITEM_MAST_DESC3_SL = 155;
        public const int BC_DF_ITEM_MAST_DESC4_SL = 156;
        public const int BC_DF_PARTY_NAME_SL = 157;
        public const int BC_DF_PARTY_ALIAS_SL = 158;
        public const int BC_DF_PARTY_PRINT_NAME_SL = 159;
        public const int BC_DF_ITEM_CATEGORY = 160;
        public const int BC_DF_ITEM_CATEGORY_CONTINUOUS = 161;
        public const int BC_DF_PKG_UNIT = 162;
        public const int BC_DF_SALE_PRICE_PKG = 163;
        public const int BC_DF_PARAM4 = 164;
        public const int BC_DF_PARAM5 = 165;
        public const int BC_DF_PARAM_ALIAS4 = 166;
        public const int BC_DF_PARAM_ALIAS5 = 167;
        public const int BC_DF_PARAM4_VALUE = 168;
        public const int BC_DF_PARAM5_VALUE = 169;
        public const int BC_DF_MFG_DATE_MM_YYYY = 170;
        public const int BC_DF_MFG_DATE_MM_YY = 171;
        public const int BC_DF_EXP_DATE_MM_YYYY = 172;
        public const int BC_DF_EXP_DATE_MM_YY = 173;
        public const int BC_DF_ITEM_MIN_SALE_PRICE = 174;
        public const int BC_DF_ITEM_MIN_SALE_PRICE_ALT = 175;

        //CONTROL FONT STYLE
        public const int BC_FONT_STYLE_REGULAR = 0;
        public const int BC_FONT_STYLE_ITALIC = 1;
        public const int BC_FONT_STYLE_BOLD = 2;
        /// <summary>
        /// BC_FONT_STYLE_BOLD_ITALIC, 3, equals ITALIC 1 plus BOLD 2, yet it is declared as a code
        /// of its own.
        /// </summary>
        public const int BC_FONT_STYLE_BOLD_ITALIC = 3;

        //CONTROL TEXT STYLE
        public const int BC_TEXT_STYLE_HORIZONTAL = 0;
        /// <summary>
        /// Text direction takes 0 and 1 and the alignments 3, 4 and 5 under the same heading; no
        /// constant in that run has the value 2.
        /// </summary>
        public const int BC_TEXT_STYLE_VERTICAL = 1;
        public const int BC_ALIGN_TOP = 3;
        public const int BC_ALIGN_BOTTOM = 4;
        public const int BC_ALIGN_MIDDLE = 5;

        //CONTROL PRINT TYPE
        public const int BC_PRINT_BATCH = 1;
        /// <summary>
        /// BC_PRINT_BATCH, BC_PRINT_SR_NO and BC_PRINT_PARAM are 1 to 3, the same numbers as
        /// ZALSAZO_PRINT_BATCH_NO, ZALSAZO_PRINT_SR_NO and ZALSAZO_PRINT_PARAM; only the ZALSAZO
        /// set names 0, as ZALSAZO_PRINT_NONE.
        /// </summary>
        public const int BC_PRINT_SR_NO = 2;
        public const int BC_PRINT_PARAM = 3;

        /// <summary>
        /// Labels can be started from the default screen, a voucher or stock status; the ZALSAZO_ codes
        /// below repeat the same values 1 to 3.
        /// </summary>
        public const int BC_PRINT_LABEL_DEFAULT = 1;
        public const int BC_PRINT_LABEL_FROM_VOUCHER = 2;
        public const int BC_PRINT_LABEL_FROM_STOCKSTATUS = 3;

        /// <summary>
        /// The field and value separators are 249 and 250, one apart and larger than every other
        /// constant in this class, so neither equals any code above.
        /// </summary>
        public const int BC_FLD_SEP = 249;
        public const int BC_VALUE_SEP = 250;

        //BARCODE PAPER ORIENTATION
        public const int BC_DEGREE_0 = 0;
        /// <summary>
        /// The rotation codes count quarter turns rather than degrees: multiplying by 90 gives the
        /// angle, so BC_DEGREE_270 is 3 and 3 × 90 = 270.
        /// </summary>
        public const int BC_DEGREE_90 = 1;
        public const int BC_DEGREE_180 = 2;
        public const int BC_DEGREE_270 = 3;
        /// <summary>
        /// These three print modes sit under the orientation heading but are a separate group
        /// reusing 0 to 2, so BC_PRINT_LABEL 1 equals BC_DEGREE_90.
        /// </summary>
        public const int BC_PRINT_BARCODE = 0;
        public const int BC_PRINT_LABEL = 1;
        public const int BC_CHEQUE_PRINTING = 2;

        public const int ZALSAZO_PRINT_LABEL_DEFAULT = 1;
        public const int ZALSAZO_PRINT_LABEL_FROM_VOUCHER = 2;
        public const int ZALSAZO_PRINT_LABEL_FROM_STOCKSTATUS = 3;
        /// <summary>
        /// Shares the value 2 with ZALSAZO_PRINT_LABEL_FROM_VOUCHER, so it has to be read in its own
        /// context.
        /// </summary>
        public const int ZALSAZO_EXCEL_PATH = 2;

        //ZALSAZO Format Types
        public const int ZALSAZO_ITEM = 1;
        public const int ZALSAZO_DOCUMENT = 2;

        //ZALSAZO Units
        public const int ZALSAZO_INCHES = 1;
        /// <summary>
        /// Adding 1 to BC_INCHES 0 or BC_MILLIMETER 1 gives ZALSAZO_INCHES 1 or ZALSAZO_MILIMETER
        /// 2, so a bare 1 means millimetres in the BC_ set and inches in this one.
        /// </summary>
        public const int ZALSAZO_MILIMETER = 2;

        //ZALSAZO Export Types
        public const int ZALSAZO_EXPORT_BMP = 1;
        public const int ZALSAZO_EXPORT_METAFILE = 2;
        public const int ZALSAZO_EXPORT_JPEG = 3;

        //ZALSAZO CODE TYPE
        public const int ZALSAZO_SIMPLE = 0;
        public const int ZALSAZO_COMPOSITE = 1;

        //ZALSAZO DATA SOURCE TYPE
        public const int ZALSAZO_EXCEL_SHEET = 0;
        /// <summary>
        /// These match BC_EXCEL_COMPOSITE__STRUCTURE 0 and BC_BUSY_COMPOSITE__STRUCTURE 1 above.
        /// </summary>
        public const int ZALSAZO_BUSY_DATA = 1;

        //ZALSAZO COMPOSITE PARAMETER PLACING TYPE
        public const int ZALSAZO_PARAMETER_VALUE = 0;
        /// <summary>
        /// Value and alias are 0 and 1 here but BC_VALUE_PARAM_VALUE 4 and BC_VALUE_PARAM_ALIAS 5
        /// in the value group, so the two are not interchangeable numbers.
        /// </summary>
        public const int ZALSAZO_PARAMETER_ALIAS = 1;

        //ZALSAZO Print Type
        public const int ZALSAZO_PRINT_NONE = 0;
        /// <summary>
        /// ZALSAZO_PRINT_NONE 0 gives this group an explicit empty choice, which is also what an
        /// unset int holds.
        /// </summary>
        public const int ZALSAZO_PRINT_BATCH_NO = 1;
        public const int ZALSAZO_PRINT_SR_NO = 2;
        public const int ZALSAZO_PRINT_PARAM = 3;
    }
}
