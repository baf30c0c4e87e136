using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a payment or receipt: Date1 date, C1 voucher type, C2 voucher no.,
        /// C3 party, I1 = 1 for a payment, 0 for a receipt, D1 amount, then D2 on: its amount
        /// under each column chosen (names in the options' GeneralList2Col, at most MAX_COLUMNS),
        /// L1 voucher code.
        /// </summary>
        private static readonly string[] SRC_VCH = { "Date1", "C1", "C2", "C3" };
        private int m_ColCount;

        private void reset()
        {
            m_TotalPayments = m_TotalReceipts = 0;
            m_ColCount = m_RepOpt.GeneralList2Col == null ? 0 : Math.Min(MAX_COLUMNS, m_RepOpt.GeneralList2Col.Count);
            m_DetailedPrint = m_RepOpt.FullDet;
            m_PrintRefs = m_RepOpt.PrintBillRefNar;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (m_FieldsInfo != null) return m_FieldsInfo;
            m_FieldsInfo = SR.Layout("@Date", "Vch. Type", "Vch. No.", "Party", "#Receipt", "#Payment");
            for (int i = 0; i < m_ColCount; i++) m_FieldsInfo.Add(SR.Amount(7 + i, m_RepOpt.GeneralList2Col[i], 1300));
            m_FieldsInfo.Add(SR.RateCol(7 + m_ColCount, "Net", 1400));
            return m_FieldsInfo;
        }

        /// <summary>
        /// Receipts and payments are summed apart; the net after each line is receipts less
        /// payments so far.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC_VCH);
            bool payment = SR.Lng(recordset, "I1") == 1;
            double amt = SR.Dbl(recordset, "D1");
            if (payment) m_TotalPayments += amt; else m_TotalReceipts += amt;
            v[4] = payment ? 0d : amt;
            v[5] = payment ? amt : 0d;
            for (int i = 0; i < m_ColCount; i++) v[6 + i] = SR.Dbl(recordset, "D" + (2 + i));
            v[6 + m_ColCount] = Math.Round(m_TotalReceipts - m_TotalPayments, 2);
            return SR.VchRow(recordset, "L1", v);
        }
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; RepOpt = p_RepOpt; m_FieldsInfo = null; }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a master found: C1 name, C2 alias, C3 group, C4 contact person, C5
        /// mobile, C6 city, L1 master code.
        /// </summary>
        private static readonly string[] SRC = { "C1", "C2", "C3", "C4", "C5", "C6" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Name", "Alias", "Group", "Contact Person", "Mobile", "City"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            SRRepDataDTO row = SR.Row(SR.Values(recordset, getFieldsInfo(), SRC));
            long code = SR.Lng(recordset, "L1");
            row.OnEnterInfo = new SROnEnterInfoDTO { MasterCode = code, ControlCode = code };
            return row;
        }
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; RepOpt = p_RepOpt; m_FieldsInfo = null; }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a party: C1 GSTIN, C2 party, C3 status on the portal.
        /// </summary>
        private static readonly string[] SRC = { "C1", "C2", null, null, "C3" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("GSTIN", "Party", "State Code", "PAN", "Status"));
        }

        /// <summary>
        /// A GSTIN starts with the two-digit state code, followed by the holder's PAN.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            string gstin = SR.Code(recordset, "C1");
            v[0] = gstin;
            v[2] = gstin.Length >= 2 ? gstin.Substring(0, 2) : "";
            v[3] = gstin.Length >= 12 ? gstin.Substring(2, 10) : "";
            return SR.Row(v);
        }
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a purchase under reverse charge, day by day: Date1 date, C1
        /// voucher no., C2 party, D1 amount, D2 tax.
        /// </summary>
        private static readonly string[] SRC = { "Date1", "C1", "C2", "D1", "D2", null };
        private DateTime? m_CurDay;
        private double m_DayTotal;

        private void reset() { m_CurDay = null; m_DayTotal = 0; m_Month = m_RepOpt.StartMonth; m_RCMName = m_RepOpt.MasterName1; m_ReportTitle = m_RepOpt.RepTitle; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("@Date", "Vch. No.", "Party", "#Amount", "#Tax", "%Day Total"));
        }

        /// <summary>
        /// The day's total runs over the purchases of the same date.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            DateTime? day = (DateTime?)v[0];
            if (day != m_CurDay) { m_CurDay = day; m_DayTotal = 0; }
            m_DayTotal = Math.Round(m_DayTotal + (double)v[3], 2);
            v[5] = m_DayTotal;
            return SR.VchRow(recordset, "L1", v);
        }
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a month: C1 month, D1 to D5 taxable value, IGST, CGST, SGST/UTGST
        /// and cess under reverse charge.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "C1" }, SR.GstSources(1));

        private void reset() { m_EntryType = m_RepOpt.EntryStatus; m_RCMName = m_RepOpt.MasterName1; m_ReportTitle = m_RepOpt.RepTitle; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout(SR.Join(new[] { "Month" }, SR.GST_HEADINGS)));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            SR.GstTotal(v, 1);
            return SR.Row(v);
        }
    }
    public partial class CSR_RCMSum : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; RepOpt = p_RepOpt; m_FieldsInfo = null; }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a party: C1 party, C2 GSTIN, D1 to D5 taxable value, IGST, CGST,
        /// SGST/UTGST and cess under reverse charge.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "C1", "C2" }, SR.GstSources(1));

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout(SR.Join(new[] { "Party", "GSTIN" }, SR.GST_HEADINGS)));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            SR.GstTotal(v, 2);
            return SR.Row(v);
        }
    }
    public partial class CSR_ReconBook_3B2A2B : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; RepOpt = p_RepOpt; m_FieldsInfo = null; }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line: C1 particulars, D1 as per books, D2 in GSTR-3B, D3 in
        /// GSTR-2A, D4 in GSTR-2B.
        /// </summary>
        private static readonly string[] SRC = { "C1", "D1", "D2", "D3", "D4" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Particulars", "#Books", "#GSTR-3B", "#GSTR-2A", "#GSTR-2B", "#Books - 3B", "#2B - 3B"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            v[5] = Math.Round((double)v[1] - (double)v[2], 2);
            v[6] = Math.Round((double)v[4] - (double)v[2], 2);
            return SR.Row(v);
        }
    }
    public partial class CSR_ReconGSTandAcc : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; RepOpt = p_RepOpt; m_FieldsInfo = null; }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a tax head: C1 head, D1 as per the GST returns, D2 as per the
        /// accounts.
        /// </summary>
        private static readonly string[] SRC = { "C1", "D1", "D2" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Particulars", "#As per GST", "#As per Accounts", "#Difference"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            double diff = Math.Round((double)v[1] - (double)v[2], 2);
            v[3] = diff;
            return SR.Row(v, diff == 0 ? 0 : SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS);
        }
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a voucher: Date1 date, C1 voucher no., C2 party, D1 tax as per
        /// books, D2 as per the return, I1 branch code, L1 voucher code.
        /// </summary>
        private static readonly string[] SRC = { "Date1", "C1", "C2", "D1", "D2", null, null };

        private void reset() { m_BranchCode = (int)m_RepOpt.tmpBranchCode; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("@Date", "Vch. No.", "Party", "#Tax (Books)", "#Tax (Return)", "#Difference", "Status"));
        }

        /// <summary>
        /// With a branch chosen only its vouchers are shown.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            if (m_BranchCode != 0 && SR.Lng(recordset, "I1") != m_BranchCode) return null;
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            double diff = Math.Round((double)v[3] - (double)v[4], 2);
            v[5] = diff;
            v[6] = diff == 0 ? "Matched" : "Mismatch";
            return SR.VchRow(recordset, "L1", v);
        }
    }
    public partial class CSR_Recon_ITC_ClaimVsUtilized : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; RepOpt = p_RepOpt; m_FieldsInfo = null; }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a tax head: C1 head, D1 ITC claimed, D2 ITC utilised.
        /// </summary>
        private static readonly string[] SRC = { "C1", "D1", "D2" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Tax Head", "#Claimed", "#Utilised", "#Balance"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            v[3] = Math.Round((double)v[1] - (double)v[2], 2);
            return SR.Row(v);
        }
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; RepOpt = p_RepOpt; m_FieldsInfo = null; }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a month: C1 month, D1 sales as per books, D2 in GSTR-1, D3 in
        /// GSTR-3B.
        /// </summary>
        private static readonly string[] SRC = { "C1", "D1", "D2", "D3" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Month", "#Books", "#GSTR-1", "#GSTR-3B", "#Books - GSTR-1", "#GSTR-1 - GSTR-3B"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            v[4] = Math.Round((double)v[1] - (double)v[2], 2);
            v[5] = Math.Round((double)v[2] - (double)v[3], 2);
            return SR.Row(v, (double)v[4] != 0 || (double)v[5] != 0 ? SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS : 0);
        }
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a party's document: C1 party, C2 GSTIN, I1 = 1 for a debit (or
        /// credit) note, L2 voucher type, D1 amount in GSTR-2A, D2 in GSTR-2B.
        /// </summary>
        private static readonly string[] SRC = { "C1", "C2", "D1", "D2", null };

        private void reset() { amtTotalCol = new double[2]; debitMinusEnabled = m_RepOpt.Bool1; ignoreZeroVchType = m_RepOpt.Bool2; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Party", "GSTIN", "#GSTR-2A", "#GSTR-2B", "#Difference"));
        }

        /// <summary>
        /// With debit-minus on, notes count negative; with ignore-zero on, documents without a
        /// voucher type are left out. amtTotalCol sums the 2A and 2B columns.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            if (ignoreZeroVchType && SR.Lng(recordset, "L2") == 0) return null;
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            if (debitMinusEnabled && SR.Lng(recordset, "I1") == 1) { v[2] = -(double)v[2]; v[3] = -(double)v[3]; }
            amtTotalCol[0] += (double)v[2];
            amtTotalCol[1] += (double)v[3];
            v[4] = Math.Round((double)v[2] - (double)v[3], 2);
            return SR.Row(v);
        }
    }
    public partial class CSR_Reconcile_2A_2B_VchWise : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        private bool showSummary;
        private double[] amtTotalCol = new double[2];

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a document: Date1 date, C1 invoice no., C2 party, C3 GSTIN, D1
        /// amount in GSTR-2A, D2 in GSTR-2B.
        /// </summary>
        private static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "D2", null, null };

        private void reset() { amtTotalCol = new double[2]; showSummary = !m_RepOpt.FullDet; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("@Date", "Invoice No.", "Party", "GSTIN", "#GSTR-2A", "#GSTR-2B", "#Difference", "Status"));
        }

        /// <summary>
        /// A document only in one of the two shows where it is missing; in summary mode matched
        /// documents are left out.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            double a = (double)v[4], b = (double)v[5], diff = Math.Round(a - b, 2);
            amtTotalCol[0] += a;
            amtTotalCol[1] += b;
            string status = a == 0 && b != 0 ? "Not in 2A" : b == 0 && a != 0 ? "Not in 2B" : Math.Abs(diff) < 1 ? "Matched" : "Mismatch";
            if (showSummary && status == "Matched") return null;
            v[6] = diff;
            v[7] = status;
            return SR.Row(v);
        }
    }
    public partial class CSR_Reconcile_GSTR3B : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; RepOpt = p_RepOpt; m_FieldsInfo = null; }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a GSTR-3B line: C1 section, C2 particulars, D1 as per books, D2 as
        /// filed.
        /// </summary>
        private static readonly string[] SRC = { "C1", "C2", "D1", "D2" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Section", "Particulars", "#Books", "#Filed", "#Difference"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            double diff = Math.Round((double)v[2] - (double)v[3], 2);
            v[4] = diff;
            return SR.Row(v, diff == 0 ? 0 : SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS);
        }
    }
    public partial class CSR_Reconcile_RCM_PaidVsClaimed : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; RepOpt = p_RepOpt; m_FieldsInfo = null; }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a month: C1 month, D1 tax paid under reverse charge, D2 ITC claimed
        /// of it.
        /// </summary>
        private static readonly string[] SRC = { "C1", "D1", "D2" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Month", "#RCM Paid", "#ITC Claimed", "#Not Claimed"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            v[3] = Math.Round((double)v[1] - (double)v[2], 2);
            return SR.Row(v);
        }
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a party: C1 party, then D1 on its quantity of each item chosen
        /// (names in the options' GeneralList2Col); with transactions or without values fewer
        /// columns fit.
        /// </summary>
        private int m_Cols;

        private void reset()
        {
            m_showTransactions = m_RepOpt.FullDet;
            int max = m_showTransactions ? MAX_COLUMNS_WITHTRAN : m_RepOpt.ShowVal ? MAX_COLUMNS : MAX_COLUMNS_NOVAL;
            m_Cols = m_RepOpt.GeneralList2Col == null ? 0 : Math.Min(max, m_RepOpt.GeneralList2Col.Count);
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (m_FieldsInfo != null) return m_FieldsInfo;
            m_FieldsInfo = SR.Layout("Party");
            for (int i = 0; i < m_Cols; i++) m_FieldsInfo.Add(SR.Amount(2 + i, m_RepOpt.GeneralList2Col[i], 1200));
            m_FieldsInfo.Add(SR.Amount(2 + m_Cols, "Total", 1300));
            return m_FieldsInfo;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = new List<object> { SR.Text(recordset, "C1") };
            double total = 0;
            for (int i = 1; i <= m_Cols; i++) { double x = SR.Dbl(recordset, "D" + i); total += x; v.Add(x); }
            v.Add(Math.Round(total, 3));
            return SR.Row(v);
        }
    }
    public partial class CSR_SaleTypeSumDetGST : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a sale: C1 sale type, Date1 date, C2 voucher no., C3 party, D1 to
        /// D5 taxable value, IGST, CGST, SGST/UTGST and cess, L1 voucher code.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "C1", "Date1", "C2", "C3" }, SR.GstSources(1));
        private string m_CurType;

        private void reset() { m_CurType = null; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout(SR.Join(new[] { "Sale Type", "@Date", "Vch. No.", "Party" }, SR.GST_HEADINGS)));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            if ((string)v[0] == m_CurType) v[0] = ""; else m_CurType = (string)v[0];
            SR.GstTotal(v, 4);
            return SR.VchRow(recordset, "L1", v);
        }
    }
    public partial class CSR_SaleTypeSumGST : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get; set; }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; RepOpt = p_RepOpt; m_FieldsInfo = null; }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a sale type: C1 sale type, L1 vouchers, D1 to D5 taxable value,
        /// IGST, CGST, SGST/UTGST and cess.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "C1", "L1" }, SR.GstSources(1), new string[] { null });

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout(SR.Join(new[] { "Sale Type", "!Vouchers" }, SR.GST_HEADINGS, new[] { "#Invoice Value" })));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            SR.GstTotal(v, 2);
            v[8] = Math.Round((double)v[2] + (double)v[7], 2);
            return SR.Row(v);
        }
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a scheme line: C1 scheme, C2 item, D1 quantity sold, D2 free
        /// quantity given, D3 discount given.
        /// </summary>
        private static readonly string[] SRC = { "C1", "C2", "D1", "D2", null, "D3" };
        private string m_CurScheme;

        private void reset() { m_CurScheme = null; m_SortBy = m_RepOpt.SummaryType; m_PrintDetails = m_RepOpt.FullDet; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Scheme", "Item", "%Qty Sold", "%Free Qty", "%Free %", "#Discount"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            if ((string)v[0] == m_CurScheme) v[0] = ""; else m_CurScheme = (string)v[0];
            v[4] = SR.Percent((double)v[3], (double)v[2]);
            return SR.Row(v);
        }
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a transfer line: Date1 date, C1 voucher no., C2 from material
        /// centre, C3 to material centre, C4 item, D1 quantity, D2 value, L1 voucher code.
        /// </summary>
        private void reset() { m_GroupBy = m_RepOpt.SummaryType; m_PrintValues = m_RepOpt.ShowVal; m_PrintGodown = m_RepOpt.PrintMC; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (m_FieldsInfo != null) return m_FieldsInfo;
            List<string> cols = new List<string> { "@Date", "Vch. No." };
            if (m_PrintGodown) { cols.Add("From"); cols.Add("To"); }
            cols.Add("Item");
            cols.Add("%Qty");
            if (m_PrintValues) cols.Add("#Value");
            return m_FieldsInfo = SR.Layout(cols.ToArray());
        }

        /// <summary>
        /// The material centres show with the godown option and the value with the values option.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<string> src = new List<string> { "Date1", "C1" };
            if (m_PrintGodown) { src.Add("C2"); src.Add("C3"); }
            src.Add("C4");
            src.Add("D1");
            if (m_PrintValues) src.Add("D2");
            return SR.VchRow(recordset, "L1", SR.Values(recordset, getFieldsInfo(), src.ToArray()));
        }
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a receipt of an item, oldest first within each item: C1 item,
        /// Date1 received on, D1 quantity received, D2 rate, D3 the item's total quantity issued.
        /// </summary>
        private string m_CurItem;
        private double m_Issued;

        private void reset()
        {
            int[] slabs = SR.AgeingSlabs();
            m_MaxBrks = Math.Min(m_Brk.Length, slabs.Length);
            for (int i = 0; i < m_MaxBrks; i++) m_Brk[i] = slabs[i];
            m_CurItem = null;
            m_Issued = 0;
        }

        private int[] limits()
        {
            int[] l = new int[m_MaxBrks];
            Array.Copy(m_Brk, l, m_MaxBrks);
            return m_MaxBrks > 0 ? l : SR.DEFAULT_AGEING_SLABS;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (m_FieldsInfo != null) return m_FieldsInfo;
            m_FieldsInfo = SR.Layout("Item", "@Received", "!Days", "%Qty in Stock", "#Value");
            m_FieldsInfo.AddRange(SR.AgeingSlabFields(6, limits()));
            return m_FieldsInfo;
        }

        /// <summary>
        /// First in, first out: the item's issues use up its oldest receipts first; what is left of
        /// a receipt is valued at its rate and put in the slab of its age.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            int[] lim = limits();
            string item = SR.Text(recordset, "C1");
            bool first = item != m_CurItem;
            if (first) { m_CurItem = item; m_Issued = SR.Dbl(recordset, "D3"); }
            double qty = SR.Dbl(recordset, "D1");
            double used = Math.Min(qty, Math.Max(0, m_Issued));
            m_Issued = Math.Round(m_Issued - used, 3);
            double left = Math.Round(qty - used, 3);
            double value = Math.Round(left * SR.Dbl(recordset, "D2"), 2);
            DateTime? date = SR.Date(recordset, "Date1");
            long days = SR.Days(SR.AsOn(m_RepOpt), date);
            List<object> v = new List<object> { first ? item : "", date, days, left, value };
            int slab = SR.Slab(lim, days);
            for (int i = 0; i <= lim.Length; i++) v.Add(i == slab ? value : 0d);
            return SR.Row(v);
        }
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an item in name order: C1 item, C2 unit, D1 closing quantity, D2
        /// closing value.
        /// </summary>
        private static readonly string[] SRC = { "C1", "C2", "D1", null, "D2" };

        private void reset() { m_dpDigits = m_RepOpt.Int3 > 0 ? m_RepOpt.Int3 : 3; m_Format = m_RepOpt.FormatType; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Item", "Unit", "%Quantity", "%Rate", "#Value"));
        }

        /// <summary>
        /// The quantity is shown to the decimal places set; the rate is value / quantity.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            double qty = Math.Round((double)v[2], Math.Min(6, m_dpDigits));
            v[2] = qty;
            v[3] = qty == 0 ? 0d : Math.Round((double)v[4] / qty, 2);
            return SR.Row(v);
        }
    }
    public partial class CSR_StockGrouped : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private int m_dpDigits;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line, group by group: I2 line kind (heading = a stock group,
        /// detail = an item, total = the group's total), C1 name, D1 closing quantity, D2 closing
        /// value.
        /// </summary>
        private static readonly string[] SRC = { "C1", "D1", "D2" };
        private double[] m_Tot;

        private void reset() { m_Tot = new double[2]; m_dpDigits = m_RepOpt.Int3 > 0 ? m_RepOpt.Int3 : 3; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Particulars", "%Quantity", "#Value"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            return SR.SectionLine(recordset, getFieldsInfo(), SRC, 1, m_Tot);
        }
    }
    public partial class CSR_StockItemOnMCs : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private int m_dpDigits;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        private long m_MasterConsumableID = 0;

        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an item's stock at a material centre: C1 item, C2 material centre,
        /// D1 quantity, D2 value.
        /// </summary>
        private static readonly string[] SRC = { "C1", "C2", "D1", "D2", null };
        private string m_CurItem;
        private double m_ItemQty;

        private void reset() { m_CurItem = null; m_ItemQty = 0; m_MasterConsumableID = m_RepOpt.tmpMCCode; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Item", "Material Centre", "%Quantity", "#Value", "%Item Total Qty"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            if ((string)v[0] == m_CurItem) v[0] = ""; else { m_CurItem = (string)v[0]; m_ItemQty = 0; }
            m_ItemQty = Math.Round(m_ItemQty + (double)v[2], 3);
            v[4] = m_ItemQty;
            return SR.Row(v);
        }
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a stock journal line: Date1 date, C1 voucher no., C2 item, D1
        /// quantity produced (or received), D2 quantity consumed (or issued), D3 value, C3
        /// reference, L1 voucher code.
        /// </summary>
        private void reset() { m_GroupBy = m_RepOpt.SummaryType; m_PrintValues = m_RepOpt.ShowVal; m_PrintRefs = m_RepOpt.PrintBillRefNar; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (m_FieldsInfo != null) return m_FieldsInfo;
            List<string> cols = new List<string> { "@Date", "Vch. No.", "Item", "%Produced", "%Consumed" };
            if (m_PrintValues) cols.Add("#Value");
            if (m_PrintRefs) cols.Add("Reference");
            return m_FieldsInfo = SR.Layout(cols.ToArray());
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<string> src = new List<string> { "Date1", "C1", "C2", "D1", "D2" };
            if (m_PrintValues) src.Add("D3");
            if (m_PrintRefs) src.Add("C3");
            return SR.VchRow(recordset, "L1", SR.Values(recordset, getFieldsInfo(), src.ToArray()));
        }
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns: I1 = 0 the opening line (D1 quantity, D4 value); other lines Date1
        /// date, C1 voucher type, C2 voucher no., D3 MRP, D1 quantity in, D2 quantity out, D4 value
        /// (purchase value on a receipt), L1 voucher code.
        /// </summary>
        private static readonly string[] SRC = { "Date1", "C1", "C2", "D3", "D1", "D2" };
        private double m_BalQty;

        private void reset()
        {
            m_totOpenQty = m_totOpenValue = m_totPurchQty = m_totPurchValue = m_BalQty = 0;
            FetchItemId = m_RepOpt.tmpItemCode;
            FetchFromDate = m_RepOpt.StartDate.ToString("yyyy-MM-dd");
            FetchToDate = m_RepOpt.EndDate.ToString("yyyy-MM-dd");
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("@Date", "Vch. Type", "Vch. No.", "%MRP", "%In", "%Out", "%Balance Qty", "%Value at MRP"));
        }

        /// <summary>
        /// The balance runs from the opening; the stock is valued at the MRP of the line. Receipts
        /// add to the purchase totals.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            if (SR.Lng(recordset, "I1") == 0)
            {
                m_totOpenQty = m_BalQty = (double)v[4];
                m_totOpenValue = SR.Dbl(recordset, "D4");
                return SR.Row(new List<object> { null, "", "Opening", null, null, null, m_BalQty, m_totOpenValue }, SpecialEffectsConstants.SPECIAL_EFFECTS_STATIC_DETAILS);
            }
            double inQty = (double)v[4];
            if (inQty > 0) { m_totPurchQty += inQty; m_totPurchValue += SR.Dbl(recordset, "D4"); }
            m_BalQty = Math.Round(m_BalQty + inQty - (double)v[5], 3);
            v[6] = m_BalQty;
            v[7] = Math.Round(m_BalQty * (double)v[3], 2);
            return SR.VchRow(recordset, "L1", v);
        }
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an item: C1 item, then D1 on its quantity in each column chosen
        /// (material centres or parameters, names in the options' GeneralList2Col).
        /// </summary>
        private int m_Cols;

        private void reset()
        {
            m_PrintingMethod = m_RepOpt.ShowVal ? "Values" : "Quantities";
            int max = m_RepOpt.ShowVal ? MAX_COLUMNS : m_RepOpt.PrintBatchDet ? MAX_COLUMNS_NOVAL : MAX_COLUMNS_NOBAT;
            m_Cols = m_RepOpt.GeneralList2Col == null ? 0 : Math.Min(max, m_RepOpt.GeneralList2Col.Count);
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (m_FieldsInfo != null) return m_FieldsInfo;
            m_FieldsInfo = SR.Layout("Item");
            for (int i = 0; i < m_Cols; i++) m_FieldsInfo.Add(SR.Amount(2 + i, m_RepOpt.GeneralList2Col[i], 1100));
            m_FieldsInfo.Add(SR.Amount(2 + m_Cols, "Total", 1300));
            return m_FieldsInfo;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = new List<object> { SR.Text(recordset, "C1") };
            double total = 0;
            for (int i = 1; i <= m_Cols; i++) { double x = SR.Dbl(recordset, "D" + i); total += x; v.Add(x); }
            v.Add(Math.Round(total, 3));
            return SR.Row(v);
        }
    }
    public partial class CSR_StockStatusParam : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private int m_dpDigits;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        private int m_OpenBin;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an item by its stock parameters: C1 item, D1 quantity, D2 value,
        /// C11 on the parameter values (names in the options' OtherInfoCol).
        /// </summary>
        private static readonly string[] SRC = { "C1", "D1", "D2" };
        private List<StockParamConfig> m_Params;

        private void reset() { m_Params = StockParamConfig.FromOptions(m_RepOpt); m_dpDigits = m_RepOpt.Int3 > 0 ? m_RepOpt.Int3 : 3; m_OpenBin = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (m_FieldsInfo != null) return m_FieldsInfo;
            m_FieldsInfo = SR.Layout("Item", "%Quantity", "#Value");
            StockParamConfig.AddFields(m_FieldsInfo, m_Params ?? new List<StockParamConfig>());
            return m_FieldsInfo;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            v.RemoveRange(3, v.Count - 3);
            StockParamConfig.AddValues(v, recordset, m_Params ?? new List<StockParamConfig>());
            return SR.Row(v);
        }
    }
    public class StockParamConfig
    {
        private string m_M1FldName;
        private int m_M1Width;

        public StockParamConfig(string fieldName, int width) { m_M1FldName = fieldName; m_M1Width = width; }

        public string FieldName { get { return m_M1FldName; } }
        public int Width { get { return m_M1Width; } }

        /// <summary>
        /// The stock parameters a report shows: one per name in the options' OtherInfoCol (a line
        /// carries their values in C11, C12, ... in that order).
        /// </summary>
        public static List<StockParamConfig> FromOptions(RepOptionsDTO opt)
        {
            List<StockParamConfig> list = new List<StockParamConfig>();
            if (opt != null && opt.OtherInfoCol != null)
                foreach (string name in opt.OtherInfoCol)
                    if (!string.IsNullOrEmpty(name)) list.Add(new StockParamConfig(name, 1200));
            return list;
        }

        /// <summary>
        /// Adds one text column per parameter to fields, numbered on from the fields there.
        /// </summary>
        public static void AddFields(List<SRFieldInfoDTO> fields, List<StockParamConfig> pars)
        {
            foreach (StockParamConfig p in pars) fields.Add(SR.TextCol(fields.Count + 1, p.FieldName, p.Width));
        }

        /// <summary>
        /// The parameter values of the current line (C11 on).
        /// </summary>
        public static void AddValues(List<object> values, object recordset, List<StockParamConfig> pars)
        {
            for (int i = 0; i < pars.Count; i++) values.Add(SR.Text(recordset, "C" + (11 + i)));
        }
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns: I1 = 0 the opening line of a sub-account (C3 its name, D1 - D2 its
        /// opening); other lines Date1 date, C1 voucher type, C2 voucher no., C3 particulars, D1
        /// debit, D2 credit, L1 voucher code.
        /// </summary>
        private static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "D2" };
        private double m_Bal;

        private void reset() { m_DrAmt = m_CrAmt = m_Bal = 0; m_AccountType = m_RepOpt.tmpMasterType1; m_SummaryOnly = m_RepOpt.FullDet ? 0 : m_RepOpt.SummaryType > 0 ? 1 : 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("@Date", "Vch. Type", "Vch. No.", "Particulars", "#Debit", "#Credit", "Balance"));
        }

        /// <summary>
        /// Each sub-account's balance runs from its opening; with summary only, entries are left
        /// out and each sub-account shows its opening line only.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            double dr = (double)v[4], cr = (double)v[5];
            if (SR.Lng(recordset, "I1") == 0)
            {
                m_Bal = Math.Round(dr - cr, 2);
                return SR.Row(new List<object> { null, "", "", (string)v[3] + " - Opening", Math.Max(0, m_Bal), Math.Max(0, -m_Bal), SR.BalanceText(m_Bal) }, SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS);
            }
            m_DrAmt += dr;
            m_CrAmt += cr;
            m_Bal = Math.Round(m_Bal + dr - cr, 2);
            if (m_SummaryOnly == 1) return null;
            v[6] = SR.BalanceText(m_Bal);
            return SR.VchRow(recordset, "L1", v);
        }
    }
    public partial class CSR_TDSAudit : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a payment liable to TDS: C1 party, C2 PAN, C3 section, D1 amount
        /// paid, D2 tax deducted, D3 rate of the section.
        /// </summary>
        private static readonly string[] SRC = { "C1", "C2", "C3", "D1", "D3", null, "D2", null };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Party", "PAN", "Section", "#Amount Paid", "%Rate", "#TDS Due", "#TDS Deducted", "#Short Deduction"));
        }

        /// <summary>
        /// TDS due is the amount paid at the section's rate; deducting less is a short deduction.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            double due = Math.Round((double)v[3] * (double)v[4] / 100, 2);
            double shortBy = Math.Max(0, Math.Round(due - (double)v[6], 2));
            v[5] = due;
            v[7] = shortBy;
            return SR.Row(v, shortBy > 0 ? SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS : 0);
        }
    }
    public partial class CSR_TDSPendingRef : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a TDS deduction: Date1 date, C1 voucher no., C2 party, C3 section,
        /// D1 tax deducted, D2 deposited against it, L1 voucher code.
        /// </summary>
        private static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "D2", null, null };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("@Date", "Vch. No.", "Party", "Section", "#TDS", "#Deposited", "#Pending", "!Days"));
        }

        /// <summary>
        /// Deductions fully deposited are left out; the days count from the deduction to the
        /// report date.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            double pending = Math.Round((double)v[4] - (double)v[5], 2);
            if (pending <= 0) return null;
            v[6] = pending;
            v[7] = SR.Days(SR.AsOn(m_RepOpt), (DateTime?)v[0]);
            return SR.VchRow(recordset, "L1", v);
        }
    }
    public partial class CSR_TDS_26QDet : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a deductee line of form 26Q: C1 deductee, C2 PAN, C3 section,
        /// Date1 paid on, D1 amount paid, D2 rate, D3 tax deducted, Date2 deducted on, C4 challan.
        /// </summary>
        private static readonly string[] SRC = { "C1", "C2", "C3", "Date1", "D1", "D2", "D3", "Date2", "C4", null };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Deductee", "PAN", "Section", "@Paid On", "#Amount", "%Rate", "#TDS", "@Deducted On", "Challan", "Remarks"));
        }

        /// <summary>
        /// A line deducted at less than its rate, or with a PAN that is not ten characters, is
        /// remarked.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            v[1] = SR.Code(recordset, "C2");
            double due = Math.Round((double)v[4] * (double)v[5] / 100, 2);
            List<string> notes = new List<string>();
            if (((string)v[1]).Length != 10) notes.Add("PAN not valid");
            if ((double)v[6] + 0.5 < due) notes.Add("Short deduction");
            v[9] = string.Join("; ", notes);
            return SR.Row(v);
        }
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a credit in form 26AS: C1 deductor (or collector), C2 TAN, C3
        /// section, Date1 transaction date, D1 amount, D2 tax deducted, C4 booking status code.
        /// </summary>
        private static readonly string[] SRC = { "C1", "C2", "C3", "Date1", "D1", "D2", null };

        private void reset()
        {
            if (Reason_206DEA_Dict.Count > 0) return;
            Reason_206DEA_Dict["F"] = "Final";
            Reason_206DEA_Dict["O"] = "Overbooked";
            Reason_206DEA_Dict["U"] = "Unmatched";
            Reason_206DEA_Dict["P"] = "Provisional";
            Reason_206DEA_Dict["M"] = "Matched";
            Reason_206DEA_Dict["Z"] = "Processed";
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Deductor", "TAN", "Section", "@Date", "#Amount", "#Tax Credit", "Status"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            string code = SR.Code(recordset, "C4");
            string text;
            v[6] = Reason_206DEA_Dict.TryGetValue(code, out text) ? text : code;
            return SR.Row(v);
        }
    }
    public partial class CSR_TaxRateWiseStock : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private int m_dpDigits;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a tax rate: D1 rate, L1 items at it, D2 quantity in stock, D3 its
        /// value.
        /// </summary>
        private static readonly string[] SRC = { "D1", "L1", "D2", "D3", null };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("%Tax Rate", "!Items", "%Quantity", "#Value", "#Tax on Value"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            v[4] = Math.Round((double)v[3] * (double)v[0] / 100, 2);
            return SR.Row(v);
        }
    }
    public partial class CSR_Tds_26q : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a section in the quarter: C1 section, L1 deductees, D1 amount
        /// paid, D2 tax deducted, D3 tax deposited.
        /// </summary>
        private static readonly string[] SRC = { "C1", "L1", "D1", "D2", "D3", null };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Section", "!Deductees", "#Amount Paid", "#TDS Deducted", "#TDS Deposited", "#Not Deposited"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            v[5] = Math.Round((double)v[3] - (double)v[4], 2);
            return SR.Row(v);
        }
    }
    public partial class CSR_Temp4 : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// A plain four-column list: C1 to C4 as they are.
        /// </summary>
        private static readonly string[] SRC = { "C1", "C2", "C3", "C4" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Column 1", "Column 2", "Column 3", "Column 4"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            return SR.Row(SR.Values(recordset, getFieldsInfo(), SRC));
        }
    }
    public partial class CSR_TrialBalAlpha : IScreenReport
    {
        private const int MAX_COLUMNS = 15;
        private RepOptionsDTO m_RepOpt;
        private int m_DetailReport;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an account in name order: C1 account, D1 opening balance (debit
        /// positive), D2 debits, D3 credits of the period.
        /// </summary>
        private void reset() { m_DetailReport = m_RepOpt.FullDet ? 1 : 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (m_FieldsInfo != null) return m_FieldsInfo;
            return m_FieldsInfo = m_DetailReport == 1 ? SR.Layout("Account", "Opening", "#Debit", "#Credit", "#Closing Dr", "#Closing Cr")
                : SR.Layout("Account", "#Debit", "#Credit");
        }

        /// <summary>
        /// The closing balance goes to the debit or the credit column by its side; the detail form
        /// also shows the opening and the period's movement.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            double op = SR.Dbl(recordset, "D1"), dr = SR.Dbl(recordset, "D2"), cr = SR.Dbl(recordset, "D3");
            double cl = Math.Round(op + dr - cr, 2);
            string acc = SR.Text(recordset, "C1");
            if (m_DetailReport == 1)
                return SR.Row(new List<object> { acc, SR.BalanceText(op), dr, cr, Math.Max(0, cl), Math.Max(0, -cl) });
            return SR.Row(new List<object> { acc, Math.Max(0, cl), Math.Max(0, -cl) });
        }
    }
    public partial class CSR_TrialBalGrouped : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private const int MAX_COLUMNS = 15;
        private int m_DetailReport;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line: I1 level (0 a primary group), I2 = 1 for a group, 0 for an
        /// account, C1 name, D1 closing balance (debit positive).
        /// </summary>
        private void reset() { m_DetailReport = m_RepOpt.FullDet ? 1 : 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Particulars", "%Debit", "%Credit"));
        }

        /// <summary>
        /// Names are indented by level and groups are bold; accounts show only in the detail form.
        /// Debit and credit columns of primary groups are what add up to the trial balance.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            bool group = SR.Lng(recordset, "I2") == 1;
            if (!group && m_DetailReport == 0) return null;
            int level = Math.Max(0, (int)SR.Lng(recordset, "I1"));
            double cl = SR.Dbl(recordset, "D1");
            return SR.Row(new List<object> { new string(' ', level * 3) + SR.Text(recordset, "C1"), cl > 0 ? (object)cl : null, cl < 0 ? (object)(-cl) : null },
                group ? SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS : 0);
        }
    }
    public partial class CSR_TurnoverDet : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private int m_PrintFlag;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a party (or month): C1 name, D1 sales, D2 returns, D3 tax.
        /// </summary>
        private static readonly string[] SRC = { "C1", "D1", "D2", null, "D3" };

        private void reset() { m_PrintFlag = m_RepOpt.FormatType; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Particulars", "#Sales", "#Returns", "#Net Turnover", "#Tax"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            v[3] = Math.Round((double)v[1] - (double)v[2], 2);
            return SR.Row(v);
        }
    }
    public partial class CSR_UnbilledParties : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private int m_Shown;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a party: C1 party, C2 group, Date1 date of its last bill (empty
        /// when never billed), D1 its balance (debit positive).
        /// </summary>
        private static readonly string[] SRC = { "C1", "C2", "Date1", null, null };

        private void reset() { m_Shown = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Party", "Group", "@Last Billed", "!Days Since", "Balance"));
        }

        /// <summary>
        /// A party billed within the period is not unbilled and is left out.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            DateTime? last = (DateTime?)v[2];
            if (last.HasValue && last.Value.Date >= m_RepOpt.StartDate.Date) return null;
            v[3] = last.HasValue ? SR.Days(SR.AsOn(m_RepOpt), last) : 0L;
            v[4] = SR.BalanceText(SR.Dbl(recordset, "D1"));
            m_Shown++;
            return SR.Row(v);
        }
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

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a party: L1 party code, C1 party, C2 GSTIN, I1 = 1 for an export
        /// (foreign) party.
        /// </summary>
        private const string GSTIN_CHARS = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        private void reset()
        {
            distinctTINFound = new HashSet<long>();
            unknownStateTINs = new HashSet<long>();
            ExportTINEntries.Clear();
            mastPartySerialMap = new Dictionary<long, int>();
            CountInvalidTINs = 0;
            m_Seen = new Dictionary<string, long>();
        }

        private Dictionary<string, long> m_Seen;

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("!S.No.", "Party", "GSTIN", "Remarks"));
        }

        /// <summary>
        /// The GSTIN's check character: a weighted sum, base 36, of its first 14 characters.
        /// </summary>
        public static char CheckChar(string gstin)
        {
            int sum = 0;
            for (int i = 0; i < 14; i++)
            {
                int val = GSTIN_CHARS.IndexOf(gstin[i]);
                int prod = val * (i % 2 == 0 ? 1 : 2);
                sum += prod / 36 + prod % 36;
            }
            return GSTIN_CHARS[(36 - sum % 36) % 36];
        }

        /// <summary>
        /// A GSTIN must be 15 characters of digits and capitals, with a state code from 01 to 38
        /// (or 97), a PAN-shaped middle and its check character. The same GSTIN on two parties is
        /// a duplicate. Export parties need none.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            long code = SR.Lng(recordset, "L1");
            string gstin = SR.Code(recordset, "C2");
            string remark = "";
            if (SR.Lng(recordset, "I1") == 1) { ExportTINEntries.Add(code); remark = gstin.Length == 0 ? "" : "Export party"; }
            else if (gstin.Length == 0) remark = "GSTIN not given";
            else if (gstin.Length != 15 || !System.Text.RegularExpressions.Regex.IsMatch(gstin, "^[0-9]{2}[A-Z]{5}[0-9]{4}[A-Z][0-9A-Z]Z[0-9A-Z]$")) remark = "Invalid format";
            else
            {
                int state = int.Parse(gstin.Substring(0, 2));
                if (!(state >= 1 && state <= 38 || state == 97)) { unknownStateTINs.Add(code); remark = "Unknown state code"; }
                else if (CheckChar(gstin) != gstin[14]) remark = "Check digit wrong";
                else
                {
                    long other;
                    if (m_Seen.TryGetValue(gstin, out other) && other != code) remark = "Duplicate GSTIN";
                    else { m_Seen[gstin] = code; distinctTINFound.Add(code); }
                }
            }
            if (remark.Length > 0 && remark != "Export party") CountInvalidTINs++;
            mastPartySerialMap[code] = mastPartySerialMap.Count + 1;
            SRRepDataDTO row = SR.Row(new List<object> { (long)mastPartySerialMap[code], SR.Text(recordset, "C1"), gstin, remark },
                remark.Length > 0 && remark != "Export party" ? SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS : 0);
            row.OnEnterInfo = new SROnEnterInfoDTO { MasterCode = code };
            return row;
        }
    }
    public partial class CSR_VchStat : IScreenReport
    {
        private RepOptionsDTO m_RepOpt;
        private List<SRFieldInfoDTO> m_FieldsInfo;
        private readonly TranServices _trnServ = new TranServices();

        public RepOptionsDTO RepOpt { get { return m_RepOpt; } set { m_RepOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt) { m_RepOpt = p_RepOpt; m_FieldsInfo = null; }
        public bool generateReport() { return m_RepOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a voucher type: C1 voucher type, L1 vouchers, D1 their amount, C2
        /// first and C3 last voucher no.
        /// </summary>
        private static readonly string[] SRC = { "C1", "L1", "D1", null, "C2", "C3" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return m_FieldsInfo ?? (m_FieldsInfo = SR.Layout("Vch. Type", "!Vouchers", "#Amount", "%Average", "First No.", "Last No."));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            long n = (long)v[1];
            v[3] = n == 0 ? 0d : Math.Round((double)v[2] / n, 2);
            return SR.Row(v);
        }
    }
}
