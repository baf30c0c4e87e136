using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;
using Controller.Services;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report on interest for each bill. It uses TranServices, which is set once because the
    /// field is readonly.
    /// </summary>
    public class CSR_IntBills : IScreenReport
    {
        readonly TranServices tranServices;
        bool showDetails;
        /// <summary>
        /// includeZero decides whether rows with a zero result are kept.
        /// </summary>
        bool includeZero;
        double interestRate;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

        /// <summary>
        /// Recordset columns of a bill: C1 bill number, C2 party, Date1 bill date, Date2 due date
        /// (the bill date when empty), D1 amount pending, D2 the bill's interest rate in percent a
        /// year, D3 the party's rate, used when the bill has none.
        /// </summary>
        const string SRC_BILLNO = "C1", SRC_PARTY = "C2", SRC_BILLDATE = "Date1", SRC_DUEDATE = "Date2", SRC_AMOUNT = "D1", SRC_RATE = "D2", SRC_DEFRATE = "D3";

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
            if (fieldInfos != null) return fieldInfos;
            fieldInfos = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Bill No.", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(2, "Party", 2500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(3, "Bill Date", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_DATE),
                ScreenReportData.Field(4, "Due Date", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_DATE),
                ScreenReportData.Amount(5, "Amount", 1400),
                ScreenReportData.Field(6, "Days", 700, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_LONG),
                ScreenReportData.Field(7, "Rate %", 700, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Amount(8, "Interest", 1300),
            };
            return fieldInfos;
        }

        /// <summary>
        /// Simple interest from the due date plus the options' grace days up to the report date
        /// (RepDate, else EndDate), on a year of DaysInYear days (365 when not set).
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            System.DateTime billDate = ScreenReportData.Date(recordset, SRC_BILLDATE) ?? System.DateTime.MinValue;
            System.DateTime due = ScreenReportData.Date(recordset, SRC_DUEDATE) ?? billDate;
            System.DateTime asOn = repOptions.RepDate != System.DateTime.MinValue ? repOptions.RepDate : repOptions.EndDate;
            long days = (long)(asOn.Date - due.Date.AddDays(repOptions.GraceDays)).TotalDays;
            if (days < 0) days = 0;
            double amount = ScreenReportData.Dbl(recordset, SRC_AMOUNT);
            interestRate = ScreenReportData.Dbl(recordset, SRC_RATE);
            if (interestRate == 0) interestRate = ScreenReportData.Dbl(recordset, SRC_DEFRATE);
            int daysInYear = repOptions.DaysInYear > 0 ? repOptions.DaysInYear : 365;
            double interest = System.Math.Round(amount * interestRate * days / (100.0 * daysInYear), 2);
            return ScreenReportData.Row(new List<object>
            {
                ScreenReportData.Text(recordset, SRC_BILLNO), ScreenReportData.Text(recordset, SRC_PARTY), billDate, due, amount, days, interestRate, interest
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }

	}
}
