/*
 * Summarises by PAN the gross amount, the tax deducted, the net after deduction and the deduction
 * as a percentage of the gross. Each line depends only on its own row.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
	public class CSR_PANGrossReceipt : IScreenReport
	{
		RepOptionsDTO repOptions;
		List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a PAN: C1 PAN, C2 party, D1 gross receipts (or payments), D2 tax
        /// deducted.
        /// </summary>
        static readonly string[] SRC = { "C1", "C2", "D1", "D2", null, null };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("PAN", "Party", "#Gross Amount", "#TDS", "#Net", "%TDS %"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            // The PAN is read again with Code, replacing the value Values put in slot 0.
            v[0] = SR.Code(recordset, "C1");
            // Net is gross less TDS; for example, 100,000 less 10,000 gives 90,000. TDS % is
            // Percent of the TDS over the gross amount.
            v[4] = Math.Round((double)v[2] - (double)v[3], 2);
            v[5] = SR.Percent((double)v[3], (double)v[2]);
            return SR.Row(v);
        }
	}
}
