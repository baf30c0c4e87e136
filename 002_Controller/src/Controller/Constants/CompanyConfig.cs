using System;

namespace Controller.Constants
{
    /// <summary>
    /// Holds up to four address lines as separate fields; a line that was never assigned stays
    /// null, so read each one with a null check.
    /// </summary>
    public class CompanyAddress
    {
        public string companyAddress1;
        public string companyAddress2;
        public string companyAddress3;
        public string companyAddress4;
    }
    /// <summary>
    /// Process-wide settings for the company that is currently open. Every field is static and
    /// mutable with no locking, so opening another company overwrites these values for every caller
    /// in the process.
    /// </summary>
    public static class CompanyConfig
    {
        public static string companyName;
        public static string companyPrintName;
        public static string companyShortName;
        public static string country;
        public static string state;
        public static string fyBeginningFrom;
        public static string curFY;
        public static string booksCommencingFrom;
        /// <summary>
        /// This is a reference type and starts as null until it is assigned, so code that reads
        /// companyAddress.companyAddress1 before a company is loaded throws.
        /// </summary>
        public static CompanyAddress companyAddress;
        public static string companyITPAN;
        public static string companyWard;
        public static string companyTelNo;
        public static string companyFax;
        public static string companyEMail;
        public static string dateFormat;
        public static string timeFormat;
        public static string decimalChar;
        public static string city;
        /// <summary>
        /// Stored as an int code, and the meaning of each value is not defined in this file.
        /// </summary>
        public static int industryType;
        public static int natureOfWork;
        public static string accountantName;
        public static string accountantEmailID;
        public static string accountantMobile;
        public static string caName;
        public static string caEmailID;
        public static string caMobile;
        public static string compPincode;
        public static string currencySymbol;
        public static string currencySubString;
        public static string currencyFont;
        /// <summary>
        /// Number display is governed by this flag together with
        /// skipCurrencySeparatorInNosFormatting, currencyDecPlaces and decimalChar, so change them
        /// as a set.
        /// </summary>
        public static bool formatForDisplayingNos;
        public static bool skipCurrencySeparatorInNosFormatting;
        public static string dateSeparator;
        public static string currencyString;
        /// <summary>
        /// Decimal places used for amounts. Keep it separate from priceDecPlaces and qtyDecimal,
        /// because each has its own precision.
        /// </summary>
        public static int currencyDecPlaces;
        public static string currencyChr;
        public static int priceDecPlaces;
        /// <summary>
        /// An int code read alongside dateFormat and dateSeparator. Its value mapping is not
        /// defined here.
        /// </summary>
        public static int dateType;

        #region india Specific
        /// <summary>
        /// The SL fields are the company name and address in the second language. Treat them as
        /// meaningful only when enableSecondLanguage is set.
        /// </summary>
        public static string companyNameSL;
        public static string companyPrintNameSL;
        /// <summary>
        /// Also starts as null, like companyAddress, until it is assigned.
        /// </summary>
        public static CompanyAddress companyAddressSL;
        public static string bdepID;
        public static string bdepPwd;
        public static string compGUID;
        /// <summary>
        /// A long counter, unlike the other bdep fields, which are strings or flags.
        /// </summary>
        public static long bdepImageCtr;
        public static string bdepImageLink;
        public static string bdepName;
        public static string bdepWhatsApp;
        public static string bdepMobile;
        public static string bdepEmailID;
        public static bool enableBDEP;
        public static bool enableBDEPMobile;
        public static bool enableBDEPMobileForParty;
        public static bool autoDownloadCSVch;
        public static int ask4DownloadCSVch;
        public static string businessType;
        public static bool enableCloudSync;
        public static bool eventNotification;
        public static string serialNo;
        public static int provider;
        public static string guid;
        public static bool applicableGSTIndia;
        /// <summary>
        /// A DateTime field defaults to DateTime.MinValue until it is set, so compare against it
        /// only after a company has been loaded.
        /// </summary>
        public static DateTime curFYEndDate;

        /// <summary>
        /// The three check-list flags are set independently; nothing in this class keeps the
        /// detailed or display options consistent with MaintainCheckList.
        /// </summary>
        public static bool MaintainCheckList;
        public static bool MaintainDetailedCheckList;
        public static bool ShowCheckListDet;

        /// <summary>
        /// Indicates whether to enable notes manager
        /// </summary>
        public static bool enableNotesManager;
        /// <summary>
        /// Indicates whether Hard Disk is Bind with the software or not
        /// </summary>
        public static bool enableHDDBinding;
        /// <summary>
        /// Indicates that whether to enable voucher audit
        /// </summary>
        public static bool enableVchAudit;

        /// <summary>
        /// Maintains condition to show details of voucher auditing
        /// </summary>
        public static bool showVchAuditDetails;
        /// <summary>
        /// Maintains condition that whether to enable motivational thoughts
        /// </summary>
        public static bool enableMotivationalThoughts;
        /// <summary>
        /// Maintains condition to maintain user and signature images
        /// </summary>
        public static bool maintainUserAndSignImage;

