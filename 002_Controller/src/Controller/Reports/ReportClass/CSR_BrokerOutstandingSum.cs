/*
 * Summarises outstanding amounts per broker. Receivable and payable are read per row, netted, and
 * shown as an unsigned net with a Dr/Cr marker. No state carries across rows, and the five-column
 * layout is cached until init clears it.
 */
using Controller.DTOs;
using Controller.Services;
using Domain.Issues;
using Domain.Masters;
using Domain.Reporting;
using Domain.Services;
using Domain.Utility;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Controller.Reports.ReportClass
{
    public class CSR_BrokerOutstandingSum : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        /// <summary>
        /// Recordset columns of a broker: C1 broker, D1 outstanding receivable of the parties
        /// through the broker, D2 outstanding payable.
        /// </summary>
        const string SRC_BROKER = "C1", SRC_RECEIVABLE = "D1", SRC_PAYABLE = "D2";

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            mRepOptions = p_RepOpt;
            mFieldList = null;
        }

        public bool generateReport()
        {
            return mRepOptions != null;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (mFieldList != null) return mFieldList;
            // Net holds only the size of the difference; its direction lives solely in the Dr/Cr
            // column, so the two must be read together.
            mFieldList = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Broker", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(2, "Receivable", 1400),
                ScreenReportData.Amount(3, "Payable", 1400),
                ScreenReportData.Field(4, "Net", 1400, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(5, "Dr/Cr", 500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
            };
            return mFieldList;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double rec = ScreenReportData.Dbl(recordset, SRC_RECEIVABLE), pay = ScreenReportData.Dbl(recordset, SRC_PAYABLE);
            // Net = receivable − payable, rounded to 2 places. Its sign decides Dr/Cr, and only
            // its size goes in the Net column. For example, receivable 8000 and payable 11000 give
            // −3000, shown as 3000 with DrCr(−3000).
            double net = System.Math.Round(rec - pay, 2);
            return ScreenReportData.Row(new List<object> { ScreenReportData.Text(recordset, SRC_BROKER), rec, pay, System.Math.Abs(net), ScreenReportData.DrCr(net) });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    } // end class CSR_BrokerOutstandingSum 
} // end namespace Controller.Reports.ReportClass 
