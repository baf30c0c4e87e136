/*
 * Holds print, printer, report-total, invoice-option, logo, login, voucher-series and tax-summary
 * settings as plain data carriers with no methods or constructors in these declarations. Values
 * move through the public auto-properties, which start at their type defaults (false, 0 or null)
 * until a caller assigns them. Several names recur across types, such as InvNoSecLogoChk,
 * SpoolFolder, PrintEngineID and the zero-balance flag, but each is stored on its own, and nothing
 * here copies a value from one to another.
 */
using Domain.Entities;
using Domain.Enums;
using System.Collections.Generic;


namespace Domain.DTOs
{
    /// <summary>
    /// Carries one page layout's settings: counts, margins, fonts, colours, captions, QR and
    /// second-language options, plus nested DTOs. The string, array-free reference members and
    /// nested DTOs are null on a new instance until something fills them.
    /// </summary>
    public class PageSettingsDTO
    {
        private int ID;// PageSettings;
        private int SrID;// PageSettings;
        private int PageID;// PageSettings;
        private int NoOfCopies;// PageSettings;
        private int MaxDesignWidth;// PageSettings;
        private bool CutPages;// PageSettings;
        private bool GreyBackColChk;// PageSettings;
        private bool Rel3Chk;// PageSettings;
        private int PaperFormatInt;// PageSettings;
        private bool UseSeperatePaperChk;// PageSettings;
        private int PaperWidth;// PageSettings;
        private int PaperHeight;// PageSettings;
        private int MarginLeft;// PageSettings;
        private int MarginRight;// PageSettings;
        private int MarginTop;// PageSettings;
        private int MarginBottom;// PageSettings;
        private int FileDZoomPercent;// PageSettings;
        private bool ShowFooterOnlyOnLastPageChk;// PageSettings;
        private bool KeepMinRowsChk;// PageSettings;
        private bool BorderOnFirstRowOnlyChk;// PageSettings;
        private bool AllBordersChk;// PageSettings;
        private int MinRowCount;// PageSettings;
        private bool CustomPageOrChk;// PageSettings;
        private bool CustomPageOrAfterRowChk;// PageSettings;
        private bool CustomPageOrAfterClChk;// PageSettings;
        private bool RepeatHeaderAfterPageBrkChk;// PageSettings;
        private bool SameHtForEveryRowChk;// PageSettings;
        private bool RepeatFooterAfterPageBrkChk;// PageSettings;
        private int MarginCaptionWithTopLineHt;// PageSettings;
        private int MinBodyRowHeightPercent;// PageSettings;
        private int MinBodyRowHeightForTallLogoPercent;// PageSettings;
        private int MinFooterRowHeightPercent;// PageSettings;
        private int MinFooterRowHeightForTallLogoPercent;// PageSettings;
        private bool FileDOptionVal;// PageSettings;
        private int NewLogoPosY;// PageSettings;
        private string PageHeaderText;// PageSettings;
        private string PageFooterText;// PageSettings;
        private string CopyCaption1;// PageSettings;
        private string CopyCaption2;// PageSettings;
        private string CopyCaption3;// PageSettings;
        private string CopyCaption4;// PageSettings;
        private string CopyCaption5;// PageSettings;
        private string CopyCaption6;// PageSettings;
        private string FontName;// PageSettings;
        private string FontNameForHeading;// PageSettings;
        private string FontNameForBody;// PageSettings;
        private string FontNameForFooter;// PageSettings;
        private string PrinterName;// PageSettings;
        private string PaperName;// PageSettings;
        private string BackColor;// PageSettings;
        private string BorderColor;// PageSettings;
        private string HeadingColor;// PageSettings;
        private string NegValColor;// PageSettings;
        private string DateFormat;// PageSettings;
        private string NumberFormat;// PageSettings;
        private string DecimalSeparator;// PageSettings;
        private bool RemoveBorderBetweenTwoTranItems;// PageSettings;
        private bool HighlightNegQtyColRowBalByAWP;// PageSettings;
        private bool RemoveFirstRowBorderCompleteChk;// PageSettings;
        private bool RemoveRowBorderBetweenColGrp;// PageSettings;
        private bool ChangeBkGrndColOnEveryRow;// PageSettings;
        private bool DontShowRepeatedCompInfo;// PageSettings;
        private bool InkSaveLogoChk;// PageSettings;
        private bool DisableLogo;// PageSettings;
        private bool PrintLogoFromDb;// PageSettings;
        private bool AllowCustomSize;// PageSettings;
        private bool Show3rdBorderForIGSTDiff;// PageSettings;
        private bool TransprntMREPrint;// PageSettings;
        private bool RemoveVoucherDetailAndNarrRect;// PageSettings;
        private bool CompActOnNewPageChk;// PageSettings;
        private bool ChkNegativeForDrCr;// PageSettings;
        private bool InvNoInSecInv;// PageSettings;
        private bool InvNoSecLogoChk;// PageSettings;
        private bool QRCodeChk;// PageSettings;
        private bool QRCode_InvNO_Chk;// PageSettings;
        private bool QRCode_Amt_Chk;// PageSettings;
        private bool QRCode_InvSeries_Chk;// PageSettings;
        private bool QRCode_Address_Chk;// PageSettings;
        private bool QRCode_InvSl_Chk;// PageSettings;
        private bool QRCode_JurInfo_Chk;// PageSettings;
        private bool QRCode_VouchDate_Chk;// PageSettings;
        private bool QRCode_BankRefNo_Chk;// PageSettings;
        private bool QRCode_Base64Img_Chk;// PageSettings;
        private bool QRCode_BorderChk;// PageSettings;
        private bool QRCode_ModeTypeStd_Chk;// PageSettings;
        private bool QRCode_ShowQuantum_Chk;// PageSettings;
        private bool QRCode_ShowRevChrge_Chk;// PageSettings;
        private bool SelectAllPrinterChk;// PageSettings;
        private int MaxTranItemPerPage;// PageSettings;
        private bool ShowVchSeriesChk;// PageSettings;
        private bool ShowModeName_Receipt_Chk;// PageSettings;
        private bool SelectAllSubLedBeforeReportShowChk;// PageSettings;
        private bool DoNotRepeatNarrWiseSumInRptChk;// PageSettings;
        private bool SubtractNegativeValInReport;// PageSettings;
        private bool Show3DigitsWithSpaceInSerial;// PageSettings;
        private bool AlwaysExcludeAdvAdjTrans;// PageSettings;
        private bool ShowPageNoChk;// PageSettings;
        private bool ShowPrintDateTimeChk;// PageSettings;
        private bool ShowUserNameChk;// PageSettings;
        private bool ShowPartyBalanceChk;// PageSettings;
        private bool ShowCopyCaptionChk;// PageSettings;
        private int MyProperty1;// PageSettings;
        private BodySizeInfoDTO BodySizeInfoDTO;// PageSettings;
        private InvoiceCompInfoDTO InvoiceCompInfoDTO;// PageSettings;
        private LogoInfoDTO LogoInfoDTO;// PageSettings;
        private bool SM_Chk;// PageSettings;
        private bool QR_CHK;// PageSettings;
        private int PermModuleID;// PageSettings;
        private int PrintEngineID;// PageSettings;
        private int PrintModuleID;// PageSettings;
        private string SpoolFolder;// PageSettings;
        private SpoolFileConfigDTO SpoolFileConfigDTO;// PageSettings;
        private bool SkipIdleTimeFromPrintJobs;// PageSettings;
        private PrinterConfigDTO PrinterConfigDTO;// PageSettings;
        private int LineSpanUsing;// PageSettings;
        private int TextColSpan;// PageSettings;
        private int FormatColSpan;// PageSettings;
        private int PrintDebugChk;// PageSettings;
        private bool PrintExBody;// PageSettings;
        private bool PrintExBodyRmk;// PageSettings;
        private bool PrintExBodyUpToLedGrp;// PageSettings;
        private int PrintExBodyUpToLedGrpLvl;// PageSettings;
        private bool AddNewPageEveryTransChk;// PageSettings;
        private string SecondLanguageName;// PageSettings;
        private bool SecondLanguageInHeadingChk;// PageSettings;
        private string SecondLanguageInHeading;// PageSettings;
        private bool DisableSecondLanguageInHeadingChk;// PageSettings;
        private SecondLanguageConfigDTO SecondLanguageConfigDTO;// PageSettings;
        private bool IncludeWeekdayAfterVoucherDate;// PageSettings;
        private PaperFormat CurrentPaperFormat;// PageSettings;
        private PageLogoDataDto PageLogoData;// PageSettings;

