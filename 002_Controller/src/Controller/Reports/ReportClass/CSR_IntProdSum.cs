/*
 * Works out one interest line per account from its debit and credit products and its yearly rate.
 * No state carries between rows, so each line depends only on its own recordset row and the
 * options' DaysInYear. The interest is shown as a positive amount with a Dr/Cr marker that tells
 * whether it is due from the account or to it.
 */
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_IntProdSum : IScreenReport
    {
        bool showDetails;
        bool includeZero;
        bool showBills;
        double interestRate;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

        /// <summary>
        /// Recordset columns of an account: C1 account, D1 its debit products (balance x days),
        /// D2 its credit products, D3 the yearly interest rate in percent.
        /// </summary>
        const string SRC_ACCOUNT = "C1", SRC_DRPRODUCT = "D1", SRC_CRPRODUCT = "D2", SRC_RATE = "D3";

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
            // The six-column layout is built once and reused until init clears it.
            if (fieldInfos != null) return fieldInfos;
            fieldInfos = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Account", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(2, "Dr. Products", 1600),
                ScreenReportData.Amount(3, "Cr. Products", 1600),
                ScreenReportData.Field(4, "Rate %", 700, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Amount(5, "Interest", 1300),
                ScreenReportData.Field(6, "Dr/Cr", 500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
            };
            return fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // interest = net product x rate / (100 x days in year), due from the account when
            // its debit products are larger.
            double drp = ScreenReportData.Dbl(recordset, SRC_DRPRODUCT), crp = ScreenReportData.Dbl(recordset, SRC_CRPRODUCT);
            // The rate is read from each account's own row, so accounts can carry different rates.
            interestRate = ScreenReportData.Dbl(recordset, SRC_RATE);
            // A DaysInYear of zero or less falls back to 365.
            int daysInYear = repOptions.DaysInYear > 0 ? repOptions.DaysInYear : 365;
            // For example, debit products of 500,000 against credit products of 200,000 at 10 %
            // give 300000 × 10 / 36500 = 82.19. When credit products are larger, the net product
            // and so the interest come out negative.
            double interest = System.Math.Round((drp - crp) * interestRate / (100.0 * daysInYear), 2);
            // The amount column gets the absolute interest, and DrCr turns its sign into the side
            // shown.
            return ScreenReportData.Row(new List<object>
            {
                ScreenReportData.Text(recordset, SRC_ACCOUNT), drp, crp, interestRate, System.Math.Abs(interest), ScreenReportData.DrCr(interest)
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }

	}
}