        /// <summary>
        /// to Specify the IntelliSense Type in Software
        /// </summary>
        public static int intelliSenseType;
        /// <summary>
        /// to Specify the Caption For Voucher Type in Software
        /// </summary>
        public static bool specifyCaptionForVchType;
        /// <summary>
        /// to Specify the SMS Default Mode in Software
        /// </summary>
        public static int smsDefaultMode;
        /// <summary>
        /// Indicates not to maintain stock balance till a particular financial year
        /// </summary>
        public static string doNotMaintainStkBal;
        /// <summary>
        /// manages to show newly addded label i.e 'Original As Duplicate' in printing, if enabled,
        /// 'Duplicate' label will be replaced by 'Original As Duplicate'
        /// </summary>
        public static bool showOriginalAsDuplicateCopy;

        /// <summary>
        /// Some of the drop footer in BDEP(Mobile APP) vary with reports like 'Account Group', 'Sales Stock Group', 'Result Intermediate Group'
        /// User can Enable/ Disable this option to see drop footer in APP
        /// </summary>
        public static bool enableEndOfList;

        /// <summary>
        /// Indicates that whether to enable second language
        /// </summary>
        public static bool enableSecondLanguage;

        /// <summary>
        /// Second-language font and layout settings, used together with enableSecondLanguage.
        /// </summary>
        public static string slFontName;
        public static int slBasis;
        public static string slLanguage;
        public static int slFontSize;

        #endregion india Specific

        /// <summary>
        /// The Google Drive flags depend on these two strings, which start as null until they are
        /// configured.
        /// </summary>
        public static bool enableDocSavinginGoogleDrive;
        public static string gmailIDForSavingInGoogleDrive;
        public static string refreshAccessTokenForGoogleDrive;

        public static bool enableTransactionRights;

        public static bool enablePaymentQRCode;
        public static string paymentUPIID;
        public static string paymentUPIName;

        public static int seriesType;

        /// <summary>
        /// The billByBill* fields below refine bill-by-bill handling, and they have no effect on
        /// their own here. Each is independent and none is reset when billByBill changes.
        /// </summary>
        public static bool billByBill;
        public static bool billByBillRefGroup;
        public static string billByBillRefGroupWith;
        public static bool enableFullAdj;
        public static bool showPendRefsTillDate;
        public static bool billByBillRefNarration;
        public static bool billByBillForAllAcc;
        public static bool autoCreatePartyRefInSalesVch;
        public static bool autoCreatePartyRefInPurcVch;
        public static bool creditLimits;
        public static bool targets;
        /// <summary>
        /// Cost-centre options: the carry, non-accounting-voucher and adjustment flags below extend
        /// costCentres.
        /// </summary>
        public static bool costCentres;
        public static bool carryCCBalNonRev;
        public static bool carryCCBalRev;
        public static bool ccInNonAccVch;
        public static bool ccCompAmtAdjustment;
        public static bool maintainCCAccWiseOpBal;
        public static bool allowParentGrpFBT;
        public static bool enableBankReco;
        public static bool enablePDC;
        public static bool postAccSRPR;
        public static bool doubleEntry;
        public static bool showAccCurBal;
        public static bool enableAccMastImage;
        public static string accMastImageFolderPath;
        public static bool enableAccMastImageSaving;
        public static bool enableAccMastNotes;
        public static bool enableAccNotesInDataEntry;
        public static bool enableAccVchImageSaving;
        public static bool enableNotesInAccVch;
        public static bool enableAccMastDocsInGoogleDrive;
        public static bool enableAccVchImgInGoogleDrive;

        /// <summary>
        /// An int mode code whose values are not defined in this file.
        /// </summary>
        public static int updateBalSheetStockOption;

        /// <summary>
        /// Indicates whether to enable ledger reconciliation or not
        /// </summary>
        public static bool enableLedgerReco;

        public static bool enableChequePrinting;
        public static bool accountingInMatIssue;
        public static bool accountingInMatRcpt;
        public static bool accountingInStkTrnsfr;

        #region Brokers
        /// <summary>
        /// Broker and brokerage settings. brokerRepStr and brokerageRepStr start as null until they
        /// are assigned.
        /// </summary>
        public static bool brokers;
        public static bool brokerageLevel;
        public static string brokerRepStr;
        public static string brokerageRepStr;
        public static bool brokerageEnableInSales;
        public static bool brokerageEnableInpurchase;
        public static bool brokerageInPayment;
        public static bool brokerageInReceipt;

        public static bool defaultBrokerageSpecified;
        public static int brokerageMode;
        /// <summary>
        /// A double that is read according to brokerageMode, so the same number can mean different
        /// things depending on that mode.
        /// </summary>
        public static double brokerage;
        public static bool brokerageInVch;

        public static bool postBrokerage;
        #endregion

        public static bool budgets;
        public static bool royality;

        public static bool compDep;