        // Members the screens read and write by these names.
        public bool ejectPage { get; set; }
        /// <summary>
        /// Each public member below is independent storage with no backing logic, so setting one
        /// never changes a private field above. A fresh instance reports pageNo 0 and every flag
        /// false.
        /// </summary>
        public bool enableDoubleBody { get; set; }
        public int pageNo { get; set; }
        public bool printZeroBS { get; set; }
        public bool printZeroItems { get; set; }
        /// <summary>
        /// The three line counts are not derived from each other or from the page size, and nothing
        /// here rejects negative values. A caller that needs a page total must add them itself: for
        /// example, 5 header + 40 body + 3 footer lines gives 48.
        /// </summary>
        public int totalBodyLines { get; set; }
        public int totalFooterLines { get; set; }
        public int totalHeaderLines { get; set; }
        public bool useFullBodySpace { get; set; }
        public int winFontType { get; set; }
    }
    /// <summary>
    /// Holds one printer's output options. The public margins below (leftMargin, topMargin) are
    /// separate from the private *InMM margin fields, so a value stored in one is not converted
    /// into or copied to the other.
    /// </summary>
    public class PrinterConfigDTO
    {
        private int ID;// PrinterConfigDTO;
        private string PrinterName;// PrinterConfigDTO;
        private string PrintCom;// PrinterConfigDTO;
        private int RotationAngle;// PrinterConfigDTO;
        private int Zoom;// PrinterConfigDTO;
        private int LineGapForTransItem;// PrinterConfigDTO;
        private int CharsPerLine;// PrinterConfigDTO;
        private double MarginLeftInMM;// PrinterConfigDTO;
        private double MarginRightInMM;// PrinterConfigDTO;
        private double MarginTopInMM;// PrinterConfigDTO;
        private double MarginBottomInMM;// PrinterConfigDTO;
        private bool ShowPrintPreview;// PrinterConfigDTO;
        private string DefaultPrinterType;// PrinterConfigDTO;
        private int SelectedCopyCount;// PrinterConfigDTO;
        private int RegularPrintCount;// PrinterConfigDTO;
        private int ExtendedPrintCount;// PrinterConfigDTO;
        private PaperFormat PaperFormat;// PrinterConfigDTO;

