using Controller.DTOs;
using Controller.Interfaces;
using Controller.Services;
using CrossCutting;
using Domain.Enums;
using Domain.Helper;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    public partial class CSR_PymtRcptRegColumnar : IScreenReport
    {
        /// <summary>
        /// Upper bound on the number of columns this columnar register lays out; column lists built
        /// for it are expected to stay within this count.
        /// </summary>
        private const int MAX_COLUMNS = 44;
        private RepOptionsDTO m_RepOpt;
        private int m_VoucherType;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        private bool m_ExportToExcel;
        private bool m_PrintGSTCategoryWise;
        private bool m_DetailedPrint;
        private bool m_PrintRefs;
        private bool m_ShowOption1;
        private bool m_ShowOption2;
        /// <summary>
        /// Running totals of the payment and receipt sides, accumulated while rows are produced, so
        /// they must be reset before each new generation.
        /// </summary>
        private double m_TotalPayments;
        private double m_TotalReceipts;
        /// <summary>
        /// Shared across all instances and never reassigned after type initialisation; membership
        /// is tested per row, so duplicates have no effect.
        /// </summary>
        private static readonly HashSet<int> SALE_RETURN_CFOP;
        public RepOptionsDTO RepOpt { get; set; }
        /// <summary>
        /// Evaluated on every read rather than returning the stored field, so each access rebuilds
        /// the field list.
        /// </summary>
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        private List<AccRegFldDTO> m_RepFlds;
        /// <summary>
        /// Static, so switching it on affects every instance of this report in the process.
        /// </summary>
        private static bool m_dumpInfo = false;
    }
    public partial class CSR_QueryMaster : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        /// <summary>
        /// Created once per report instance and kept for its lifetime so repeated configuration
        /// lookups reuse the same service.
        /// </summary>
        private readonly MastConfigService _cachedCfgServ = new MastConfigService();
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_QueryOnGSTIN : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        /// <summary>
        /// Starts at 1, so the report has a sort order even when the caller never sets one.
        /// </summary>
        private int m_SortBy = 1;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_RCMDailyDet : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        private int m_Month;
        private string m_RCMName;
        private string m_ReportTitle;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_RCMMonthly : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        private int m_EntryType;
        private string m_RCMName;
        private string m_ReportTitle;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_RCMSum : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_ReconBook_3B2A2B : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_ReconGSTandAcc : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_ReconVchWiseVAT : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        /// <summary>
        /// Zero until a branch is chosen.
        /// </summary>
        private int m_BranchCode = 0;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_Recon_ITC_ClaimVsUtilized : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_ReconcileSalesR13B : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        /// <summary>
        /// Bit mask kept as a long; it combines with other long flag values without a narrowing
        /// cast.
        /// </summary>
        private const long FLAGS = 0x0080FF;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_Reconcile_2A_2B_PartyWise : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;

        /// <summary>
        /// Unlike the auto-properties in sibling reports, this one is backed by the private field,
        /// so code reading the field sees what callers assign.
        /// </summary>
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        /// <summary>
        /// Column cap for this party-wise reconciliation, much smaller than the payment/receipt
        /// register's.
        /// </summary>
        private const int MAX_COLUMNS = 15;
        private int CGSTCessIdx = 0;
        /// <summary>
        /// Mask values applied to miscellaneous voucher flags, one for the purchase side and one
        /// for the sale side; they differ, so the two sides ignore different flag bits.
        /// </summary>
        private const long checkMiscVchFlagPurchIgnore = 7697919L;
        private const long checkMiscVchFlagSaleIgnore = 255L;
        /// <summary>
        /// Two running totals, indexed 0 and 1; any other index throws.
        /// </summary>
        private double[] amtTotalCol = new double[2];
        private bool debitMinusEnabled;
        private bool ignoreZeroVchType;
    }
    public partial class CSR_Reconcile_2A_2B_VchWise : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        private bool showSummary;
        private double[] amtTotalCol = new double[2];
    }
    public partial class CSR_Reconcile_GSTR3B : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_Reconcile_RCM_PaidVsClaimed : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_SPAPartyItemCol : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<AccRegFldDTO> m_RepFlds;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        private bool m_showTransactions;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        /// <summary>
        /// Three caps: the full layout, the layout without values, and the layout with
        /// transactions. The two smaller ones are equal at 15.
        /// </summary>
        private const int MAX_COLUMNS = 40;
        private const int MAX_COLUMNS_NOVAL = 15;
        private const int MAX_COLUMNS_WITHTRAN = 15;
        private readonly IPrintRepository _printRepo;
    }
    public partial class CSR_SaleTypeSumDetGST : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_SaleTypeSumGST : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_SchemeDet : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        private int m_SortBy;
        private SchemeMasterDTO m_SchemeDTO;
        private bool m_PrintDetails;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        private readonly MastConfigService _cachedCfgServ = new MastConfigService();
    }
    public partial class CSR_StkTfrReg : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private int m_GroupBy;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        private bool m_PrintValues;
        private bool m_PrintGodown;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_StockAgeing_FIFO : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        /// <summary>
        /// Five ageing break points, all zero until configured. The count actually in use is kept
        /// separately, so entries past it are ignored.
        /// </summary>
        private int[] m_Brk = { 0, 0, 0, 0, 0 };
        private int m_MaxBrks = 0;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_StockAlpha : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private int m_dpDigits;
        /// <summary>
        /// Format bits start cleared, so no format option is active by default.
        /// </summary>
        private long m_Format = 0L;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_StockGrouped : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private int m_dpDigits;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_StockItemOnMCs : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private int m_dpDigits;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        private long m_MasterConsumableID = 0;

        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_StockJournal : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private int m_GroupBy;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        private bool m_PrintValues;
        private bool m_PrintRefs;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_StockLedgerMRP : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private int m_dpDigits;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        private double m_totOpenQty;
        private double m_totOpenValue;
        private double m_totPurchQty;
        private double m_totPurchValue;
        private string FetchFromDate;
        private string FetchToDate;
        private int FetchItemId;
        private int FetchItemBatchId;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_StockStatusColumnar : IScreenReport
    {
        /// <summary>
        /// Public so other code can size layouts to the same limits. Each lower cap applies when
        /// values or batches are left out.
        /// </summary>
        public const int MAX_COLUMNS = 99;
        public const int MAX_COLUMNS_NOVAL = 63;
        private const int MAX_COLUMNS_NOBAT = 18;
        private readonly IPrintRepository _printRepo;
        private List<AccRegFldDTO> m_RepFlds;
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        string m_PrintingMethod;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_StockStatusParam : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private int m_dpDigits;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        private int m_OpenBin;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public class StockParamConfig
    {
        private string m_M1FldName;
        private int m_M1Width;
    }
    public partial class CSR_SubAccLedger : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        private int m_AccountType;
        private readonly TranServices _tranSr = new TranServices();
        private double m_DrAmt;
        private double m_CrAmt;
        /// <summary>
        /// 0 by default; consolidated view defaults to on and summary-only to off, stored as ints
        /// rather than bools.
        /// </summary>
        private int m_DaysAtDrCol = 0;
        private int m_ConsolidatedView = 1;
        private int m_SummaryOnly = 0;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_TDSAudit : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_TDSPendingRef : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_TDS_26QDet : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_TDS_TCS_Credit_Received : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        /// <summary>
        /// Starts empty; a second add under the same key would throw.
        /// </summary>
        private Dictionary<string, string> Reason_206DEA_Dict = new Dictionary<string, string>();
        private IMasterServiceRepository _msRepo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_TaxRateWiseStock : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private int m_dpDigits;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_Tds_26q : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_Temp4 : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_TrialBalAlpha : IScreenReport
    {
        private const int MAX_COLUMNS = 15;
        private RepOptionsDTO m_RepOpt;
        private int m_DetailReport;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_TrialBalGrouped : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private const int MAX_COLUMNS = 15;
        private int m_DetailReport;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_TurnoverDet : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private int m_PrintFlag;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_UnbilledParties : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private int m_Shown;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_ValidatePartyTIN : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        // TIN entries
        private HashSet<long> distinctTINFound = new HashSet<long>();
        private HashSet<long> unknownStateTINs = new HashSet<long>();
        private readonly HashSet<long> ExportTINEntries = new HashSet<long>();
        private Dictionary<long, int> mastPartySerialMap = new Dictionary<long, int>();
        /// <summary>
        /// Counter that must be zeroed before the report is regenerated, or it keeps growing across
        /// runs.
        /// </summary>
        private int CountInvalidTINs = 0;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
    public partial class CSR_VchStat : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        private readonly TranServices _trnServ = new TranServices();

        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
    }
}
