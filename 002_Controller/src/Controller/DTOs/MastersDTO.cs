/*
 * Declares data classes that hold only private fields here, so each field starts at its type's
 * default: null for strings, lists, arrays and nested DTOs, zero or false for numbers and flags,
 * null for DateTime? and DateTime.MinValue for plain DateTime. Some masters nest detail types
 * inside them and form one-to-many trees, such as a tax category holding branch details that each
 * hold date-keyed rate rows. The same kind of value is typed differently across classes (ids as
 * short, int or long; dates nullable or not), so copying between these classes needs explicit
 * narrowing casts or handling of null.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class TDSCatMastDTO
    {
        #region Declaration Section

        /// <summary>
        /// Held as short here, while the nested TDSCategoryDet.categoryId is int, so assigning a
        /// detail's id back into this field needs an explicit cast, and an unchecked cast wraps any
        /// value above 32767.
        /// </summary>
        private short categoryId;
        private string categoryName;
        private string sectionCode;
        /// <summary>
        /// Nullable, so an unset creation date stays null rather than reading as DateTime.MinValue.
        /// </summary>
        private DateTime? createdDate;
        private bool isActive;
        private string remarks;
        private bool isDeleted;
        private long userId;
        /// <summary>
        /// Holds rows of the nested TDSCatMastDTO.TDSCategoryDet type, not the top-level
        /// TDSCatDetDTO used by TDSMastDTO. It stays null until assigned, so iterating it
        /// unassigned throws NullReferenceException.
        /// </summary>
        private List<TDSCategoryDet> categoryDetails;
        private ApprovalDetailsDTO approvalDetails;

        #endregion

        #region TDSCategoryDet Class
        
        public partial class TDSCategoryDet
        {
            #region Declaration Section

            /// <summary>
            /// Same field names as the top-level TDSCatDetDTO, but categoryId and serialNo are int
            /// here instead of short, and effectiveDate is nullable instead of plain DateTime.
            /// Mapping from this type to that one needs casts and a choice of what a null date
            /// becomes.
            /// </summary>
            private int categoryId;
            private int serialNo;
            private double tdsRate;
            private double surchargeRate;
            private double cessRate;
            private double higherCessRate;
            private double thresholdAmount;
            private double surchargeLimit;
            /// <summary>
            /// Null is a valid state here; if rows are sorted by this date with the default
            /// comparer, null sorts before any value.
            /// </summary>
            private DateTime? effectiveDate;

            #endregion
        }

        #endregion
    }

    public partial class TDSInfoDTO
    {
        #region Declaration Section

        private short companyId;
        private short yearId;
        private string vchType;
        private short categoryId;
        private long accountId;
        private double amount;
        private string sectionCode;
        private short deducteeType;
        private string panNo;
        private string partyName;
        private long vchId;
        private long refVchId;
        private long tdsAccountId;
        /// <summary>
        /// The flag and certificateNo are independent fields, so a false flag with a filled
        /// certificate number can be represented.
        /// </summary>
        private bool isLowerDeduction;
        private string certificateNo;
        /// <summary>
        /// vchDate, fromDate and toDate are not nullable, so an unset one reads as
        /// DateTime.MinValue, and a range built from two unset fields runs from DateTime.MinValue
        /// to DateTime.MinValue.
        /// </summary>
        private DateTime vchDate;
        private DateTime fromDate;
        private DateTime toDate;
        private double tdsRate;
        private double surchargeRate;
        private double cessRate;
        private double higherCessRate;
        /// <summary>
        /// The four component amounts and totalTaxAmount are stored separately, and nothing here
        /// makes the total equal their sum. As doubles, an exact equality test can fail after
        /// arithmetic: 0.1 + 0.2 is not exactly 0.3.
        /// </summary>
        private double tdsAmount;
        private double surchargeAmount;
        private double cessAmount;
        private double higherCessAmount;
        private double totalTaxAmount;
        private double thresholdAmount;
        private string narration;
        private string refNo;
        private short natureCode;
        private string natureOfPayment;
        private double paidAmount;
        private string remarks;

        #endregion
    }

    /// <summary>
    /// Not partial, so this declaration holds every member of the class; its detail list uses the
    /// top-level TDSCatDetDTO.
    /// </summary>
    public class TDSMastDTO
    {
        #region Declaration Section

        private string tdsCode;
        private string tdsName;
        private List<TDSCatDetDTO> categoryDetails;
        /// <summary>
        /// Typed object, so it accepts any value. A value type stored here is boxed and must be
        /// unboxed to its exact type: an int read back as long throws InvalidCastException.
        /// </summary>
        private object tag;
        private bool isActive;
        private string sectionCode;
        private bool isDeleted;
        /// <summary>
        /// Plain DateTime here, unlike the nullable createdDate of TDSCatMastDTO, so copying from
        /// that class needs a rule for null.
        /// </summary>
        private DateTime createdDate;
        private long createdBy;
        private long modifiedBy;
        private string accountName;
        private string remarks;
        private long accountId;

        #endregion
    }

    public partial class TDSRefBalanceDTO
    {
        #region Declaration Section

        private double openingBalance;
        private double deductedAmount;
        private double paidAmount;
        private double adjustedAmount;
        /// <summary>
        /// Stored rather than derived from the four amounts above, so whatever fills this object
        /// sets it; nothing here keeps it consistent with them.
        /// </summary>
        private double closingBalance;

        #endregion
    }

    public partial class TaxCategoryMastDTO
    {
        #region Declaration Section

        private short taxCategoryId;
        private string taxCategoryName;
        /// <summary>
        /// A bare int with no enum, so any integer is accepted, including values that mean nothing
        /// to the code reading it.
        /// </summary>
        private int taxType;
        private string description;
        private long createdBy;
        private long modifiedBy;
        private string remarks;
        /// <summary>
        /// Top of a two-level tree: each BranchTaxDetail holds its own list of DateWiseTaxInfo
        /// rows. Both lists start null.
        /// </summary>
        private List<BranchTaxDetail> branchTaxDetails;

        #endregion

        #region Sub Class

        public partial class BranchTaxDetail
        {
            #region Declaration Section

            private string branchName;
            private long branchId;
            /// <summary>
            /// DateWiseTaxInfo resolves by its simple name because both types are nested in
            /// TaxCategoryMastDTO; outside that class it must be written as
            /// TaxCategoryMastDTO.DateWiseTaxInfo.
            /// </summary>
            private List<DateWiseTaxInfo> dateWiseTaxInfo;

            #endregion
        }

        public partial class DateWiseTaxInfo
        {
            #region Declaration Section

            /// <summary>
            /// Nullable, so one row per branch can exist without an effective date.
            /// </summary>
            private DateTime? effectiveDate;
            private double taxRate;
            private double surchargeRate;
            private double cessRate;
            private double additionalCessRate;
            private double abatementPercent;
            private bool isInclusive;
            /// <summary>
            /// calculationType, roundingType, taxOnType and the cess calculation types below are
            /// raw ints with no enum, so no range is enforced here.
            /// </summary>
            private int calculationType;
            private int roundingType;
            private int taxOnType;
            private double roundingValue;
            private string taxLabel;
            private string surchargeLabel;
            private string cessLabel;
            private string additionalCessLabel;
            private string hsnCode;
            private double minimumAmount;
            private bool isExempt;
            private bool isReverseCharge;
            /// <summary>
            /// The per-component rates are independent doubles beside taxRate; nothing here makes
            /// their sum equal taxRate.
            /// </summary>
            private double igstRate;
            private double cgstRate;
            private double sgstRate;
            private double utgstRate;
            private double compensationCessRate;
            private int cessCalculationType;
            private int additionalCessCalculationType;
            private double cessPerUnit;
            private double additionalCessPerUnit;
            private double maximumAmount;
            /// <summary>
            /// Slab bounds are separate doubles with no check that slabFromAmount is at most
            /// slabToAmount, and they keep their values even when isSlabApplicable is false.
            /// </summary>
            private double slabFromAmount;
            private double slabToAmount;
            private double slabTaxRate;
            private int slabType;
            private int slabBasis;
            private double slabCessRate;
            private bool isSlabApplicable;
            /// <summary>
            /// isCessOnTax and isCessOnQuantity are separate flags, so both can be true at once.
            /// </summary>
            private bool isCessOnTax;
            private bool isCessOnQuantity;
            private double tcsRate;

            #endregion
        }

        #endregion
    }

    /// <summary>
    /// Not partial. unitId and godownId are short while VchConfigDTO.defaultGodownId is long, so
    /// passing that default here needs an explicit cast that is exact only up to 32767.
    /// </summary>
    public class Tran2ItemDataDTO
    {
        #region Declaration Section

        private DateTime vchDate;
        private long itemId;
        private double quantity;
        private double rate;
        private double amount;
        private short unitId;
        private short godownId;
        private double altQuantity;

        #endregion
    }

    public class TransporterDetDTO
    {
        #region Declaration Section

        private string transporterName;
        /// <summary>
        /// A string, while transporterAccountId below is an int, so the two cannot be compared or
        /// copied into each other without conversion.
        /// </summary>
        private string transporterId;
        private string vehicleNo;
        private int distance;
        private string lrNo;
        /// <summary>
        /// Not nullable, so a missing LR date reads as DateTime.MinValue.
        /// </summary>
        private DateTime lrDate;
        private string docNo;
        private short transportMode;
        private string vehicleType;
        private int transporterAccountId;
        private string remarks;

        #endregion
    }

    public partial class TransporterValidationResult
    {
        #region Declaration Section

        private bool isValid;
        /// <summary>
        /// A reference to a TransporterDetDTO, so changes made through either reference show
        /// through both.
        /// </summary>
        private TransporterDetDTO transporterDetail;
        private string errorMessage;
        private string warningMessage;
        /// <summary>
        /// Stored separately from warningMessage, so nothing here ties the flag to whether a
        /// message is present.
        /// </summary>
        private bool hasWarning;
        private string fieldName;
        #endregion
    }

    public partial class UnitMastDTO
    {
        #region Declaration Section

        private short unitId;
        private int decimalPlaces;
        private string unitName;
        private string unitSymbol;
        private string uqcCode;
        private string description;
        private string formalName;
        private string remarks;
        private bool isActive;
        /// <summary>
        /// long here but short in UserControlDTO, so moving a user id into that class needs a
        /// narrowing cast.
        /// </summary>
        private long userId;
        private ApprovalDetailsDTO approvalDetails;

        #endregion
    }

    public partial class UnreconciledEntryDTO
    {
        #region Declaration Section

        private int entryId;
        private string vchType;
        private string vchNo;
        private DateTime vchDate;
        private string partyName;
        private string chequeNo;
        private double amount;
        private string narration;
        /// <summary>
        /// Not nullable, so an entry with no cheque date reads as DateTime.MinValue.
        /// </summary>
        private DateTime chequeDate;

        #endregion
    }

    public partial class UserControlDTO
    {
        #region Declaration Section

        private string userName;
        private string controlName;
        private string formName;
        /// <summary>
        /// A plain string; no format for it is defined in this class.
        /// </summary>
        private string rights;
        private short userId;
        private DateTime? lastModified;

        #endregion
    }

    public partial class VchConfigDTO
    {
        #region Declaration Section

        /// <summary>
        /// A const is compiled into every assembly that reads it, so changing the value takes
        /// effect elsewhere only after those assemblies are rebuilt.
        /// </summary>
        public const int CONFIG_MAX_DOC_FORMAT_NAMES = 4;
        private long vchTypeId;
        private int vchCategory;
        private long parentVchTypeId;
        private long defaultAccountId;
        private int numberingMethod;
        private List<VchOFDetDTO> optionalFieldDetails;
        /// <summary>
        /// These six bool lists sit beside optionalFieldDetails as separate lists, so nothing here
        /// keeps their lengths equal to it or to each other.
        /// </summary>
        private List<bool> showOptionalFields;
        private List<bool> mandatoryOptionalFields;
        private List<bool> printOptionalFields;
        private List<bool> copyOptionalFields;
        private List<bool> readOnlyOptionalFields;
        private List<bool> carryForwardOptionalFields;
        private bool usePrefix;
        private string prefix;
        private bool useSuffix;
        private bool resetNumberingYearly;
        private bool allowDuplicateVchNo;
        private bool allowBackDate;
        private bool allowFutureDate;
        private bool printAfterSave;
        private bool showPrintPreview;
        private bool askBeforePrint;
        /// <summary>
        /// An array, so its length is fixed once created; growing it means allocating a new array.
        /// </summary>
        private string[] docFormatNames;
        private string suffix;
        private string defaultNarration;
        private double roundOffLimit;
        private int roundOffType;
        private int startingNumber;
        private bool enableRoundOff;
        private bool allowNegativeStock;
        private bool allowNegativeCash;
        private bool showBalance;
        private bool enableBarcode;
        private int barcodeType;
        private bool enableControlMasters;
        private ControlMastersInVchDTO controlMastersConfig;
        private double creditLimitTolerance;
        private int creditLimitAction;
        private bool checkCreditLimit;
        private int creditDaysAction;
        private long defaultCashAccountId;
        private long defaultPartyAccountId;
        private bool enableBatch;
        private int batchSelectionMethod;
        /// <summary>
        /// columnWidths, visibleColumns, mandatoryColumns and editableColumns are separate arrays
        /// with no length shared between them.
        /// </summary>
        private int[] columnWidths;
        private bool[] visibleColumns;
        private bool[] mandatoryColumns;
        private ItemDescConfigDTO itemDescConfig;
        private bool showItemDescription;
        private bool showItemImage;
        private bool showItemStock;
        private bool[] editableColumns;
        private bool enableDiscount;
        private bool enableSchemes;
        private bool[] discountLevels;
        private bool enablePriceList;
        private int priceListType;
        private bool enableSalesman;
        private bool mandatorySalesman;
        private int salesmanLevel;
        private bool enableBroker;
        private int brokerCommissionType;
        private bool enableDueDate;
        private int defaultDueDays;
        private bool enableReference;
        private string referenceCaption;
        private int referenceLength;
        private int decimalPlacesQty;
        private int decimalPlacesRate;
        private bool enableTermsAndConditions;
        private string termsAndConditions;
        private bool enableAutoPosting;
        private int autoPostingType;
        private int postingMethod;
        private bool enableSettlement;
        private SettlementConfigDTO settlementConfig;
        private DisAllowZeroQtyAmtConfigDTO disallowZeroQtyAmtConfig;
        private bool enableTds;
        private bool enableTcs;
        private bool enableGst;
        private bool enableEInvoice;
        private long defaultGodownId;
        private long defaultCostCentreId;
        private bool enableCostCentre;
        private bool enableGodown;
        private bool enableAltUnit;
        private bool enableFreeQty;
        private bool enableSerialNo;
        private bool enableExpiry;
        private bool enableMrp;
        private int itemSearchType;
        private int partySearchType;
        /// <summary>
        /// The column arrays from here to columnResetOnItemChange are created independently, so
        /// reading one at an index valid for another can throw IndexOutOfRangeException.
        /// </summary>
        private string[] columnCaptions;
        private string[] columnFormulas;
        private int[] columnOrder;
        private int[] columnDecimalPlaces;
        private bool[] columnTotals;
        private bool[] columnReadOnly;
        private bool[] columnCarryForward;
        private bool[] columnPrint;
        private bool[] columnExport;
        private bool[] columnSkip;
        private bool[] columnDefaultFromLast;
        private bool[] columnAllowZero;
        private bool[] columnAllowNegative;
        private bool[] columnRoundOff;
        private bool[] columnResetOnItemChange;
        private bool enableEWayBill;
        private bool enableTransporter;
        private bool enableDispatchDetails;
        private bool enableShippingAddress;
        private bool enableAttachments;
        private int maxAttachments;
        /// <summary>
        /// The footer and header arrays follow the same pattern: independent arrays whose lengths
        /// are not tied together here.
        /// </summary>
        private string[] footerCaptions;
        private bool[] footerVisible;
        private bool[] footerMandatory;
        private bool[] footerPrint;
        private string[] headerCaptions;
        private bool[] headerVisible;
        private bool[] headerMandatory;
        private bool[] headerPrint;
        private bool[] headerCarryForward;
        private bool[] headerReadOnly;
        private bool[] headerCopy;
        private bool[] headerDefaultFromLast;
        private bool[] headerResetOnSave;
        private bool[] headerSkip;
        private string[] headerDefaultValues;
        private string[] footerDefaultValues;
        private string[] footerFormulas;
        private bool enablePacking;
        private int packingType;
        private PackingDetailsConfigDTO packingDetailsConfig;
        private string packingCaption;
        private bool enableDeliverySchedule;
        private bool enableInstallments;
        private string emailTemplate;
        private long emailAccountId;
        /// <summary>
        /// Two independent references of the same type; assigning one object to both makes them
        /// share it.
        /// </summary>
        private DSMastDTO digitalSignature;
        private string smsTemplate;
        private DSMastDTO alternateDigitalSignature;
        private long smsAccountId;
        private bool enableWhatsApp;
        private string whatsAppTemplate;
        private string printTitle;
        private string printSubTitle;
        /// <summary>
        /// printDuplicate, printTriplicate and numberOfCopies are stored independently, so nothing
        /// here relates the copy count to the flags.
        /// </summary>
        private bool printDuplicate;
        private bool printTriplicate;
        private string duplicateCaption;
        private string triplicateCaption;
        private int numberOfCopies;
        private bool enableSplit;
        private int splitType;
        private long splitVchTypeId;
        private int splitLimit;
        private SplitConfigDataDTO splitConfigData;
        /// <summary>
        /// Like splitLimit, this defaults to zero until assigned.
        /// </summary>
        private int maxItemsPerVch;
        private bool enableApproval;
        private long approvalLevelId;
        private int approvalType;
        private int approvalLevels;
        private bool enableLocking;
        private bool lockAfterPrint;
        private string lockMessage;
        private bool enableAudit;
        private bool enableRemarks;
        private bool mandatoryRemarks;
        private string remarksCaption;
        private bool isActive;
        #endregion
    }
}