        // Members the screens read and write by these names.
        public bool alwaysCreateSpoolFile { get; set; }
        public string dosDrvName { get; set; }
        public int fileNameBasis { get; set; }
        public string filePath { get; set; }
        public double leftMargin { get; set; }
        /// <summary>
        /// Lines per page and the size multiplier come in two pairs, linesPerPage with
        /// multiplierNormal and linesPerPageLandscape with multiplierLandscape. No member here
        /// picks between them by orientation or paperFormat, so the reader must choose the matching
        /// pair.
        /// </summary>
        public int linesPerPage { get; set; }
        public int linesPerPageLandscape { get; set; }
        public double multiplierLandscape { get; set; }
        public double multiplierNormal { get; set; }
        /// <summary>
        /// Starts at 0 like every int auto-property, so a new instance asks for zero copies until
        /// noOfCopies is set.
        /// </summary>
        public int noOfCopies { get; set; }
        public int pageLen { get; set; }
        /// <summary>
        /// C# is case-sensitive, so this paperFormat property and the private PaperFormat field are
        /// two separate storage slots of the same type. Writing one leaves the other untouched.
        /// </summary>
        public PaperFormat paperFormat { get; set; }
        public int printType { get; set; }
        public double topMargin { get; set; }
        public string winDrvName { get; set; }
        /// <summary>The Printer Commands page's control sequences (field name -> comma-separated byte values); null when the saver does not carry them.</summary>
        public Dictionary<string, string> printerCommands { get; set; }
    }
    /// <summary>
    /// The public payable and receivable arrays are null until assigned. Their lengths are not
    /// fixed or checked, so code reading matching positions across them must confirm both are long
    /// enough.
    /// </summary>
    public class ReceivablesAgeingDTO
    {
        private double[] noOfBillOutstanding;
        private double[] outstanding;

