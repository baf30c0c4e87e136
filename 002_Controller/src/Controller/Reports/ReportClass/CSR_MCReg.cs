using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
	/// <summary>
	/// Screen report that keeps its options, mode and field layout.
	/// </summary>
	public class CSR_MCReg : IScreenReport
	{
		RepOptionsDTO repOptions;
		int repMode;
		List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a stock movement of a material centre: Date1 date, C1 voucher
        /// type, C2 voucher no., C3 material centre, C4 item, D1 quantity in, D2 quantity out, L1
        /// voucher code.
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "C4", "D1", "D2" };
        string curMC;
        double mcBal;

        void reset() { curMC = null; mcBal = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("@Date", "Vch. Type", "Vch. No.", "Material Centre", "Item", "%In", "%Out", "%Net"));
        }

        /// <summary>
        /// The net quantity runs within each material centre, named on its first line.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            if ((string)v[3] == curMC) v[3] = ""; else { curMC = (string)v[3]; mcBal = 0; }
            mcBal = Math.Round(mcBal + (double)v[5] - (double)v[6], 3);
            v[7] = mcBal;
            return SR.VchRow(recordset, "L1", v);
        }
	}
}
