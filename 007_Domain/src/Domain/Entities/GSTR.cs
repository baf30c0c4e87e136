/*
 * Declares six mutable record classes for GSTR-related rows: GSTR2A, GSTR2B, GSTR3B, GSTR4 annual,
 * GSTR9 and GSTR9 table 8A. Each class keeps its state in private fields. Each property reads or
 * writes one backing field directly, with no validation, conversion or cross-field logic, so
 * callers fill an instance property by property and read it back unchanged. No class references
 * another. They share only repeated member names such as ExtTransId, DestRef, Status and
 * SourceRef, and those are typed differently in places. Value-typed members start at zero, false
 * or DateTime.MinValue, and strings start null.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// Holds one GSTR2A row. Amounts are double, flags bool, counters int and several codes short,
    /// and a half-filled instance is legal. It carries two audit pairs,
    /// LastModifiedOn/LastModifiedBy and ModifiedOn/ModifiedBy, and nothing here keeps them in
    /// step, so updating one pair leaves the other as it was.
    /// </summary>
    public class GSTR2AInfoEntity
    {
        /// <summary>
        /// These three ids are short, so they hold only -32768 to 32767. Narrowing an int into them
        /// needs a cast, and in an unchecked context 40000 wraps to -25536 instead of failing.
        /// </summary>
        private short entryType;
        private short extTransId;
        private short sourceType;
        private string fromGstin;
        /// <summary>
        /// SourceRef is an int here, while GSTR2BInfoEntity and GSTR9Table8AInfoEntity keep their
        /// SourceRef as a string. Copying between them needs an explicit conversion, which can fail
        /// on non-numeric text.
        /// </summary>
        private int sourceRef;
        private string destRef;
        private string usercode;
        /// <summary>
        /// CreatedOn and the other non-nullable DateTime members start at DateTime.MinValue rather
        /// than null, so a row whose date was never assigned cannot be told apart from one holding
        /// that value.
        /// </summary>
        private DateTime createdOn;
        private string clientCode;
        private DateTime lastModifiedOn;
        private string lastModifiedBy;
        private string fy;
        private string tranType;
        private string docType;
        /// <summary>
        /// Money is kept in double, which is binary floating point: adding 0.1 and 0.2 gives
        /// 0.30000000000000004. Totals built from these members should be rounded or compared with
        /// a tolerance, and no member here rounds.
        /// </summary>
        private double taxableValue;
        private double valueWithTax;
        private double totalIGST;
        private double totalCGST;
        private double sumOfCess;
        private double sumOfTCSAmt;
        /// <summary>
        /// The eligible and ineligible splits are separate stored values, and nothing checks that
        /// they add up to the totals. A row with TotalIGST 100, TotalIGSTeligible 60 and
        /// TotalIGSTineligible 30 is kept as is.
        /// </summary>
        private double totalIGSTeligible;
        private double totalCGSTeligible;
        private double totalIGSTineligible;
        private double totalCGSTineligible;
        private double totalSGSTineligible;
        private string ifGstin;
        /// <summary>
        /// DocDate is a short, not a date. The DateTime-typed member with a similar name is
        /// docDate1, so code that needs a DateTime from this class reads DocDate1.
        /// </summary>
        private short docDate;
        private short itcAvailable;
        /// <summary>
        /// IsGstrFlg is a short despite its name, so it accepts any value in the short range, not
        /// just 0 and 1. ItcAvailable is likewise a short.
        /// </summary>
        private short isGstrFlg;
        private bool isError;
        private bool isReminder;
        private bool isUpdItc;
        private bool isAggrSumm;
        private bool isAggrCrDbSumm;
        private bool isPending;
        /// <summary>
        /// The table counters are plain ints with no lower bound, so a negative count is stored as
        /// given.
        /// </summary>
        private int nooftable4e;
        private int nooftable4g;
        private int nooftable4Igst;
        private int nooftable5;
        private int nooftable6;
        /// <summary>
        /// ReturnPeriod is a DateTime here but a string in GSTR3BInfoEntity, so moving a period
        /// between the two needs parsing or formatting by the caller.
        /// </summary>
        private DateTime returnPeriod;
        private DateTime docDate1;
        private string formStatus;
        /// <summary>
        /// ExportMonth, MinYr, MaxYr and TimeSpan are free strings. No format is checked, null and
        /// empty are accepted, and any parsing into numbers or dates happens outside this class.
        /// </summary>
        private string exportMonth;
        private string minYr;
        private string maxYr;
        private string timeSpan;
        private DateTime timestamp;
        /// <summary>
        /// DiffPercentage takes any double, including negative values and NaN, and nothing here
        /// computes it from the other amounts.
        /// </summary>
        private double diffPercentage;
        private bool isReadyToRecon;
        private string diffReason;
        private DateTime modifiedOn;
        private string modifiedBy;
        /// <summary>
        /// Status is free text, and no list of allowed values is enforced here.
        /// </summary>
        private string status;

        // Public properties over the fields above, for EF and the repositories.
        public short EntryType { get => entryType; set => entryType = value; }
        public short ExtTransId { get => extTransId; set => extTransId = value; }
        public short SourceType { get => sourceType; set => sourceType = value; }
        public string FromGstin { get => fromGstin; set => fromGstin = value; }
        public int SourceRef { get => sourceRef; set => sourceRef = value; }
        public string DestRef { get => destRef; set => destRef = value; }
        public string Usercode { get => usercode; set => usercode = value; }
        public DateTime CreatedOn { get => createdOn; set => createdOn = value; }
        public string ClientCode { get => clientCode; set => clientCode = value; }
        public DateTime LastModifiedOn { get => lastModifiedOn; set => lastModifiedOn = value; }
        public string LastModifiedBy { get => lastModifiedBy; set => lastModifiedBy = value; }
        public string Fy { get => fy; set => fy = value; }
        public string TranType { get => tranType; set => tranType = value; }
        public string DocType { get => docType; set => docType = value; }
        public double TaxableValue { get => taxableValue; set => taxableValue = value; }
        public double ValueWithTax { get => valueWithTax; set => valueWithTax = value; }
        public double TotalIGST { get => totalIGST; set => totalIGST = value; }
        public double TotalCGST { get => totalCGST; set => totalCGST = value; }
        public double SumOfCess { get => sumOfCess; set => sumOfCess = value; }
        public double SumOfTCSAmt { get => sumOfTCSAmt; set => sumOfTCSAmt = value; }
        public double TotalIGSTeligible { get => totalIGSTeligible; set => totalIGSTeligible = value; }
        public double TotalCGSTeligible { get => totalCGSTeligible; set => totalCGSTeligible = value; }
        public double TotalIGSTineligible { get => totalIGSTineligible; set => totalIGSTineligible = value; }
        public double TotalCGSTineligible { get => totalCGSTineligible; set => totalCGSTineligible = value; }
        public double TotalSGSTineligible { get => totalSGSTineligible; set => totalSGSTineligible = value; }
        public string IfGstin { get => ifGstin; set => ifGstin = value; }
        public short DocDate { get => docDate; set => docDate = value; }
        public short ItcAvailable { get => itcAvailable; set => itcAvailable = value; }
        public short IsGstrFlg { get => isGstrFlg; set => isGstrFlg = value; }
        public bool IsError { get => isError; set => isError = value; }
        public bool IsReminder { get => isReminder; set => isReminder = value; }
        public bool IsUpdItc { get => isUpdItc; set => isUpdItc = value; }
        public bool IsAggrSumm { get => isAggrSumm; set => isAggrSumm = value; }
        public bool IsAggrCrDbSumm { get => isAggrCrDbSumm; set => isAggrCrDbSumm = value; }
        public bool IsPending { get => isPending; set => isPending = value; }
        public int Nooftable4e { get => nooftable4e; set => nooftable4e = value; }
        public int Nooftable4g { get => nooftable4g; set => nooftable4g = value; }
        public int Nooftable4Igst { get => nooftable4Igst; set => nooftable4Igst = value; }
        public int Nooftable5 { get => nooftable5; set => nooftable5 = value; }
        public int Nooftable6 { get => nooftable6; set => nooftable6 = value; }
        public DateTime ReturnPeriod { get => returnPeriod; set => returnPeriod = value; }
        public DateTime DocDate1 { get => docDate1; set => docDate1 = value; }
        public string FormStatus { get => formStatus; set => formStatus = value; }
        public string ExportMonth { get => exportMonth; set => exportMonth = value; }
        public string MinYr { get => minYr; set => minYr = value; }
        public string MaxYr { get => maxYr; set => maxYr = value; }
        /// <summary>
        /// TimeSpan is a string property, not a System.TimeSpan value, so durations stored here
        /// need parsing by the caller.
        /// </summary>
        public string TimeSpan { get => timeSpan; set => timeSpan = value; }
        public DateTime Timestamp { get => timestamp; set => timestamp = value; }
        public double DiffPercentage { get => diffPercentage; set => diffPercentage = value; }
        public bool IsReadyToRecon { get => isReadyToRecon; set => isReadyToRecon = value; }
        public string DiffReason { get => diffReason; set => diffReason = value; }
        public DateTime ModifiedOn { get => modifiedOn; set => modifiedOn = value; }
        public string ModifiedBy { get => modifiedBy; set => modifiedBy = value; }
        public string Status { get => status; set => status = value; }
    }
    /// <summary>
    /// Holds one GSTR2B row. Beside the row's own values it carries SalesSheet-prefixed copies of a
    /// trans id, client code, Gstin, creation time and timestamp. These are independent of
    /// ExtTransId, ClientCode, Gstin and CreatedOn, and setting one never updates its counterpart.
    /// </summary>
    public class GSTR2BInfoEntity
    {
        private short extTransId;
        private short salesSheetExtTransId;
        /// <summary>
        /// ErrorRowNo is a short, so a row number above 32767 cannot be stored without wrapping
        /// when it is cast from an int.
        /// </summary>
        private short errorRowNo;
        /// <summary>
        /// SourceRef is a string and SourceId an int, and the two are separate members. In
        /// GSTR2AInfoEntity, by contrast, SourceRef itself is an int.
        /// </summary>
        private string sourceRef;
        private int sourceId;
        private string destRef;
        private string CustomerErrorListExportPath;
        private string salesSheetClientCode;
        private DateTime salesSheetCreatedOn;
        private string salesSheetGstin;
        private DateTime salesSheetTimestamp;
        private string gstin;
        /// <summary>
        /// DocDate and OriginalDocDate are independent: overwriting DocDate leaves OriginalDocDate
        /// untouched, and nothing copies one into the other.
        /// </summary>
        private DateTime docDate;
        private string legalName;
        /// <summary>
        /// MonthYear is a string here but a DateTime in GSTR9Table8AInfoEntity.
        /// </summary>
        private string monthYear;
        /// <summary>
        /// The text DocType and the numeric DocTypeInt further down are both stored and never
        /// synchronised, so a caller that changes one must change the other itself.
        /// </summary>
        private string docType;
        private string supplyType;
        private string pos;
        /// <summary>
        /// Tax components and totals are stored, not derived. With Igst 0, Cgst 9 and Sgst 9,
        /// TotalTax stays at whatever was assigned rather than 18, and InvoiceValue is not
        /// TaxableValue plus tax unless the caller sets it so.
        /// </summary>
        private double taxableValue;
        private double igst;
        private double cgst;
        private double sgst;
        private double csTax;
        /// <summary>
        /// The ItcAv amounts are separate from Igst, Cgst, Sgst and CsTax, and nothing limits them
        /// to those amounts.
        /// </summary>
        private double itcAvIgst;
        private double itcAvCgst;
        private double itcAvSgst;
        private double itcAvCs;
        private double totalTax;
        private double invoiceValue;
        /// <summary>
        /// ItcEligibility is text and Rate is a double, and no mapping between them is kept here.
        /// </summary>
        private string itcEligibility;
        private double rate;
        /// <summary>
        /// IsError and Reason are not tied together. A row can have IsError true with a null
        /// Reason, or a Reason with IsError false.
        /// </summary>
        private bool isError;
        private string reason;
        private short docTypeInt;
        private short tableIdInt;
        /// <summary>
        /// SrnoFromSource is a short here and in GSTR9Table8AInfoEntity but an int in
        /// GSTR3BInfoEntity, so values above 32767 fit only the int form.
        /// </summary>
        private short srnoFromSource;
        private bool ofsflg;
        private bool isSummary;
        private bool isReminder;
        private bool isUpdItc;
        private bool isPending;
        private bool isReadyToRecon;
        /// <summary>
        /// The hash members are plain ints set by the caller. They can be negative, and the class
        /// computes none of them.
        /// </summary>
        private int rowHash;
        private int headerHash;
        private int tableHash;
        private int sumRowHash;
        private int sumTableHash;
        /// <summary>
        /// These audit values are not stamped automatically, so an unassigned CreatedOn reads
        /// DateTime.MinValue.
        /// </summary>
        private DateTime createdOn;
        private DateTime lastModifiedOn;
        private string usercode;
        private string clientCode;
        private string lastModifiedBy;
        private DateTime originalDocDate;
        private string status;

        // Public properties over the fields above, for EF and the repositories.
        public short ExtTransId { get => extTransId; set => extTransId = value; }
        public short SalesSheetExtTransId { get => salesSheetExtTransId; set => salesSheetExtTransId = value; }
        public short ErrorRowNo { get => errorRowNo; set => errorRowNo = value; }
        public string SourceRef { get => sourceRef; set => sourceRef = value; }
        public int SourceId { get => sourceId; set => sourceId = value; }
        public string DestRef { get => destRef; set => destRef = value; }
        public string SalesSheetClientCode { get => salesSheetClientCode; set => salesSheetClientCode = value; }
        public DateTime SalesSheetCreatedOn { get => salesSheetCreatedOn; set => salesSheetCreatedOn = value; }
        public string SalesSheetGstin { get => salesSheetGstin; set => salesSheetGstin = value; }
        public DateTime SalesSheetTimestamp { get => salesSheetTimestamp; set => salesSheetTimestamp = value; }
        public string Gstin { get => gstin; set => gstin = value; }
        public DateTime DocDate { get => docDate; set => docDate = value; }
        public string LegalName { get => legalName; set => legalName = value; }
        public string MonthYear { get => monthYear; set => monthYear = value; }
        public string DocType { get => docType; set => docType = value; }
        public string SupplyType { get => supplyType; set => supplyType = value; }
        public string Pos { get => pos; set => pos = value; }
        public double TaxableValue { get => taxableValue; set => taxableValue = value; }
        public double Igst { get => igst; set => igst = value; }
        public double Cgst { get => cgst; set => cgst = value; }
        public double Sgst { get => sgst; set => sgst = value; }
        public double CsTax { get => csTax; set => csTax = value; }
        public double ItcAvIgst { get => itcAvIgst; set => itcAvIgst = value; }
        public double ItcAvCgst { get => itcAvCgst; set => itcAvCgst = value; }
        public double ItcAvSgst { get => itcAvSgst; set => itcAvSgst = value; }
        public double ItcAvCs { get => itcAvCs; set => itcAvCs = value; }
        public double TotalTax { get => totalTax; set => totalTax = value; }
        public double InvoiceValue { get => invoiceValue; set => invoiceValue = value; }
        public string ItcEligibility { get => itcEligibility; set => itcEligibility = value; }
        public double Rate { get => rate; set => rate = value; }
        public bool IsError { get => isError; set => isError = value; }
        public string Reason { get => reason; set => reason = value; }
        public short DocTypeInt { get => docTypeInt; set => docTypeInt = value; }
        public short TableIdInt { get => tableIdInt; set => tableIdInt = value; }
        public short SrnoFromSource { get => srnoFromSource; set => srnoFromSource = value; }
        public bool Ofsflg { get => ofsflg; set => ofsflg = value; }
        public bool IsSummary { get => isSummary; set => isSummary = value; }
        public bool IsReminder { get => isReminder; set => isReminder = value; }
        public bool IsUpdItc { get => isUpdItc; set => isUpdItc = value; }
        public bool IsPending { get => isPending; set => isPending = value; }
        public bool IsReadyToRecon { get => isReadyToRecon; set => isReadyToRecon = value; }
        public int RowHash { get => rowHash; set => rowHash = value; }
        public int HeaderHash { get => headerHash; set => headerHash = value; }
        public int TableHash { get => tableHash; set => tableHash = value; }
        public int SumRowHash { get => sumRowHash; set => sumRowHash = value; }
        public int SumTableHash { get => sumTableHash; set => sumTableHash = value; }
        public DateTime CreatedOn { get => createdOn; set => createdOn = value; }
        public DateTime LastModifiedOn { get => lastModifiedOn; set => lastModifiedOn = value; }
        public string Usercode { get => usercode; set => usercode = value; }
        public string ClientCode { get => clientCode; set => clientCode = value; }
        public string LastModifiedBy { get => lastModifiedBy; set => lastModifiedBy = value; }
        public DateTime OriginalDocDate { get => originalDocDate; set => originalDocDate = value; }
        public string Status { get => status; set => status = value; }
    }
    /// <summary>
    /// Holds one GSTR3B detail row with ExtTransId and DtlSrno as short ids. ReturnPeriod and Fy
    /// are strings, and CreatedOn is its only DateTime member.
    /// </summary>
    public class GSTR3BInfoEntity
    {
        private short extTransId;
        private short dtlSrno;
        private short detType;
        private string ctin;
        private string usercode;
        private string clientCode;
        /// <summary>
        /// The tax heads and the LowerRateAmt, ZeroRatedAmt, NilRatedAmt and ExemptAmt values are
        /// stored independently, and TaxableValue is not their sum unless the caller makes it so.
        /// </summary>
        private double igst;
        private double cgst;
        private double sgst;
        private double cess;
        private double lowerRateAmt;
        private double zeroRatedAmt;
        private double nilRatedAmt;
        private double exemptAmt;
        private double taxableValue;
        /// <summary>
        /// TxblType and Place are short codes. No list of valid values exists in this class, so any
        /// short is accepted.
        /// </summary>
        private short txblType;
        private short place;
        private string fy;
        private bool is6_1;
        /// <summary>
        /// These flags start false. IsGstReminder and IsGstReminder1A are separate members, and
        /// setting one does not affect the other.
        /// </summary>
        private bool isGstReminder;
        private bool isGstReminder1A;
        private bool isGstr1Flg;
        private bool isItcTotalFlg;
        /// <summary>
        /// SrnoFromSource, Sourcerefid, SemiType and the SRTable pair are ints, wider than the
        /// short ids at the top of the class.
        /// </summary>
        private int srnoFromSource;
        private int sourcerefid;
        private int semiType;
        private int sRTable;
        private int sRTableSrno;
        private int rowHash;
        /// <summary>
        /// ReturnPeriod is a string with no format check, unlike the DateTime ReturnPeriod of
        /// GSTR2AInfoEntity.
        /// </summary>
        private string returnPeriod;
        private string destRef;
        private DateTime createdOn;
        private string status;

        // Public properties over the fields above, for EF and the repositories.
        public short ExtTransId { get => extTransId; set => extTransId = value; }
        public short DtlSrno { get => dtlSrno; set => dtlSrno = value; }
        public short DetType { get => detType; set => detType = value; }
        public string Ctin { get => ctin; set => ctin = value; }
        public string Usercode { get => usercode; set => usercode = value; }
        public string ClientCode { get => clientCode; set => clientCode = value; }
        public double Igst { get => igst; set => igst = value; }
        public double Cgst { get => cgst; set => cgst = value; }
        public double Sgst { get => sgst; set => sgst = value; }
        public double Cess { get => cess; set => cess = value; }
        public double LowerRateAmt { get => lowerRateAmt; set => lowerRateAmt = value; }
        public double ZeroRatedAmt { get => zeroRatedAmt; set => zeroRatedAmt = value; }
        public double NilRatedAmt { get => nilRatedAmt; set => nilRatedAmt = value; }
        public double ExemptAmt { get => exemptAmt; set => exemptAmt = value; }
        public double TaxableValue { get => taxableValue; set => taxableValue = value; }
        public short TxblType { get => txblType; set => txblType = value; }
        public short Place { get => place; set => place = value; }
        public string Fy { get => fy; set => fy = value; }
        public bool Is6_1 { get => is6_1; set => is6_1 = value; }
        public bool IsGstReminder { get => isGstReminder; set => isGstReminder = value; }
        public bool IsGstReminder1A { get => isGstReminder1A; set => isGstReminder1A = value; }
        public bool IsGstr1Flg { get => isGstr1Flg; set => isGstr1Flg = value; }
        public bool IsItcTotalFlg { get => isItcTotalFlg; set => isItcTotalFlg = value; }
        public int SrnoFromSource { get => srnoFromSource; set => srnoFromSource = value; }
        public int Sourcerefid { get => sourcerefid; set => sourcerefid = value; }
        public int SemiType { get => semiType; set => semiType = value; }
        public int SRTable { get => sRTable; set => sRTable = value; }
        public int SRTableSrno { get => sRTableSrno; set => sRTableSrno = value; }
        public int RowHash { get => rowHash; set => rowHash = value; }
        public string ReturnPeriod { get => returnPeriod; set => returnPeriod = value; }
        public string DestRef { get => destRef; set => destRef = value; }
        public DateTime CreatedOn { get => createdOn; set => createdOn = value; }
        public string Status { get => status; set => status = value; }
    }
    /// <summary>
    /// Holds one GSTR4 annual row. ReturnMonth, ReturnYear and Period describe timing separately
    /// and are not checked against each other, so ReturnMonth 13, or a Period in a different year,
    /// is accepted.
    /// </summary>
    public class GSTR4AnnualInfoEntity
    {
        private short extTransId;
        private short regularStart;
        private short maximumStart;
        private string usercode;
        private string clientcode;
        private string gstin;
        private string legalName;
        private string financialYear;
        private string status;
        private double taxableValue;
        private double totalTax;
        private double IGST;
        private double CGST;
        private double SGST;
        /// <summary>
        /// Norm is a double and IfNorm an int, and no rule links the two.
        /// </summary>
        private double norm;
        private short returnMonth;
        private short returnYear;
        private short tableNo;
        /// <summary>
        /// Error, Manual, Pj, Approved and ChangeTable4 all default to false on a new instance.
        /// </summary>
        private bool error;
        private bool manual;
        private bool pj;
        private bool approved;
        private bool changeTable4;
        /// <summary>
        /// ReleaseCount and ReleaseCountJSON are independent counters, so incrementing one leaves
        /// the other unchanged. Countitc is likewise an unbounded int.
        /// </summary>
        private int releaseCount;
        private int releaseCountJSON;
        private int ifNorm;
        private int sourcerefid;
        private int countitc;
        /// <summary>
        /// Period and Chargefrom are non-nullable DateTimes and read DateTime.MinValue until
        /// assigned.
        /// </summary>
        private DateTime period;
        private DateTime chargefrom;
        private string destRef;
        /// <summary>
        /// DetailMonth and From4b1 are free strings with no format check.
        /// </summary>
        private string detailMonth;
        private string from4b1;

        // Public properties over the fields above, for EF and the repositories.
        public short ExtTransId { get => extTransId; set => extTransId = value; }
        public short RegularStart { get => regularStart; set => regularStart = value; }
        public short MaximumStart { get => maximumStart; set => maximumStart = value; }
        public string Usercode { get => usercode; set => usercode = value; }
        public string Clientcode { get => clientcode; set => clientcode = value; }
        public string Gstin { get => gstin; set => gstin = value; }
        public string LegalName { get => legalName; set => legalName = value; }
        public string FinancialYear { get => financialYear; set => financialYear = value; }
        public string Status { get => status; set => status = value; }
        public double TaxableValue { get => taxableValue; set => taxableValue = value; }
        public double TotalTax { get => totalTax; set => totalTax = value; }
        public double Norm { get => norm; set => norm = value; }
        public short ReturnMonth { get => returnMonth; set => returnMonth = value; }
        public short ReturnYear { get => returnYear; set => returnYear = value; }
        public short TableNo { get => tableNo; set => tableNo = value; }
        public bool Error { get => error; set => error = value; }
        public bool Manual { get => manual; set => manual = value; }
        public bool Pj { get => pj; set => pj = value; }
        public bool Approved { get => approved; set => approved = value; }
        public bool ChangeTable4 { get => changeTable4; set => changeTable4 = value; }
        public int ReleaseCount { get => releaseCount; set => releaseCount = value; }
        public int ReleaseCountJSON { get => releaseCountJSON; set => releaseCountJSON = value; }
        public int IfNorm { get => ifNorm; set => ifNorm = value; }
        public int Sourcerefid { get => sourcerefid; set => sourcerefid = value; }
        public int Countitc { get => countitc; set => countitc = value; }
        public DateTime Period { get => period; set => period = value; }
        public DateTime Chargefrom { get => chargefrom; set => chargefrom = value; }
        public string DestRef { get => destRef; set => destRef = value; }
        public string DetailMonth { get => detailMonth; set => detailMonth = value; }
        public string From4b1 { get => from4b1; set => from4b1 = value; }
    }
    /// <summary>
    /// Holds one GSTR9 row with ReturnYear, ReturnQuarter and ReturnMonth as shorts next to a
    /// DateTime Period, and none of them is checked against the others. Its creation time is
    /// CreateOn rather than CreatedOn, and its ready flag is IsReadyToReconcile rather than
    /// IsReadyToRecon. Mappings that match members by name across classes miss these.
    /// </summary>
    public class GSTR9InfoEntity
    {
        private short extTransId;
        private short returnYear;
        private short returnQuarter;
        private short tableNo;
        private string destRef;
        private string fromGstin;
        private string fromName;
        /// <summary>
        /// TaxableValuePlus12A is stored on its own and is not computed from TaxableValue.
        /// </summary>
        private double taxableValue;
        private double taxableValuePlus12A;
        private double totalTax;
        private double totalTaxLiabilityUnderReverseCharge;
        /// <summary>
        /// Interest and LateFee are plain doubles, and negative values are accepted.
        /// </summary>
        private double interest;
        private double lateFee;
        private short returnMonth;
        private short rowNo;
        private bool isError;
        private bool isPending;
        private bool isReminder;
        private bool isUpdItc;
        private bool isReadyToReconcile;
        /// <summary>
        /// The ITC amounts are stored, not derived. With ItcAvailedAmount 100 and ItcReversedAmount
        /// 30, NetItcAmount is 70 only if the caller assigns 70.
        /// </summary>
        private double unreconciledItcAmount;
        private double toBeCarriedForwardAmount;
        private double itcAvailedAmount;
        private double itcReversedAmount;
        private double netItcAmount;
        /// <summary>
        /// SrnoToSource is an int, and its name says To where the other classes use SrnoFromSource.
        /// </summary>
        private int srnoToSource;
        private int rowHash;
        private DateTime period;
        private DateTime createOn;
        private string legalName;
        private string remark;
        /// <summary>
        /// TableName is a string alongside the short TableNo, and the two are not synchronised.
        /// </summary>
        private string tableName;
        private string status;

        // Public properties over the fields above, for EF and the repositories.
        public short ExtTransId { get => extTransId; set => extTransId = value; }
        public short ReturnYear { get => returnYear; set => returnYear = value; }
        public short ReturnQuarter { get => returnQuarter; set => returnQuarter = value; }
        public short TableNo { get => tableNo; set => tableNo = value; }
        public string DestRef { get => destRef; set => destRef = value; }
        public string FromGstin { get => fromGstin; set => fromGstin = value; }
        public string FromName { get => fromName; set => fromName = value; }
        public double TaxableValue { get => taxableValue; set => taxableValue = value; }
        public double TaxableValuePlus12A { get => taxableValuePlus12A; set => taxableValuePlus12A = value; }
        public double TotalTax { get => totalTax; set => totalTax = value; }
        public double TotalTaxLiabilityUnderReverseCharge { get => totalTaxLiabilityUnderReverseCharge; set => totalTaxLiabilityUnderReverseCharge = value; }
        public double Interest { get => interest; set => interest = value; }
        public double LateFee { get => lateFee; set => lateFee = value; }
        public short ReturnMonth { get => returnMonth; set => returnMonth = value; }
        public short RowNo { get => rowNo; set => rowNo = value; }
        public bool IsError { get => isError; set => isError = value; }
        public bool IsPending { get => isPending; set => isPending = value; }
        public bool IsReminder { get => isReminder; set => isReminder = value; }
        public bool IsUpdItc { get => isUpdItc; set => isUpdItc = value; }
        public bool IsReadyToReconcile { get => isReadyToReconcile; set => isReadyToReconcile = value; }
        public double UnreconciledItcAmount { get => unreconciledItcAmount; set => unreconciledItcAmount = value; }
        public double ToBeCarriedForwardAmount { get => toBeCarriedForwardAmount; set => toBeCarriedForwardAmount = value; }
        public double ItcAvailedAmount { get => itcAvailedAmount; set => itcAvailedAmount = value; }
        public double ItcReversedAmount { get => itcReversedAmount; set => itcReversedAmount = value; }
        public double NetItcAmount { get => netItcAmount; set => netItcAmount = value; }
        public int SrnoToSource { get => srnoToSource; set => srnoToSource = value; }
        public int RowHash { get => rowHash; set => rowHash = value; }
        public DateTime Period { get => period; set => period = value; }
        public DateTime CreateOn { get => createOn; set => createOn = value; }
        public string LegalName { get => legalName; set => legalName = value; }
        public string Remark { get => remark; set => remark = value; }
        public string TableName { get => tableName; set => tableName = value; }
        public string Status { get => status; set => status = value; }
    }
    /// <summary>
    /// Holds one GSTR9 table 8A row. Table identity appears four ways: ReturnTable as a short,
    /// TableNo as a string, and TablenoIntFromSource and TableSrnoFromSource as ints. Invoice type
    /// appears twice, InvType as a string and InvTypeInt as a short. Nothing keeps any of these in
    /// step.
    /// </summary>
    public class GSTR9Table8AInfoEntity
    {
        private short extTransId;
        private short returnYear;
        private short returnQuarter;
        private short returnTable;
        private string destRef;
        private string fromGstin;
        private string fromName;
        /// <summary>
        /// MonthYear is a DateTime here, unlike the string MonthYear of GSTR2BInfoEntity.
        /// </summary>
        private DateTime monthYear;
        private string invType;
        private DateTime docDate;
        private string usercode;
        private string clientCode;
        private string sourceRef;
        private DateTime createdOn;
        private double taxableValue;
        private double igst;
        private double cgst;
        private double sgst;
        private double cess;
        private double itcAvIgst;
        private double itcAvCgst;
        private short invTypeInt;
        private short srnoFromSource;
        private short rowNo;
        private bool isError;
        private bool isReminder;
        private bool isUpdItc;
        private bool isReconcile;
        private bool isPending;
        /// <summary>
        /// NoOfTable4A and No are ints with no bounds and no link to RowNo.
        /// </summary>
        private int noOfTable4A;
        private int no;
        private int tablenoIntFromSource;
        private int tableSrnoFromSource;
        private int rowHash;
        /// <summary>
        /// The class does not order FromPeriod and ToPeriod, so a ToPeriod earlier than FromPeriod
        /// is stored without complaint. Both read DateTime.MinValue until set.
        /// </summary>
        private DateTime fromPeriod;
        private DateTime toPeriod;
        private string fy;
        /// <summary>
        /// InvoiceNo is text, so leading zeros and letters are kept.
        /// </summary>
        private string invoiceNo;
        private string remarks;
        private string tableNo;
        private string status;
        private string lastModifiedBy;

        // Public properties over the fields above, for EF and the repositories.
        public short ExtTransId { get => extTransId; set => extTransId = value; }
        public short ReturnYear { get => returnYear; set => returnYear = value; }
        public short ReturnQuarter { get => returnQuarter; set => returnQuarter = value; }
        public short ReturnTable { get => returnTable; set => returnTable = value; }
        public string DestRef { get => destRef; set => destRef = value; }
        public string FromGstin { get => fromGstin; set => fromGstin = value; }
        public string FromName { get => fromName; set => fromName = value; }
        public DateTime MonthYear { get => monthYear; set => monthYear = value; }
        public string InvType { get => invType; set => invType = value; }
        public DateTime DocDate { get => docDate; set => docDate = value; }
        public string Usercode { get => usercode; set => usercode = value; }
        public string ClientCode { get => clientCode; set => clientCode = value; }
        public string SourceRef { get => sourceRef; set => sourceRef = value; }
        public DateTime CreatedOn { get => createdOn; set => createdOn = value; }
        public double TaxableValue { get => taxableValue; set => taxableValue = value; }
        public double Igst { get => igst; set => igst = value; }
        public double Cgst { get => cgst; set => cgst = value; }
        public double Sgst { get => sgst; set => sgst = value; }
        public double Cess { get => cess; set => cess = value; }
        public double ItcAvIgst { get => itcAvIgst; set => itcAvIgst = value; }
        public double ItcAvCgst { get => itcAvCgst; set => itcAvCgst = value; }
        public short InvTypeInt { get => invTypeInt; set => invTypeInt = value; }
        public short SrnoFromSource { get => srnoFromSource; set => srnoFromSource = value; }
        public short RowNo { get => rowNo; set => rowNo = value; }
        public bool IsError { get => isError; set => isError = value; }
        public bool IsReminder { get => isReminder; set => isReminder = value; }
        public bool IsUpdItc { get => isUpdItc; set => isUpdItc = value; }
        public bool IsReconcile { get => isReconcile; set => isReconcile = value; }
        public bool IsPending { get => isPending; set => isPending = value; }
        public int NoOfTable4A { get => noOfTable4A; set => noOfTable4A = value; }
        public int No { get => no; set => no = value; }
        public int TablenoIntFromSource { get => tablenoIntFromSource; set => tablenoIntFromSource = value; }
        public int TableSrnoFromSource { get => tableSrnoFromSource; set => tableSrnoFromSource = value; }
        public int RowHash { get => rowHash; set => rowHash = value; }
        public DateTime FromPeriod { get => fromPeriod; set => fromPeriod = value; }
        public DateTime ToPeriod { get => toPeriod; set => toPeriod = value; }
        public string Fy { get => fy; set => fy = value; }
        public string InvoiceNo { get => invoiceNo; set => invoiceNo = value; }
        public string Remarks { get => remarks; set => remarks = value; }
        public string TableNo { get => tableNo; set => tableNo = value; }
        public string Status { get => status; set => status = value; }
        public string LastModifiedBy { get => lastModifiedBy; set => lastModifiedBy = value; }
    }
}
