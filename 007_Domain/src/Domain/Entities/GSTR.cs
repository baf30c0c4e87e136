using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// Record for one purchase line pulled for reconciliation; every field is private with no
    /// accessors, so values can only be set or read from inside this class.
    /// </summary>
    public class GSTR2AInfoEntity
    {
        private short entryType;
        private short extTransId;
        private short sourceType;
        private string fromGstin;
        private int sourceRef;
        private string destRef;
        private string usercode;
        private DateTime createdOn;
        private string clientCode;
        private DateTime lastModifiedOn;
        private string lastModifiedBy;
        private string fy;
        private string tranType;
        private string docType;
        /// <summary>
        /// Amounts are double, so sums of many lines can pick up binary rounding and should be
        /// rounded before comparing with portal totals.
        /// </summary>
        private double taxableValue;
        private double valueWithTax;
        private double totalIGST;
        private double totalCGST;
        private double sumOfCess;
        private double sumOfTCSAmt;
        private double totalIGSTeligible;
        private double totalCGSTeligible;
        private double totalIGSTineligible;
        private double totalCGSTineligible;
        private double totalSGSTineligible;
        private string ifGstin;
        /// <summary>
        /// A short holds a date only as a number, which is separate from the DateTime docDate1
        /// below; the two are not kept in step by this class.
        /// </summary>
        private short docDate;
        private short itcAvailable;
        private short isGstrFlg;
        private bool isError;
        private bool isReminder;
        private bool isUpdItc;
        private bool isAggrSumm;
        private bool isAggrCrDbSumm;
        private bool isPending;
        private int nooftable4e;
        private int nooftable4g;
        private int nooftable4Igst;
        private int nooftable5;
        private int nooftable6;
        /// <summary>
        /// DateTime is a value type, so an unset period reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
        private DateTime returnPeriod;
        private DateTime docDate1;
        private string formStatus;
        private string exportMonth;
        private string minYr;
        private string maxYr;
        private string timeSpan;
        private DateTime timestamp;
        /// <summary>
        /// Stored as a double with no range check; nothing here stops a negative value or one above
        /// 100.
        /// </summary>
        private double diffPercentage;
        private bool isReadyToRecon;
        private string diffReason;
        private DateTime modifiedOn;
        private string modifiedBy;
        private string status;
    }
    /// <summary>
    /// Record for one purchase line of the auto-drafted statement, carrying both the supplier
    /// figures and the eligible credit per tax head.
    /// </summary>
    public class GSTR2BInfoEntity
    {
        private short extTransId;
        private short salesSheetExtTransId;
        private short errorRowNo;
        private string sourceRef;
        private int sourceId;
        private string destRef;
        private string CustomerErrorListExportPath;
        private string salesSheetClientCode;
        private DateTime salesSheetCreatedOn;
        private string salesSheetGstin;
        private DateTime salesSheetTimestamp;
        private string gstin;
        private DateTime docDate;
        private string legalName;
        private string monthYear;
        private string docType;
        private string supplyType;
        private string pos;
        private double taxableValue;
        private double igst;
        private double cgst;
        private double sgst;
        private double csTax;
        private double itcAvIgst;
        private double itcAvCgst;
        private double itcAvSgst;
        private double itcAvCs;
        private double totalTax;
        private double invoiceValue;
        private string itcEligibility;
        private double rate;
        private bool isError;
        private string reason;
        private short docTypeInt;
        private short tableIdInt;
        private short srnoFromSource;
        private bool ofsflg;
        private bool isSummary;
        private bool isReminder;
        private bool isUpdItc;
        private bool isPending;
        private bool isReadyToRecon;
        /// <summary>
        /// The hash fields are plain ints, so two different rows can share a value; equal hashes do
        /// not prove the rows are equal.
        /// </summary>
        private int rowHash;
        private int headerHash;
        private int tableHash;
        private int sumRowHash;
        private int sumTableHash;
        private DateTime createdOn;
        private DateTime lastModifiedOn;
        private string usercode;
        private string clientCode;
        private string lastModifiedBy;
        /// <summary>
        /// Kept apart from docDate so the date as first received is still available after docDate
        /// is changed.
        /// </summary>
        private DateTime originalDocDate;
        private string status;
    }
    /// <summary>
    /// Record for one line of the monthly summary return; the return period is kept as text here,
    /// not as a DateTime.
    /// </summary>
    public class GSTR3BInfoEntity
    {
        private short extTransId;
        private short dtlSrno;
        private short detType;
        private string ctin;
        private string usercode;
        private string clientCode;
        private double igst;
        private double cgst;
        private double sgst;
        private double cess;
        private double lowerRateAmt;
        private double zeroRatedAmt;
        private double nilRatedAmt;
        private double exemptAmt;
        private double taxableValue;
        private short txblType;
        private short place;
        private string fy;
        /// <summary>
        /// Field names that start with a digit after a letter are allowed in C#; this one cannot be
        /// shortened to start with the digit.
        /// </summary>
        private bool is6_1;
        private bool isGstReminder;
        private bool isGstReminder1A;
        private bool isGstr1Flg;
        private bool isItcTotalFlg;
        private int srnoFromSource;
        private int sourcerefid;
        private int semiType;
        private int sRTable;
        private int sRTableSrno;
        private int rowHash;
        private string returnPeriod;
        private string destRef;
        private DateTime createdOn;
        private string status;
    }
    /// <summary>
    /// Record for one row of the annual composition return; month and year are held as separate
    /// shorts next to the DateTime period.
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
        private double norm;
        private short returnMonth;
        private short returnYear;
        private short tableNo;
        private bool error;
        private bool manual;
        private bool pj;
        private bool approved;
        private bool changeTable4;
        /// <summary>
        /// Two separate counters; nothing in this class keeps them equal.
        /// </summary>
        private int releaseCount;
        private int releaseCountJSON;
        private int ifNorm;
        private int sourcerefid;
        private int countitc;
        private DateTime period;
        private DateTime chargefrom;
        private string destRef;
        private string detailMonth;
        private string from4b1;
    }
    /// <summary>
    /// Record for one row of the annual return, holding credit availed, reversed, net and
    /// carried-forward amounts side by side.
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
        private double taxableValue;
        private double taxableValuePlus12A;
        private double totalTax;
        private double totalTaxLiabilityUnderReverseCharge;
        private double interest;
        private double lateFee;
        private short returnMonth;
        private short rowNo;
        private bool isError;
        private bool isPending;
        private bool isReminder;
        private bool isUpdItc;
        private bool isReadyToReconcile;
        private double unreconciledItcAmount;
        private double toBeCarriedForwardAmount;
        private double itcAvailedAmount;
        private double itcReversedAmount;
        /// <summary>
        /// Stored, not derived, so it is not recomputed from itcAvailedAmount and itcReversedAmount
        /// when either changes.
        /// </summary>
        private double netItcAmount;
        private int srnoToSource;
        private int rowHash;
        private DateTime period;
        private DateTime createOn;
        private string legalName;
        private string remark;
        private string tableName;
        private string status;
    }
    /// <summary>
    /// Record for one supplier invoice line behind table 8A of the annual return.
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
        private int noOfTable4A;
        private int no;
        private int tablenoIntFromSource;
        private int tableSrnoFromSource;
        private int rowHash;
        private DateTime fromPeriod;
        private DateTime toPeriod;
        private string fy;
        private string invoiceNo;
        private string remarks;
        /// <summary>
        /// Held as text, while tablenoIntFromSource holds the number from the source as an int.
        /// </summary>
        private string tableNo;
        private string status;
        private string lastModifiedBy;
    }
}