        // Members the screens read and write by these names.
        public double[] payable { get; set; }
        public double[] receivable { get; set; }
    }
    /// <summary>
    /// The public payables and receivables totals are stored apart from the private receivableAmt
    /// and payableAmt fields, and nothing computes one from the other.
    /// </summary>
    public class ReceivablesPayablesDTO
    {
        private double receivableAmt;
        private double noOfBillsReceivable;

        private double payableAmt;
        private double noOfBillsPayable;

        // Members the screens read and write by these names.
        public double payables { get; set; }
        public double receivables { get; set; }
        /// <summary>Part of receivables / payables whose bills are past their due date (bill-by-bill companies).</summary>
        public double overdueReceivables { get; set; }
        /// <summary>
        /// No member ties the overdue figures to the totals, so an overdue amount larger than its
        /// total is not rejected here.
        /// </summary>
        public double overduePayables { get; set; }
    }
    /// <summary>
    /// Keeps second-language options as private flags plus one phrase string.
    /// </summary>
    public class SecondLanguageConfigDTO
    {
        private bool AllowPharseSLConfigChk;// SecondLanguageConfig;
        private string SLPharse;// SecondLanguageConfig;
        private bool LedgerCollnChk;// SecondLanguageConfig;
        private bool ItemDescrChk;// SecondLanguageConfig;
        private bool ShowUnicodeDescrChk;// SecondLanguageConfig;
        private bool ReverseSLTextChk;// SecondLanguageConfig;
        /// <summary>
        /// PageSettingsDTO has a field with the same name; the two are stored separately and are
        /// not kept in step.
        /// </summary>
        private bool InvNoSecLogoChk;// SecondLanguageConfig; 
        private bool ShowU3LogoChk;// SecondLanguageConfig;
    }
    /// <summary>
    /// SpoolFolder and PrintEngineID also exist on PageSettingsDTO, and setting them here does not
    /// change those copies.
    /// </summary>
    public class SpoolFileConfigDTO
    {
        private string GhostscriptPath;// GhostscriptPath;
        private string SpoolFolder;// SpoolFolder;
        private int PrintEngineID;// PrintEngineID;
        private string SpoolFileName;// SpoolFileName;
    }
    public partial class StdConfigDTO
    {
        private string CurrencySymbol;
        private string CurrencySymbolsP;
        private string CurrHashDefinePath;
        /// <summary>
        /// LogoPath is exposed publicly, while the caption, address, phone and other logo text
        /// fields beside it are private.
        /// </summary>
        public string LogoPath { get; set; }
        private string LogoCaption;
        private string LogoAddressHeading;
        private string LogoAddress1;
        private string LogoAddress2;
        private string LogoAddress3;
        private string LogoPh;
        private string LogoFax;
        private string LogoEmail;
        private string LogoWeb;
        private string LogoGSTNo;
        private string LogoWorksAddress;
        private string LogoFirmLabel;
        private string LogoStateName;
        private bool EmbedFont;
        private bool ShowInLetterPaper;
        private bool ShowUnderCondensedModeChk;
        private bool ForceIndentForOneLineTextDescr;
        private string StorageLocationName;
        public bool ShowNarration { get; set; }
        private bool ShowHiddenComp;
        private bool ShowOnlyHiddenComp;
        private bool ShowNormalCompAtFirst;
        private bool ShowCompNameOnBlankChk;
        private bool ForceInitFirstCompNameWithHeading;
        private bool Is3CompChk;
        private bool Is4CompChk;
        private bool ShowCompNameOnEveryInvAfterThisHt;
        private bool RepeatCompHtAfterThisPage;
        private bool RepeatCompHighlightOnPerPageTotal;
        private bool GreyBackColChk;
        private bool MakeHeadingPtsToCaptionCase;
        private int HeadingPts;
        private int CaptionPts;
        private bool InvNoOppToLogoChk;
        private bool InvNoOppToLogoInPrintChk;
        private bool FontDetailForAddressInWePrintCenterChk;
        private bool AddNewPageLostedDtlForPharmaInv;
        private bool SeparateGrpItemSumm;
        private bool AlwaysRepeatHeadingOnEveryPage;
        private bool ShowAuthSignNamesOnEveryPage;
        private int CompNameFontSize;
        private bool forceChgInPrevPage;
        private bool ShowAmtInWords;
        public bool ShowTaxSummary { get; set; }
        private bool ShowHSNSummary;
        private bool ShowBankDetail;
        private bool ShowTermsAndCond;
        private bool ShowDeclaration;
        private bool ShowRoundOff;
        public bool ShowTotalQty { get; set; }
        private bool ShowItemSrNo;
        private bool ShowItemUnit;
        public bool ShowBatchNo { get; set; }
        private bool ShowExpiryDate;
        private bool ShowMRP;
        /// <summary>
        /// This is separate from the private ShowPageNoChk on PageSettingsDTO; a page-number choice
        /// made on one object is not seen by the other.
        /// </summary>
        public bool ShowPageNo { get; set; }
        private bool ShowPrintDateTime;
        private bool ShowReceiverSign;
        private string secondLanguageInHeading;
        private string declarationText;
        private bool disableSecondLanguageInHeadingChk;
        private bool ShowPlaceOfSupply;
        private bool ShowDueDate;
        private bool ShowOrderNo;
        private bool ShowDispatchDetail;
        private bool ShowEWayBillNo;
        private bool ShowPartyPAN;
        private int NoOfDecimalsInQty;
        public bool ShowCompPAN { get; set; }
        private string AmtInWordsPrefix;
        private string AmtInWordsSuffix;
        private bool ShowCompCIN;
        private bool ShowJurisdiction;
        public bool ShowCopyCaption { get; set; }
        private bool ShowSubTotal;
        private bool ShowItemDiscount;
        /// <summary>
        /// Logo size is given in inches as doubles and defaults to 0.0 for both width and height,
        /// so a caller that sizes the logo from these values gets a zero-size area unless they are
        /// set.
        /// </summary>
        public double LogoWidthInInch { get; set; }
        public double LogoHeightInInch { get; set; }
        public bool ShowQRCode { get; set; }
        private bool ShowCompLogo;
        private PageLogoDataDto LogoData;
        private InvoiceCompInfoDTO invoiceCompInfoDto;
        private StdInvOtherInfoDTO stdOtherInvInfoDto;
        private bool showPlainAmtSeperator;
        private bool highlightNetAmtByZoom;
        private bool showNarrInNextPage;

