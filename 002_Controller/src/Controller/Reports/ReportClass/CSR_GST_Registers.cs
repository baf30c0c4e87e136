using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// GST registers over a month range for one GSTIN, holding the current filter and the one
    /// before it.
    /// </summary>
    public class CSR_GST_Registers : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
        private int _numOfRecords;
        private int _fromMonth;
        private int _toMonth;
        /// <summary>
        /// The current filter is kept next to the previous one so the two can be compared.
        /// </summary>
        private FilterFlags _currentFilter;
        private FilterFlags _previousFilter;
        private string _fromPeriod;
        private string _toPeriod;
        private string _gstin;
        private string _registerName;
        
        /// <summary>
        /// Filter choices: the selected codes plus switches for nil, cancelled, amended, deemed,
        /// reverse charge and export entries.
        /// </summary>
        class FilterFlags
        {
            public List<string> selectedCodes;
            public bool includeNil;
            public bool includeCancelled;
            public bool includeAmended;
            public bool includeDeemed;
            public bool includeReverse;
            public bool includeExport;
        }

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a register line: Date1 date, C1 voucher no., C2 party, C3 GSTIN,
        /// C4 GST category code, D1 to D5 taxable value, IGST, CGST, SGST/UTGST and cess, I1 flags
        /// (1 nil rated, 2 cancelled, 4 amended, 8 deemed export, 16 reverse charge, 32 export),
        /// L1 voucher code.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "Date1", "C1", "C2", "C3", "C4" }, SR.GstSources(1));
        private const int F_NIL = 1, F_CANCELLED = 2, F_AMENDED = 4, F_DEEMED = 8, F_REVERSE = 16, F_EXPORT = 32;

        private void reset()
        {
            _numOfRecords = 0;
            _previousFilter = _currentFilter;
            _currentFilter = new FilterFlags
            {
                selectedCodes = _repOptions.GSTCategoryCol ?? new List<string>(),
                includeNil = _repOptions.Bool1, includeCancelled = _repOptions.Bool2, includeAmended = _repOptions.Bool3,
                includeDeemed = _repOptions.Bool4, includeReverse = _repOptions.Bool5, includeExport = _repOptions.Bool6
            };
            _fromMonth = _repOptions.StartMonth; _toMonth = _repOptions.EndMonth; _gstin = _repOptions.Text2; _registerName = _repOptions.RepTitle;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout(SR.Join(new[] { "@Date", "Vch. No.", "Party", "GSTIN", "Category" }, SR.GST_HEADINGS)));
        }

        /// <summary>
        /// A line shows when its category is among those chosen (all when none is chosen) and each
        /// kind it is flagged as (nil, cancelled, amended, deemed, reverse charge, export) is
        /// included.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            FilterFlags f = _currentFilter;
            long flags = SR.Lng(recordset, "I1");
            string code = SR.Text(recordset, "C4");
            if (f.selectedCodes.Count > 0 && !f.selectedCodes.Contains(code)) return null;
            if ((flags & F_NIL) != 0 && !f.includeNil || (flags & F_CANCELLED) != 0 && !f.includeCancelled || (flags & F_AMENDED) != 0 && !f.includeAmended
                || (flags & F_DEEMED) != 0 && !f.includeDeemed || (flags & F_REVERSE) != 0 && !f.includeReverse || (flags & F_EXPORT) != 0 && !f.includeExport)
                return null;
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            SR.GstTotal(v, 5);
            _numOfRecords++;
            return SR.VchRow(recordset, "L1", v);
        }
    }
}
