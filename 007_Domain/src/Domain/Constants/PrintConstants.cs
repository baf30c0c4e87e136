namespace Domain.Constants;

/// <summary>
/// Printer command codes, character widths, print ids and PDF font sizes; PDF sizes are doubles in
/// points.
/// </summary>
public static class PrintConstants
{
    #region Printer Types

    public const int PT_DOS = 1;
    public const int PT_WIN = 2;

    #endregion

    #region Max Chars

    /// <summary>
    /// Each line limit is one less than the width it is for, such as 79 for normal text on 80
    /// columns and 131 on 132 columns.
    /// </summary>
    public const int MAXCHAR_NORMAL_80 = 79;
    public const int MAXCHAR_CPI12_80 = 94;
    public const int MAXCHAR_COND_80 = 134;
    public const int MAXCHAR_FONT18_80 = 53;
    public const int MAXCHAR_FONT15_80 = 63;

    public const int MAXCHAR_NORMAL_132 = 131;
    public const int MAXCHAR_CPI12_132 = 156;
    public const int MAXCHAR_COND_132 = 232;
    public const int MAXCHAR_FONT18_132 = 88;
    public const int MAXCHAR_FONT15_132 = 108;

    #endregion

    #region Print Types

    public const int PT_80COL = 1;
    public const int PT_132COL = 2;

    #endregion

    #region Print Styles

    /// <summary>
    /// Command codes sent to the printer; the numbering skips 38 to 40 and 45 to 50.
    /// </summary>
    public const int PS_CPI10 = 1;
    public const int PS_CPI12 = 2;
    public const int PS_FF = 3;
    public const int PS_COND = 4;
    public const int PS_NOCOND = 5;
    public const int PS_DW = 6;
    public const int PS_NODW = 7;
    public const int PS_BOLD = 8;
    public const int PS_NOBOLD = 9;
    public const int PS_DS = 10;
    public const int PS_NODS = 11;
    public const int PS_UL = 12;
    public const int PS_NOUL = 13;
    public const int PS_PAGELEN11 = 14;
    public const int PS_PAGELEN12 = 15;
    public const int PS_INIT = 16;
    public const int PS_ITALIC = 17;
    public const int PS_NOITALIC = 18;
    public const int PS_FONT_ON = 19;
    public const int PS_FONT_OFF = 20;
    public const int PS_COLOR_ON = 21;
    public const int PS_COLOR_OFF = 22;
    public const int PS_IMAGE = 23;
    public const int PS_FONT18 = 24;
    public const int PS_PAPER_CUT_FULL = 25;
    public const int PS_PAPER_CUT_SEMI = 26;
    public const int PS_OPEN_CASH_DRAWER = 27;
    public const int PS_COMMAND1 = 28;
    public const int PS_COMMAND2 = 29;
    public const int PS_COMMAND3 = 30;
    public const int PS_FONT18_OFF = 31;
    /// <summary>
    /// PS_CUSTOM and PS_ULT are both 32, so a switch on these codes cannot have a case for each of
    /// them.
    /// </summary>
    public const int PS_CUSTOM = 32;
    public const int PS_ULT = 32;
    public const int PS_NOULT = 33;
    public const int PS_DATA_FONT_ON = 34;
    public const int PS_DATA_FONT_OFF = 35;
    public const int PS_FONT15 = 36;
    public const int PS_FONT15_OFF = 37;
    public const int PS_LF = 41;
    public const int PS_LFH = 42;
    public const int PS_LL = 43;
    public const int PS_LFQ = 44;
    public const int PS_ST = 51;
    public const int PS_NOST = 52;
    public const int PS_BARCODE_ON = 53;
    public const int PS_BARCODE_OFF = 54;
    public const int PS_PRINT_IF_ANY = 55;
    public const int PS_QRCODE = 56;

    #endregion Print Styles

    /// <summary>
    /// Cell and data type codes from 0 to 11; CPI_NORMAL_FONT is also 10, which is the same value
    /// as PURPLE_BACKCOLOR.
    /// </summary>
    public const int PLAIN_TEXT = 0;
    public const int INTEGER_TYPE = 1;
    public const int LIST_DATA = 2;
    public const int CHARACTER_DATA = 3;
    public const int DATE_DATA = 4;
    public const int CHARACTER_INTEGER = 5;
    public const int HEADING_TEXT = 6;
    public const int BLACK_FORECOLOR = 7;
    public const int BLUE_FORECOLOR = 8;
    public const int YELLOW_BACKCOLOR = 9;
    public const int PURPLE_BACKCOLOR = 10;
    public const int BLANK_DATA = 11;
    public const int CPI_NORMAL_FONT = 10;
    /// <summary>
    /// Configured is 1 and automatic is 0.
    /// </summary>
    public const int ITEM_BODY_CONFIGURED = 1;
    public const int ITEM_BODY_AUTOMATIC = 0;
    public const int LOGO_SUPERIMPOSE = 0;
    public const int LOGO_SPACE = 1;
    public const int TOP_LEFT = 1;
    public const int TOP_RIGHT = 2;
    public const int TOP_CENTRE = 3;


