using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
	/// <summary>
	/// Profit and loss report; showPreviousYear adds the earlier year's figures.
	/// </summary>
	public class CSR_ProfitLoss_Sch3 : IScreenReport
	{
		RepOptionsDTO repOptions;
		int repMode;
		List<SRFieldInfoDTO> fieldInfos;
		bool showPreviousYear;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line of the Schedule III statement of profit and loss: I2 line
        /// kind (heading, detail, total), C1 particulars, C2 note no., D1 current year, D2 previous
        /// year.
        /// </summary>
        static readonly string[] SRC = { "C1", "C2", "D1", "D2" };
        double[] totals;

        void reset() { totals = new double[2]; showPreviousYear = repOptions.ShowLastYearValues; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            fieldInfos = SR.Layout("Particulars", "Note No.", "%Current Year", "%Previous Year");
            if (!showPreviousYear) fieldInfos.RemoveAt(3);
            return fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            return SR.SectionLine(recordset, getFieldsInfo(), SRC, 2, totals);
        }
	}
}
