/*
 * Holds the data shapes for report output, report headers and requests, flat report rows, download
 * rows, report column and on-enter settings, party search results and scheme and pricing records.
 * No type declares a method, so the only behaviour is property accessors. The types connect
 * through their fields: a report result holds column settings, rows, a DataTable and header info,
 * and the header info holds a header components record. A report data record can nest copies of
 * itself and one on-enter record, a scheme master lists scheme details, and a party search
 * response lists party results. No field has an initializer, so reference fields start as null and
 * numeric, bool and DateTime fields start at their type defaults.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Controller.DTOs
{
    #region ReportData
    public partial class ReportDataResultDTO
    {
        /// <summary>
        /// The column names here and the SRFieldInfoDTO entries in vngInfo are separate lists, so
        /// nothing keeps their counts or order in step. Both are null, not empty, until assigned.
        /// </summary>
        private List<string> columnsInfo;
        private List<SRFieldInfoDTO> vngInfo;
        /// <summary>
        /// Each value is a list of lists of object, so the element type sets no rule on what an
        /// inner entry holds and readers must cast each entry.
        /// </summary>
        private List<List<object>> nmfgValue;
        private List<SROnEnterInfoDTO> onEnterInfo;
        private List<List<object>> adsInfo;
        /// <summary>
        /// A System.Data table carries its own column schema with its rows, unlike the untyped
        /// list-of-lists fields above.
        /// </summary>
        private DataTable Values;
        private string FileUrl;
        /// <summary>
        /// Leads to ReportHeaderInfoDTO, which in turn holds a ReportHeaderComponentsDTO, so the
        /// report header is reached two levels down from the result.
        /// </summary>
        private ReportHeaderInfoDTO HeaderInfo;
    }

    /// <summary>
    /// Every field is a string, including ApproximatedTime, which ReportHeaderDTO stores as a
    /// double, so moving a value between the two types needs formatting or parsing.
    /// </summary>
    public class ReportHeaderComponentsDTO
    {
        private string Header;
        private string LoggedInEmployee;
        private string LoggedInEmployeeCode;
        private string ApproximatedTime;
        private string Location;
        private string TimeZone;
    }

    public partial class ReportHeaderDTO
    {
        private string LoginDate;
        /// <summary>
        /// Stored as a double here but as a string in ReportHeaderComponentsDTO.
        /// </summary>
        private double ApproximatedTime;
        private string Client;
        private string Location;
        private string TimeZone;
        private string Company;
        private bool IncludeSummary;
        private string Employee;
        /// <summary>
        /// Typed as int, not bool, so any integer can be stored, not just two states.
        /// </summary>
        private int IsPaidVersion;
        private string EmployeeCode;
        private string ReportCreateDate;
        private string EmployeeType;
    }

    /// <summary>
    /// The created and updated dates are plain strings, so this type checks neither their format
    /// nor their order.
    /// </summary>
    public class ReportHeaderInfoDTO
    {
        private string DefaultValue;
        private string AssignedValue;
        private string DefaultFilename;
        private string CreatedDate;
        private string UpdatedDate;
        private ReportHeaderComponentsDTO Components;
    }

    /// <summary>
    /// Both dates default to DateTime.MinValue when unset, and nothing here requires FromDate to be
    /// on or before ToDate.
    /// </summary>
    public class ReportRequestDTO
    {
        private DateTime FromDate;
        private DateTime ToDate;
    }

    /// <summary>
    /// Report Rows DTO
    /// </summary>
    public partial class ReportRowsDTO
    {
        /// <summary>
        /// A flat row in which every field is a string except the two long keys and the bool sync
        /// flag. Amounts, day counts and dates are therefore text and must be parsed before any
        /// numeric or date comparison.
        /// </summary>
        private string ACCOUNTSMASTERPARTYNAME;
        private string ACCOUNTSMASTERCODE;
        private string ACCOUNTSMASTERDOORNO;
        private string ACCOUNTSMASTERPLACEDESC;
        private string ACCOUNTSMASTERPINCODE;
        private string ACCOUNTSMASTERACCOUNTGROUPNAME;
        private string ACCOUNTSMASTERCOMMNO;
        private string ACCOUNTSMASTERGSTNO;
        private string ACCOUNTSMASTERBILLCONTACTPERSON;
        private string ACCOUNTSMASTERCDASTATUS;
        private string ACCOUNTSMASTERWHATSAPPNO;
        private string ACCOUNTSMASTERMONTHDAYS;
        private string ACCOUNTSMASTERPARTYKCID;
        private string ACCOUNTSMASTERPARTYACCOUNTNAME;
        private string BILLINFORMATIONMASTERUNIQKEY;
        private string BILLINFORMATIONMASTERBILLNO;
        private string BILLINFORMATIONMASTERBILLDATE;
        private string BILLINFORMATIONMASTERBILLVALUE;
        private string BILLINFORMATIONMASTERBILLOS;
        private string BILLINFORMATIONMASTERBILLADVANCE;
        private string BILLINFORMATIONMASTERBILLCURAMT;
        private string BILLINFORMATIONMASTERBILLCURBALAMT;
        private string BILLINFORMATIONMASTERBTDAYS;
        private string BILLINFORMATIONMASTERBTMONTHDAYS;
        private string VOUCHERMASTERVDNO;
        private string VOUCHERMASTERVDDATE;
        private string VOUCHERMASTERBOOKNAME;
        private string VOUCHERMASTERNARRATION;
        private string VOUCHERMASTERENTRYBY;
        private string VOUCHERMASTERDOCTYPE;
        /// <summary>
        /// The long keys default to 0 when a row is built without them.
        /// </summary>
        private long VOUCHERMASTERUNIQKEY;
        private long VOUCHERMASTERTPMASTKEY;
        private bool VOUCHERMASTERCALLSYNC;
        private string VOUCHERMASTERDAYSDISTIVALUE;
    }
    #endregion //ReportData

    #region Download
    /// <summary>
    /// Every field of a download row is a string, including the key and the entry date, so no type
    /// check applies to them.
    /// </summary>
    public class SLDataDTO
    {
        private string TranUniqKey;
        private string Entryby;
        private string EntryDocDate;
        private string VDNoyear;
        private string Vdno;
        private string slmTranTime;
        private string Narration4;
    }
    #endregion

    #region Report

    /// <summary>
    /// Name, ColumnID, Heading, Width, Alignment, DataType and ShowTotal are auto-properties. The
    /// rest are private fields. Width and ColumnWidth are separate storage, so setting one leaves
    /// the other unchanged.
    /// </summary>
    public class SRFieldInfoDTO
    {
        public string Name { get; set; }
        public int ColumnID { get; set; }
        public string Heading { get; set; }
        public int Width { get; set; }
        public int Alignment { get; set; }
        public int DataType { get; set; }
        public bool ShowTotal { get; set; }
        private string columnType;
        private int ColumnWidth;
        private int createID;
        private int Order;
        private string TemplateColumnDesign;
        private int Prec;
        private bool VDPrec;
        private int AmtForm;
        private int format;
        private bool IsVisible;
        private bool IsRepeat;
        private bool IsTemplate;
        private bool IsClickable;
        private bool LongText;
        private bool RepeatedValue;
    }

    public partial class SROnEnterInfoDTO
    {
        /// <summary>
        /// VchCode is the only member of this type with a public accessor.
        /// </summary>
        public long VchCode { get; set; }
        private long BalanceUniqKey;
        private long BillUniqKey;
        private int TH;
        private long VchUniqKey;
        private long VUnKey;
        private bool allowFdt;
        private int appUserBType;
        private long attachKey;
        private long bankKey;
        private long BatchKey;
        private long BTKEY;
        private long ChqUniqKey;
        private int CommandType;
        private int condPR;
        private int CondSave;
        private double Debit;
        private double Credit;
        private double GrandTotal;
        /// <summary>
        /// FromDt, Date and saveFromEidt are DateTime values that default to DateTime.MinValue when
        /// unset.
        /// </summary>
        private DateTime FromDt;
        private DateTime Date;
        private string F_KEY;
        private string filterVal;
        private string animationOptions;
        private string fntFmlyStyle;
        private string DropDownString;
        private string onenterActions;
        private string onenterMessage;
        /// <summary>
        /// The condition and field are typed object, so any value can be stored and readers must
        /// cast.
        /// </summary>
        private object onenterCondition;
        private object onenterField;
        private string tagHTML;
        private string Template;
        private bool isTemplate;
        private bool showPanel;
        private bool IsTemplateDesigner;
        private bool sqlSplieter;
        private bool sqlbatchchecker;
        private bool IsCmdOK;
        private bool IsLoadMasterInfo;
        private bool hideNoDisplay;
        private bool isHeader;
        private int cmpGrp;
        private int selInd;
        private int EntryType;
        /// <summary>
        /// The array and the two object lists below are null until assigned.
        /// </summary>
        private int[] intArr;
        private int dropDownType;
        private List<object> selVals;
        private List<object> sContInd;
        private object dropDownValue;
        private DateTime saveFromEidt;
        private long TPMastKey;
    }

    /// <summary>
    /// The childTables list has this same type as its element, so a report data record can hold a
    /// tree of nested tables of any depth.
    /// </summary>
    public class SRRepDataDTO
    {
        private object appUserBuildProject;
        private object appUserBType;
        private List<object> Columns;
        private bool compoundMarkup;
        private object Data;
        private bool isDDColumn;
        private bool isDDTable;
        private List<object> REPINFO;
        private List<object> SerialNos;
        private object SrTransInfo;
        private object SrTransInfoexpand;
        private object SrTransInfoimage;
        private List<string> StringList;
        private bool TextDisabled;
        private bool thAvailable;
        private bool warning;
        private List<SRRepDataDTO> childTables;
        private SROnEnterInfoDTO onEnterInfo;

        /// <summary>
        /// RepFields is an auto-property list that is null until set. SpecialEffects defaults to 0.
        /// </summary>
        public List<object> RepFields { get; set; }
        public int SpecialEffects { get; set; }
        /// <summary>
        /// The getter and setter both use the onEnterInfo field, so a value set through the
        /// property is the one the field holds.
        /// </summary>
        public SROnEnterInfoDTO OnEnterInfo { get { return onEnterInfo; } set { onEnterInfo = value; } }
    }

    public partial class STPTMastDTO
    {
        /// <summary>
        /// ACCOUNTSMASTERARCHIVED is a short, not a bool, so it can hold more than two values.
        /// </summary>
        private short ACCOUNTSMASTERARCHIVED;
        private string SOCategory;
        private long shippingDetailsmasterstateinternal;
        private string shippingddetailsmasterreachuniqkey;
        private bool SPLPRICRECREATE;
        private bool HALLMARKEDITABLE;
        private bool TERMSEDITABLE;
        private bool TRANSPEDITABLE;
        private bool IMPORTUPDATEEDITABLE;
        private bool BILLINGEDITABLE;
        private bool MRPDATEEDITABLE;
        private bool AUTOCALCULATION;
        private bool OFFERDATEEDITABLE;
        private int OFFMARK;
        private bool compoundiscountfromserial;
        private bool IscompoundMouCheck;
        private bool IsCompounMrptCheck;
        private bool BILLREALIZATION;
        private int uomcalc;
        private int BILLPROCESSMODIFY;
        private bool issync;
        /// <summary>
        /// DocType is a bool here, while SchemeInfoDTO uses a short and SearchPartyTranDTO an int
        /// for their doctype fields, so converting between these types needs a mapping.
        /// </summary>
        private bool DocType;
        private string BILLBALANCECAL;
        private string Stkdocseries;
        private string DetailWithBill;
        private string billingprocesses;
        private string tpmastcode;
        private string tpmastclosedays;
        private string tpmastpartystatus;
        private string TPStateName;
        /// <summary>
        /// Credit limits and the order balances below are doubles and default to 0 when unset.
        /// </summary>
        private double TPCREDITLIMIT;
        private double TPCREDITLIMIT1;
        private double orderbillamtbalance;
        private double Maxbillamtbalance;
        private double orderbilldaysbalance;
        private bool IsSpecialOrder;
        private bool OpeningbalanceMark;
        private bool PUCSprice;
        private string Changedrate;
        private bool Markchecker;
        private int Changedratedis;
        private int ChangedrateMarkup;
        private int ChangedrateMRP;
        private string partynametype;
        private bool athprint;
        private bool Istaxregisteredperson;
        private bool IsTax;
        private bool istdscheck;
        private bool istaxservice;
        private bool istaxprofit;
        private bool IsschemeCheck;
        private bool Istaxexpanded;
        private bool IsTCS;
        private bool onwaccount;
        private double onaccount;
        private long shippingDetailsmasterlrDateTime;
        private bool compoundMarkupChecker;
        private bool compoundDiscountChecker;
        private bool markupEditable;
        private bool discountEditable;
        private string Credcommision;
        private bool isCommisionApplicable;
        private bool isAgentBased;
        private long ACCOUNTSMASTERTHKEY;
        private long ACCOUNTSMASTERINSTANCEUNIQKEY;
        private bool pricelevelchecker;
        private bool sotransfer;
        private bool istrnsfersotopoonslstran;
        private bool transferporesp;
        private string orderacceptedfromforso;
        private long sotransferuniqkey;
        private string sotransferfrom;
        private bool convertsotopooncheck;
        /// <summary>
        /// The tax account list is null until assigned, and multiAppPeople below is a single
        /// ApprovalDetailsDTO reference.
        /// </summary>
        private List<MultiTaxAccInfo> multiTaxAccountInfo;
        private int tptcschange;
        private string tptcsnumber;
        private ApprovalDetailsDTO multiAppPeople;
    }

    public partial class SaleDiscStructTaggingInfo
    {
        /// <summary>
        /// SaleMarkupStructTaggingInfo has the same two string fields, but the two are distinct
        /// types and one cannot be assigned to the other.
        /// </summary>
        private string doc;
        private string item;
    }

    public partial class SaleMarkupStructTaggingInfo
    {
        private string doc;
        private string item;
    }

    public partial class SaleMultiPricesInfo
    {
        /// <summary>
        /// Groups eight date-wise price, MRP, discount and markup records, each of its own type,
        /// with one string field.
        /// </summary>
        private MultiPricesDateWise multiPricesPU;
        private MultiPricesDateWiseDU multiPricesDU;
        private MultiPricesDateWisePU multiPricesDefault;
        private MultiMRPDateWise multiMRP;
        private DiscountsDateWise multiDiscounts;
        private CompoundDiscountsDateWise multiCompoundDiscounts;
        private MarkupsDateWise multiMarkups;
        private CompoundMarkupsDateWise multiCompoundMarkups;
        private string bomPricingFording;
    }

    public partial class SchemeDetailDTO
    {
        /// <summary>
        /// The min/max, from/to quantity and rate-from/to pairs are plain doubles, and nothing here
        /// requires the lower value to be at most the upper one.
        /// </summary>
        private int slno;
        private string IDescription;
        private int WAType;
        private int OfferQty;
        private int FreeItemSize;
        private int failqtyupto;
        private string applicablevalue;
        private string DiscountString;
        private string C_Ref;
        private string ledname;
        private int option;
        private int TPType;
        private string TPItem;
        private string TPCategory;
        private string TPQualifier;
        private string NEFor;
        private double NEQty1;
        private double NEQty2;
        private double NEMin;
        private double NEMax;
        private double amountquantityfrom;
        private double amountquantityto;
        private double TPRateFrom;
        private double TPRateTo;
        private double NEValue;
        private string discdup;
        private int SNO;
        private double conversionvalue;
        private int failuom;
        /// <summary>
        /// The keys are longs that default to 0 when unset.
        /// </summary>
        private long kagItemKey;
        private long TPMastKey;
        private long LTPKey;
        private long UMKEY;
        private long ulbKey;
        private long discuniqkey;
        private long schemeUniqKey;
    }

    public partial class SchemeInfoDTO
    {
        /// <summary>
        /// The doctype field is a short and VAL is a bool, both at their defaults until set.
        /// </summary>
        private string cat;
        private int disamt;
        private short doctype;
        private long stkref;
        private bool VAL;
    }

    [System.Xml.Serialization.XmlRootAttribute("Scheme")]
    public partial class SchemeMasterDTO
    {
        /// <summary>
        /// XmlRootAttribute makes XmlSerializer use the element name Scheme for this type.
        /// XmlSerializer writes only public read/write members, so DateRanges is the only member
        /// declared here that takes part.
        /// </summary>
        private string internalvno;
        private string externalvno;
        private string SOCAT;
        private string STREFERENCE;
        private int LP;
        private int CPTYPE;
        private string SHORTCUTKEY;
        private bool ARCHIVED;
        private int IPVTYPE;
        private bool GSTEXEMPT;
        private bool FOCINCLUSIVE;
        private bool ISUSERSELECTED;
        private bool IsFixedUomDiscount;
        private bool IsPanTypeSelection;
        private string PanType;
        private int UsePrevSlno;
        private int Order;
        private string PrintMessage;
        private string ValidationMessage;
        private int PlanCount;
        private int MaxSchemeBase;
        private long STPT_PlanModConfiguration;
        private string oldExtVno;
        /// <summary>
        /// frmdate and todate are longs, separate from the DateRanges list, so the two ways of
        /// holding a date span are not kept in step here.
        /// </summary>
        private long frmdate;
        private long todate;
        public List<DateRangeDTO> DateRanges { get; set; }
        private List<SchemeDetailDTO> SchemeDetailInfo;
        private List<VchDetDTO> VchDetInfo;
        private string presentationSchemeKey;
    }

    public partial class SearchPartyResponseDTO
    {
        /// <summary>
        /// Result is null until assigned. The flag sits beside the list and not on each result.
        /// </summary>
        private List<SearchPartyResultDTO> Result;
        private bool HasUserDefineField;
    }

    public partial class SearchPartyResultDTO
    {
        /// <summary>
        /// Name, Code and Email are the public members. Code is a long and defaults to 0.
        /// </summary>
        public string Name { get; set; }
        private string AgentName;
        private string policyno;
        private string policydate;
        public long Code { get; set; }
        private string BillName;
        private string City;
        private string Address;
        private string Place;
        private string Phone;
        private string Pincode;
        public string Email { get; set; }
        private string tptcstclenquirystateandtype;
        private string tptcstclenquirynumber;
        private int IsMail;
        private long Uniqkey;
        private int PLLST;
        private int PLMRP;
        /// <summary>
        /// PlandValidity defaults to DateTime.MinValue when no value is set.
        /// </summary>
        private DateTime PlandValidity;
        private string Mobile;
    }
    public partial class SearchPartyTranDTO
    {
        /// <summary>
        /// A transaction line for a party, with a DateTime date, a double amount and balance, and a
        /// long key.
        /// </summary>
        private DateTime Date;
        private int Doctype;
        private string bookno;
        private double TranAmt;
        private double Balance;
        private long UniqKey;
        private int RUPLAY;
    }

    public class SelectedComponentDTO
    {
        /// <summary>
        /// gotoBit is an int, so any integer can be stored, not only 0 or 1.
        /// </summary>
        private int gotoBit;
        private string name;
    }
    #endregion
}