        // Members the screens read and write by these names.
        public string AutoPrintHeading { get; set; }
        public string DocumentName { get; set; }
        public bool Eject { get; set; }
        public string Header { get; set; }
        /// <summary>
        /// InvOtherInfo is null on a new instance and is a different slot from the private
        /// stdOtherInvInfoDto field. Writing a nested flag first, for example
        /// config.InvOtherInfo.PrintGRNo = true, throws NullReferenceException unless an
        /// StdInvOtherInfoDTO has been assigned.
        /// </summary>
        public StdInvOtherInfoDTO InvOtherInfo { get; set; }
        public bool MultiTaxRI { get; set; }
        public bool PrintCancelledImage { get; set; }
        public bool PrintChallanNoCont { get; set; }
        public bool PrintItemsValue { get; set; }
        public bool PrintLandScapeMode { get; set; }
        public bool PrintLogo { get; set; }
        public bool PrintNonImpactBS { get; set; }
        public bool PrintOF { get; set; }
        public bool PrintOrderNoCont { get; set; }
        public bool PrintPartyAadhaarNo { get; set; }
        public bool PrintPartyEMailID { get; set; }
        public bool PrintPartyMobileNo { get; set; }
        public bool PrintPartyPANNO { get; set; }
        public bool PrintPartyStateSep { get; set; }
        public bool PrintQuotationNoCont { get; set; }
        public bool PrintSubLedger { get; set; }
        /// <summary>
        /// The same flag name exists in lower camel case on PageSettingsDTO (printZeroBS). The two
        /// are distinct properties on distinct types, and neither updates the other.
        /// </summary>
        public bool PrintZeroBS { get; set; }
        public string Sign1 { get; set; }
        public bool SkipBSSubTotals { get; set; }
    }
    /// <summary>
    /// Holds per-invoice print options: private b-prefixed show/hide flags, plus the public flags
    /// below that start false.
    /// </summary>
    public class StdInvOtherInfoDTO
    {
         private bool bShowModeName;
    private bool bShowStateName;
    private bool bShowStateCode;
    private bool bShowPartyGSTNO;
    private bool bTransporterDetail;
    private bool bShowContPersonName;
    private bool bShowContPersonDesig;
    private bool bPrintReferences;
    private bool bShowGrNo;
    private bool bShowUserRemark;
    private bool bShowCashCount;
    private bool bShowNoOf;
    private bool bHideVchNo;
    private bool bShowOurVchNo;
    private bool bSalesManBelow;
    private bool bShowVehicalNoBelow;
    private bool bShowRevChrgeBelow;
    private bool bTaxableAmtAsDr;
    private bool bShowPackType;
    private bool bShowDiscDtlBelow;
    private bool bShowNewOrExist;
    private bool bShowPartyGSTNONotReg;
    private bool bUseNarr;
    private bool bShowRefNoPartyRefNo;
    private bool bShowStocktransferCompGSTNO;