    /// <summary>
    /// Print ids for voucher types; 13 to 20 are not used here and the account vouchers start at
    /// 21.
    /// </summary>
    public const int PRID_SALE_INVOICE = 1;
    public const int PRID_PURCHASE_INVOICE = 2;
    public const int PRID_INVVCH = 3;
    public const int PRID_SALERET_INVOICE = 4;
    public const int PRID_PURCRET_INVOICE = 5;
    public const int PRID_PURCHASE_QUOTATION = 6;
    public const int PRID_SALE_QUOTATION = 7;
    public const int PRID_PURCHASE_ORDER = 8;
    public const int PRID_SALES_ORDER = 9;
    public const int PRID_MI_MEMO = 10;
    public const int PRID_MR_MEMO = 11;
    public const int PRID_ST_MEMO = 12;
    /// <summary>
    /// Same values as PRID_SALE_QUOTATION and PRID_SALES_ORDER.
    /// </summary>
    public const int SALE_QUOTATION = 7;
    public const int SALE_ORDER = 9;
    public const int GST_BASIS_BILLING_DET = 1;
    public const int GST_TYPE_OF_DEALER_UNREG = 0;
    public const int TRAN_TYPE_MI_MR_SALE_PURC = 3;
    public const int TRAN_TYPE_MI_MR_SR_PR = 4;
    public const int TRAN_TYPE_MI_MR_JOB_WORK_IN_HOUSE = 7;
    public const int TRAN_TYPE_MI_MR_JOB_WORK_OUT_HOUSE = 8;
    /// <summary>
    /// The values here are 0, 2, 3, 4, 7 and 8, so they are not in sequence.
    /// </summary>
    public const int TRAN_TYPE_MI_MR_CONSUMED = 2;
    public const int TRAN_TYPE_MI_MR_DEFAULT = 0;
    public const int STOCK_JOURNAL = 15;
    public const int PRODUCTION = 16;
    public const int UNASSEMBLE = 17;
    public const int TO_BE_APPROVED = 2;
    public const int PRID_RECEIPT = 21;
    public const int PRID_PAYMENT = 22;
    public const int PRID_DR_NOTE = 23;
    public const int PRID_CR_NOTE = 24;
    public const int PRID_CRM_CALL_RCPT = 25;
    /// <summary>
    /// Field widths in characters used when laying out voucher prints.
    /// </summary>
    public const int VCHNO_LEN = 20;
    public const int VCHOF_LEN = 30;
    public const int OF_LEN = 30;
    public const int ACC_NAME_LEN = 60;
    public const int ADD_LEN = 60;
    public const int NARRATION_LEN = 70;
    public const int PRINT_USE_SEP_LINE_FOR_SRNO = 1;
    public const int PRINT_CONCATE_ALL_SRNO = 2;
    public const int NEPALI_DATE = 2;
    public const int JOURNAL = 8;
    public const int RECEIPT = 9;
    public const int PAYMENT = 10;
    /// <summary>
    /// All vouchers printing option
    /// </summary>
    /// <remarks>Used to print salesmen and firm details.</remarks>
    public const int PRID_FAVCH_ALL = 31;

    // Item table font size
    public const double PDF_FONT_SIZE_ITEM_TABLE = 7.25;

    // Billwise/Statutory (BS) lines font size - taxability section
    public const double PDF_FONT_SIZE_BS_LINES = 7.75;
    
    // Totals lines font size
    public const double PDF_FONT_SIZE_TOTALS_LINES = 7.75;
    
    // Footer lines font size
    public const double PDF_FONT_SIZE_FOOTER_LINES = 7.75;

    // Column header + footer caption/values so caption + "No." + qty stay on one line (PdfInvoiceGenerator uses one smaller size)
    public const double PDF_FONT_SIZE_COLUMN_HEADER = 7.75;

    /// <summary>
    /// Used for the CESS_ONLY column header, 1.75 points smaller than the usual 7.75.
    /// </summary>
    public const double PDF_FONT_SIZE_COLUMN_HEADER_CESS_ONLY = 6;

    /// <summary>
    /// Extra Td padding before justified right on the last footer column (values + Right header), CESS_ONLY only.
    /// Keeps the last column off the right page edge (waterfall is clamped to pageWidth - right margin).
    /// </summary>
    public const double PDF_CESS_ONLY_LAST_COL_EXTRA_RIGHT_PAD_PT = 5;

