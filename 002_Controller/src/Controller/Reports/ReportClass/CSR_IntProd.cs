/*
 * Works out interest by products for one account. Its entries arrive in date order, and each line
 * shows the interest earned by the balance held since the previous dated entry. balance and
 * lastDate carry from one row to the next, so init or generateReport must run before the first
 * row, and the rows must come in date order.
 */
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_IntProd : IScreenReport
    {
        bool showDetails;
        bool includeZero;
        bool showBills;
        double interestRate;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

        /// <summary>
        /// Recordset columns of an entry of the account, in date order: I1 = 0 marks the opening
        /// balance, Date1 date, D1 debit, D2 credit, D3 the yearly interest rate in percent.
        /// </summary>
        const string SRC_ROWTYPE = "I1", SRC_DATE = "Date1", SRC_DR = "D1", SRC_CR = "D2", SRC_RATE = "D3";
        /// <summary>
        /// The running balance (debit positive) and the date of the last dated entry, carried
        /// across rows.
        /// </summary>
        double balance;
        System.DateTime? lastDate;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            repOptions = p_RepOpt;
            fieldInfos = null;
            // Starting from zero means the opening row's own amount becomes the first balance.
            balance = 0;
            lastDate = null;
        }

        public bool generateReport()
        {
            if (repOptions == null) return false;
            // This is cleared again so that a second run does not continue the previous run's
            // balance.
            balance = 0;
            lastDate = null;
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            fieldInfos = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Date", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_DATE),
                ScreenReportData.Amount(2, "Debit", 1400),
                ScreenReportData.Amount(3, "Credit", 1400),
                ScreenReportData.Field(4, "Balance", 1500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(5, "Days", 700, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_LONG),
                ScreenReportData.Amount(6, "Product", 1600),
                ScreenReportData.Amount(7, "Interest", 1300),
            };
            return fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // The balance held since the previous entry earns interest for the days up to this
            // one: product = balance x days, interest = product x rate / (100 x days in year).
            System.DateTime? date = ScreenReportData.Date(recordset, SRC_DATE);
            // Days count from the last dated entry. The first dated entry, and any entry without a
            // date, get 0.
            long days = lastDate.HasValue && date.HasValue ? (long)(date.Value.Date - lastDate.Value.Date).TotalDays : 0;
            // For example, a balance of 10,000 held for 15 days gives a product of 150,000.
            double product = System.Math.Round(balance * days, 2);
            // The rate comes from the current row, so each period is charged at the rate on the
            // entry that ends it.
            interestRate = ScreenReportData.Dbl(recordset, SRC_RATE);
            // At 12 % over 365 days, the product of 150,000 gives 150000 × 12 / 36500 = 49.32.
            int daysInYear = repOptions.DaysInYear > 0 ? repOptions.DaysInYear : 365;
            double interest = System.Math.Round(product * interestRate / (100.0 * daysInYear), 2);
            double dr = ScreenReportData.Dbl(recordset, SRC_DR), cr = ScreenReportData.Dbl(recordset, SRC_CR);
            // The balance is updated only after the product is worked out, so this entry's own
            // debit or credit earns interest from its date onward and shows up on the next row. A
            // credit balance goes negative, which makes later products and interest negative.
            balance = System.Math.Round(balance + dr - cr, 2);
            // An undated row leaves lastDate alone, so the next gap is measured from the last real
            // date.
            if (date.HasValue) lastDate = date;
            // A row with I1 = 0 is the opening balance and is shown with the static-details
            // effect.
            bool opening = ScreenReportData.Lng(recordset, SRC_ROWTYPE) == 0;
            return ScreenReportData.Row(new List<object> { date, dr, cr, ScreenReportData.BalanceText(balance), days, product, interest },
                opening ? SpecialEffectsConstants.SPECIAL_EFFECTS_STATIC_DETAILS : 0);
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }

	}
}