        // Members the screens read and write by these names.
        public bool OF0 { get; set; }
        public bool OF1 { get; set; }
        public bool OF10 { get; set; }
        public bool OF11 { get; set; }
        public bool OF12 { get; set; }
        public bool OF13 { get; set; }
        public bool OF14 { get; set; }
        public bool OF15 { get; set; }
        public bool OF16 { get; set; }
        public bool OF17 { get; set; }
        public bool OF18 { get; set; }
        public bool OF19 { get; set; }
        public bool OF2 { get; set; }
        public bool OF3 { get; set; }
        public bool OF4 { get; set; }
        public bool OF5 { get; set; }
        public bool OF6 { get; set; }
        public bool OF7 { get; set; }
        public bool OF8 { get; set; }
        public bool OF9 { get; set; }
        /// <summary>
        /// These five print flags are independent of the private bShowGrNo and bShowVehicalNoBelow
        /// fields above, and setting PrintGRNo or PrintVehicle does not change those fields.
        /// </summary>
        public bool PrintEWayBillNo { get; set; }
        public bool PrintGRNo { get; set; }
        public bool PrintStation { get; set; }
        public bool PrintTransport { get; set; }
        public bool PrintVehicle { get; set; }
    }
    /// <summary>
    /// Describes one item line of a transaction. ItemValue and NetInclusiveValue are stored
    /// figures, not worked out from Qty, Rate, DiscAmt, AddlAmt or LessAmt by anything here.
    /// </summary>
    public class Tran2ItemData
    {
        private int SEDispID;
        /// <summary>
        /// Transaction and item serial numbers use long, while SEDispID uses int, so code copying a
        /// serial into an int field needs an explicit cast.
        /// </summary>
        private long TranSrNo;
        private long ItemSrNo;
        private double Qty;
        private double Rate;
        private double ItemValue;
        private double DiscAmt;
        private double AddlAmt;
        private double LessAmt;
        private double NetInclusiveValue;

        private bool IsServiceItem;
        private bool IsTransparentMRE;
        private bool IsHSNSwitchON;

