/*
 * Summarises post-dated cheques by account: issued, received, and the net with its side. Each line
 * depends only on its own row.
 */
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_PDCSum : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

		/// <summary>
		/// Recordset columns of an account line: C1 account, D1 post-dated cheques issued, D2
		/// received.
		/// </summary>
		const string SRC_ACCOUNT = "C1", SRC_ISSUED = "D1", SRC_RECEIVED = "D2";

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            repOptions = p_RepOpt;
            fieldInfos = null;
        }

        public bool generateReport()
        {
            return repOptions != null;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            // The layout is cached until init clears fieldInfos.
            if (fieldInfos != null) return fieldInfos;
            fieldInfos = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Account", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(2, "PDC Issued", 1400),
                ScreenReportData.Amount(3, "PDC Receipt", 1400),
                ScreenReportData.Field(4, "Net", 1400, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(5, "Dr/Cr", 500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
            };
            return fieldInfos;
        }

        /// <summary>
        /// Net is issued less received: Dr when more was issued to the account than received from
        /// it.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
			double iss = ScreenReportData.Dbl(recordset, SRC_ISSUED), rcv = ScreenReportData.Dbl(recordset, SRC_RECEIVED);
			// Net is issued less received. For example, 30,000 issued against 45,000 received
			// gives -15,000.
			double net = System.Math.Round(iss - rcv, 2);
			// The Net column shows the size only, 15,000 in that example, and DrCr supplies the
			// side from the sign.
			return ScreenReportData.Row(new List<object> { ScreenReportData.Text(recordset, SRC_ACCOUNT), iss, rcv, System.Math.Abs(net), ScreenReportData.DrCr(net) });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }

	}
}