        public static bool multiCurrency;
        /// <summary>
        /// Decimal places for alternate-currency conversion, used when multiCurrency is set.
        /// </summary>
        public static int altCurConDecimal;

        public static bool maintainSubLedger;
        public static bool maintainAccMultipleAlias;
        public static bool diffAddContactInAccMulAlias;
        /// <summary>
        /// Character limits for notes. A zero default would allow no text unless the limit is set
        /// when the company loads.
        /// </summary>
        public static int maxCharForAccMastNotes;
        public static int maxCharForAccVchNotes;
        public static bool maintainAccWiseInterestRate;

        public static string accCategoryCaption;

        public static bool maintainBankInstrumentDet;
        public static bool maintainAccCategory;
        /// <summary>
        /// To Enable No. of column of Print Output Without BLS in Software
        /// </summary>
        public static bool enableUdyamNoWithoutBLS;

        /// <summary>
        /// To Enable No. of column of Print Output With BLS in Software
        /// </summary>
        public static bool enableUdyamNoWithBLS;

        /// <summary>
        /// To Enable No column of Print Output in Software
        /// </summary>
        public static bool enableUdyamNo;

        /// <summary>
        /// Indicates user entered sub postion of Company Udyam No
        /// </summary>
        public static string udyamNo;

        /// <summary>
        /// Indicates user selected value of Company MSME Type
        /// </summary>
        public static int msmeType;

        /// <summary>
        /// Decimal places for quantities, kept apart from altQtyConDecimal, which applies to
        /// alternate-unit conversion.
        /// </summary>
        public static int qtyDecimal;

        #region Invoicing
        public static int pirMode;
        public static int stockValMethod;
        public static int itemwiseDiscDecimal;
        public static int salePurcAccWith;
        #endregion

        #region Production cum Order Processing

        #region portion of Jobwork Details
        /// <summary>
        /// Job-work options. The in-house, out-house and consignment flags are separate fields and
        /// are not derived from enableJobWork.
        /// </summary>
        public static bool enableJobWork;
        /// <summary>
        /// Indicates whether to enable job work Outhouse or not
        /// </summary>
        public static bool enableJobWorkOutHouse;
        /// <summary>
        /// Indicates whether to enable job work inhouse or not
        /// </summary>
        public static bool enableJobWorkInHouse;
        /// <summary>
        /// Indicates whether to Enable Consignment Sales or not
        /// </summary>
        public static bool enableConsignmentSales;
        /// <summary>
        /// Indicates the Level of Consigenment sales like Row, GodownCode, MaterialCentreCode, MaterialCentreName, GodownName
        /// </summary>
        public static int consignmentLevel;

        public static bool maintainCustomersInPurc;
        public static bool maintainJobID;
        /// <summary>
        /// An int policy code for duplicate job IDs. Its values are defined elsewhere.
        /// </summary>
        public static int duplicacyStatusInJobID;
        public static bool disAllowChangeInJobID;
        public static bool disAllowBalnkJobID;
        public static bool trackFinishedGoodsRecIssuable;
        public static bool maintainPriceInCon;
        public static bool multiplePriceList;
        public static bool multiplePriceListForPurc;
        public static bool adjustParamInJobWork;
        public static bool maintainWastage;
        public static bool showPendingQtyTillVchDate;
        public static bool adjustmentOfMaterialInSale;
        public static bool adjustmentOfMaterialInPurc;
        public static int stockAccWith;
        #endregion

        public static bool production;

        #endregion


        public static bool multiGodown;
        public static bool mCAtItemLevel;

        public static bool alternateUnit;
        public static bool hideAltQtyDet;

        public static bool changeAltQtyInVch;
        public static bool changeAltCFInVch;
        public static int altQtyConDecimal;

        public static bool packagingUnit;
        public static bool batchByBatch;
        /// <summary>
        /// The batch* int fields are mode codes that apply only when batchByBatch is set. Their
        /// values are not defined here.
        /// </summary>
        public static int batchReferenceMode;
        public static int batchMfgDateFormat;
        public static int batchExpDateFormat;
        public static int expiredBatchAdjustment;
        /// <summary>
        /// A count of days, which starts at zero until it is configured.
        /// </summary>
        public static int expiryNoOfDays;
        public static int negativeStockInBatches;
        public static bool disallowCarryNegStockBatch;
        public static bool allowAppendToBlankBatch;
        public static bool fullQtyAdjInBatch;
        public static bool maintainSalesPricewithBatch;
        public static bool maintainMRPwithBatch;
        public static bool maintainNarrationWithBatch;
        public static bool showPendingBatchesTillDate;

        #region Challans
        /// <summary>
        /// Challan options. The two restrict flags are separate for sales and purchases.
        /// </summary>
        public static bool enableChallan;
        public static bool consolidateChallanItems;
        public static bool restrictSalewithoutChallan;
        public static bool restrictPurcwithoutChallan;
        #endregion

        public static bool STSurcharge;
    }
}