        private bool HSNSNoSwitch;
        private bool IsFreeItem;
    }
    /// <summary>
    /// Text lengths are ints and heights are in inches as doubles.
    /// </summary>
    public class UdtLogoData
    {
        private string Caption;
        private int LogoLen;
        private int CaptionLen;
        private int AddrHeadingLen;
        private int WorksAddrLen;
        private double LogoHtInInch;
        private double CaptionHtInInch;
    }
    /// <summary>
    /// LoginTime is stored as a string rather than a DateTime, so its format is set by whatever
    /// writes it and is not parsed or checked here.
    /// </summary>
    public class UserLoginDataDTO
    {
        private UserProfileEntity userProfileEntity;
        private string MacAddress;
        private string LoginTime;
        private bool IsSubscribed;
        private bool AreWeInDemo;
        /// <summary>
        /// The schedule list is null until a list is assigned, so adding to it on a new instance
        /// throws.
        /// </summary>
        private List<UserLoginScheduleEntity> userLoginScheduleEntities;
    }
    /// <summary>
    /// Every print master reference is null by default; a series that lacks one of the address or
    /// mode masters simply keeps null in that slot.
    /// </summary>
    public class VchSeriesDto
{
    private long VchSeriesID; //1
    private ControlMasterForVchDto InvAddrPrintMaster; //2
    private ControlMasterForVchDto BillingAddrPrintMaster; //3
    private ControlMasterForVchDto ShippingAddrPrintMaster; //4
    private ControlMasterForVchDto AcModeNamePrintMaster; //5
    private ControlMasterForVchDto PayAddrPrintMaster; //6
    private ControlMasterForVchDto RecdAddrPrintMaster; //7
}

    /// <summary>
    /// Pairs one voucher type id with its list of VchSeriesDto entries. The trailing semicolon
    /// after the closing brace is legal C# and has no effect.
    /// </summary>
    public class VchTypeDto
    {
        private int VchTypeID;
        private List<VchSeriesDto> VchSeriesData;
    };
    /// <summary>
    /// Holds tax totals column by column: each quantity is its own list. Nothing keeps the eight
    /// lists the same length, so code that reads index i across them must check every list's Count.
    /// Its name differs from VchVatSumDto only in letter case, and C# treats the two as separate
    /// types.
    /// </summary>
    public class VchVATSumDTO
    {
        private List<double> taxabaleAmt;
        private List<double> taxAmt;
        private List<double> SGSTTaxAmt;
        private List<double> CGSTTaxAmt;
        private List<double> additionalIGST;
        private List<double> additionalIGSTInfo;
        private List<int> vatID;
        private List<bool> conversionDone;

    }
    /// <summary>
    /// Holds the same tax figures as the list-based DTOs, but as single values for one category.
    /// </summary>
    public class VchVATSumData
    {
        private double taxableAmt;
        private double TaxAmt;
        private double SGSTTaxAmt;
        private double CGSTTaxAmt;
        private double AdditionalIGST;
        private double AdditionalIGSTInfo;
        /// <summary>
        /// The category id is a short here but an int in the list DTOs. Moving an int into it needs
        /// a cast, and unchecked, a value such as 40000 wraps to -25536 because it exceeds the
        /// short maximum of 32767.
        /// </summary>
        private short VATCtgryID;
        private bool VATConvDone;
    }
    /// <summary>
    /// Keeps the same per-category tax lists as VchVATSumDTO, with a List&lt;int&gt; category id
    /// and a List&lt;bool&gt; conversion flag. It adds scalar vehicle-duty figures that apply to
    /// the voucher as a whole, not to one list entry.
    /// </summary>
    public class VchVatSumDto
    {

        private List<double> TaxableAmt;
        private List<double> TaxAmt;
        private List<double> SGSTTaxAmt;
        private List<double> CGSTTaxAmt;
        private List<double> AdditionalIGST;
        private List<double> AdditionalIGSTInfo;

        private List<int> VATCatID;
        private List<bool> VATConvDone;

        /// <summary>
        /// The vehicle-duty value, rate, length and percent are stored independently, and no member
        /// here calculates VehDutyValue from the others.
        /// </summary>
        private double VehDutyValue;
        private double VehDutyRatePerMet;
        private double TotalLength;
        private double VehDutyPercent;
        private int VehRoadWays;
        private bool VehDirn;
    }

}
