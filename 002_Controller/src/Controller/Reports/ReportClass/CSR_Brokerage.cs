/*
 * Lists deals with their broker, party and voucher number, and works out the brokerage on each
 * deal from its amount and percentage rate. Each row is computed on its own, and nothing is
 * totalled here. The layout is built once and reused until init.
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
    public class CSR_Brokerage : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        /// <summary>
        /// Recordset columns of a deal: Date1 date, C1 broker, C2 party, C3 voucher number, D1
        /// amount, D2 brokerage rate in percent.
        /// </summary>
        const string SRC_DATE = "Date1", SRC_BROKER = "C1", SRC_PARTY = "C2", SRC_VCHNO = "C3", SRC_AMOUNT = "D1", SRC_RATE = "D2";

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            mRepOptions = p_RepOpt;
            mFieldList = null;
        }

        public bool generateReport()
        {
            if (mRepOptions == null) return false;
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (mFieldList != null) return mFieldList;
            mFieldList = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Date", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_DATE),
                ScreenReportData.Field(2, "Broker", 2000, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(3, "Party", 2500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(4, "Vch. No.", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(5, "Amount", 1400),
                ScreenReportData.Field(6, "Rate %", 700, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Amount(7, "Brokerage", 1300),
            };
            return mFieldList;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // The rate is read as a percentage, which is why it is divided by 100 when the
            // brokerage is worked out.
            double amt = ScreenReportData.Dbl(recordset, SRC_AMOUNT), rate = ScreenReportData.Dbl(recordset, SRC_RATE);
            // Brokerage = amount × rate ÷ 100, rounded to 2 places. For example, 25000 at 0.75
            // gives 187.50. A zero or missing rate gives zero brokerage. This row is built with
            // Row, not VchRow, so it is linked to no voucher code.
            return ScreenReportData.Row(new List<object>
            {
                ScreenReportData.Date(recordset, SRC_DATE), ScreenReportData.Text(recordset, SRC_BROKER), ScreenReportData.Text(recordset, SRC_PARTY),
                ScreenReportData.Text(recordset, SRC_VCHNO), amt, rate, System.Math.Round(amt * rate / 100, 2)
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    } // end public class CSR_Brokerage 
} // end namespace Controller.Reports.ReportClass 
