/*
 * Counts the masters of each type: total, active, inactive and those created in the period. Only
 * the inactive count is worked out here; the rest come from the row.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Heimdall;
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Services;

namespace Controller.Reports.ReportClass
{
    public class CSR_MastStat : IScreenReport
    {
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;
        readonly MastConfigService mastConfigService;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a master type: C1 type, L1 masters, L2 of them active, L3 created
        /// in the period.
        /// </summary>
        static readonly string[] SRC = { "C1", "L1", "L2", null, "L3" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("Master Type", "!Total", "!Active", "!Inactive", "!Created in Period"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // The null in SRC leaves slot 3, the Inactive column, for the line below.
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            // Inactive is total less active; for example, 250 less 230 gives 20. The casts take
            // the count columns as long.
            v[3] = (long)v[1] - (long)v[2];
            return SR.Row(v);
        }
	}
}