    // 3-inch (80mm / POS 31) thermal paper print font sizes - larger for readability
    public const double PDF_3INCH_FONT_SIZE_HEADER = 7.5;           // Company name, voucher type, header fields
    /// <summary>
    /// The body text on 3-inch paper is 1 point smaller than the header and footer text at 7.5.
    /// </summary>
    public const double PDF_3INCH_FONT_SIZE_BODY = 6.5;             // Item table body rows
    public const double PDF_3INCH_FONT_SIZE_BS_LINES = 7.5;         // BS lines (GST details)
    public const double PDF_3INCH_FONT_SIZE_TOTALS = 7.0;           // Totals section
    public const double PDF_3INCH_FONT_SIZE_FOOTER = 7.5;           // Footer lines
    public const double PDF_3INCH_FONT_SIZE_COMPANY_NAME = 10.5;    // Company name (largest on 3-inch)
    public const double PDF_3INCH_FONT_SIZE_AMOUNT_IN_WORDS = 7.5;  // Amount in words

    // Stock Journal general narration (Id 212) / consumption note (Id 213) labels - Portrait print style (Datum)
    public const double PDF_STKJRNL_GEN_LABEL_FONT_SIZE = 11;  // Font size for 'Gen Narration:' and 'Consumption Note:'
    /// <summary>
    /// Both labels use 11 points, the same as the general narration label above.
    /// </summary>
    public const double PDF_STKJRNL_CON_LABEL_FONT_SIZE = 11;  // Font size for 'Gen Narration:' and 'Consumption Note:'

    // 4-inch (101mm / POS 41) thermal paper print font sizes
    public const double PDF_4INCH_FONT_SIZE_HEADER = 8.5;           // Company name, voucher type, header fields
    /// <summary>
    /// The 4-inch body size is 6.5 points, the same as on 3-inch paper; only the header, totals and
    /// footer sizes grow.
    /// </summary>
    public const double PDF_4INCH_FONT_SIZE_BODY = 6.5;             // Item table body rows
    public const double PDF_4INCH_FONT_SIZE_BS_LINES = 7.5;         // BS lines (GST details)
    public const double PDF_4INCH_FONT_SIZE_TOTALS = 7.5;           // Totals section
    public const double PDF_4INCH_FONT_SIZE_FOOTER = 8.5;           // Footer lines
    public const double PDF_4INCH_FONT_SIZE_COMPANY_NAME = 10.5;    // Company name
    public const double PDF_4INCH_FONT_SIZE_AMOUNT_IN_WORDS = 7.5;  // Amount in words
    // 4inch PRIMARY size sales invoice: print font so that one invoice fits on one 4inch slip (lines per page).
    // Lower numbers = more characters/row = fewer lines. Only applies when WIP is 4inch and Size is PRIMARY.
    public const double PDF_4INCH_FONT_SIZE_HEADER_PRIMARY = 10;   // Voucher type+No band, fields
    /// <summary>
    /// The PRIMARY sizes replace the header and body sizes above only in that one case; 10 and 8
    /// are bigger than the usual 8.5 and 6.5.
    /// </summary>
    public const double PDF_4INCH_FONT_SIZE_BODY_PRIMARY = 8;     // Item table rows and hierarchy lines
    /// <summary>
    /// SDB 4inch only: body/hierarchy font when DataProvider.f4inchPrintSDB is true. Lower = more chars per line in Print().
    /// </summary>
    public const double PDF_FONT_SIZE_ITEM_TABLE_DENSE = 6.3;

    // A5 landscape (Indian GST style) print font sizes — tiny horizontal A5 uses far smaller type in PdfInvoiceGenerator
    public const double PDF_A5_BODY_ITEM_FONT_SIZE = 7.5;    // Item table rows
    /// <summary>
    /// On A5 the body, BS, totals and footer text all use 7.5 points; only the header parts differ.
    /// </summary>
    public const double PDF_A5_BS_LINE_FONT_SIZE = 7.5;      // BS lines - HSN/GST taxability section
    public const double PDF_A5_TOTALS_FONT_SIZE = 7.5;       // Totals section
    public const double PDF_A5_FOOTER_FONT_SIZE = 7.5;       // Footer lines
    public const double PDF_A5_HEADER_FONT_GSTIN = 8.5;      // GSTIN row (prominent)
    public const double PDF_A5_HEADER_FONT_COMPANY = 10;     // Company name (largest header element)
    public const double PDF_A5_HEADER_FONT_ADDRESS = 7.5;    // Address (2 lines)
    public const double PDF_A5_HEADER_FONT_INVOICE = 7.5;    // Invoice No and Date
    /// <summary>
    /// Column headers are the smallest A5 text at 6.5 points, 1 point below the body text.
    /// </summary>
    public const double PDF_A5_HEADER_FONT_COLHEADER = 6.5;  // Column headers
}
