using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Summary form of the bill interest report, with the same detail and zero-row options.
    /// </summary>
    public class CSR_IntBillsSum : IScreenReport
    {
        bool showDetails;
        bool includeZero;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a party: C1 party, L1 number of bills, D1 amount of its bills, D2
        /// interest worked out on them.
        /// </summary>
        const string SRC_PARTY = "C1", SRC_BILLS = "L1", SRC_AMT = "D1", SRC_INT = "D2";

        public void init(RepOptionsDTO p_RepOpt)
        {
            repOptions = p_RepOpt;
            fieldInfos = null;
            showDetails = p_RepOpt != null && p_RepOpt.BillDetails;
            includeZero = p_RepOpt != null && p_RepOpt.IncludeZero;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("Party", "!Bills", "#Amount", "#Interest", "#Total"));
        }

        /// <summary>
        /// A party without interest is left out unless zero rows are asked for.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            double amt = SR.Dbl(recordset, SRC_AMT), intr = SR.Dbl(recordset, SRC_INT);
            if (intr == 0 && !includeZero) return null;
            return SR.Row(new List<object> { SR.Text(recordset, SRC_PARTY), SR.Lng(recordset, SRC_BILLS), amt, intr, Math.Round(amt + intr, 2) });
        }
	}
}
