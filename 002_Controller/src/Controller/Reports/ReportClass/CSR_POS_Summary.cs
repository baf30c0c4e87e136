/*
 * Summarises POS sales by day or by counter: an amount for each chosen mode of payment and a net
 * sale. reset reads which modes to show from Bool1 to Bool7, and getFieldsInfo turns them into
 * both the layout and shownModes, the list of recordset columns to read. getSRRepData calls
 * getFieldsInfo first, so shownModes exists even when no layout was asked for beforehand.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_POS_Summary : IScreenReport
    {
        bool showCash;
        bool showCard;
        bool showUpi;
        bool showCredit;
        bool showCoupon;
        bool showOther;
        bool showReturn;
        bool showTotal;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        /// <summary>
        /// reset, which reads the mode options, runs only when options are given.
        /// </summary>
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a day (or counter): C1 day or counter, D1 cash, D2 card, D3 UPI,
        /// D4 credit, D5 coupon, D6 other, D7 returns. The options' Bool1 to Bool7 pick the columns
        /// shown (all when none is).
        /// </summary>
        List<int> shownModes;

        void reset()
        {
            showCash = repOptions.Bool1; showCard = repOptions.Bool2; showUpi = repOptions.Bool3; showCredit = repOptions.Bool4; showCoupon = repOptions.Bool5; showOther = repOptions.Bool6; showReturn = repOptions.Bool7;
            // When no mode is chosen, every mode is shown.
            if (!(showCash || showCard || showUpi || showCredit || showCoupon || showOther || showReturn)) showCash = showCard = showUpi = showCredit = showCoupon = showOther = showReturn = true;
            // The Net Sale column is always added.
            showTotal = true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            // Entry i stands for recordset column D(i + 1), so cash is D1 and returns D7.
            bool[] on = { showCash, showCard, showUpi, showCredit, showCoupon, showOther, showReturn };
            string[] caps = { "Cash", "Card", "UPI", "Credit", "Coupon", "Other", "Returns" };
            fieldInfos = SR.Layout("Particulars");
            shownModes = new List<int>();
            // Field ids run consecutively from 2 over the shown modes only. For example, with
            // Bool2 and Bool7 set, shownModes is {2, 7}, Card takes id 2, Returns id 3 and Net
            // Sale id 4.
            for (int i = 0; i < on.Length; i++)
                if (on[i]) { shownModes.Add(i + 1); fieldInfos.Add(SR.Amount(fieldInfos.Count + 1, caps[i], 1200)); }
            if (showTotal) fieldInfos.Add(SR.Amount(fieldInfos.Count + 1, "Net Sale", 1300));
            return fieldInfos;
        }

        /// <summary>
        /// Net sale: all modes of payment less returns.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            // This builds shownModes if the layout has not been built yet; afterwards it only
            // returns the cache.
            getFieldsInfo();
            List<object> v = new List<object> { SR.Text(recordset, "C1") };
            // The shown amounts are read in the order of the layout's columns.
            foreach (int m in shownModes) v.Add(SR.Dbl(recordset, "D" + m));
            // The net covers all six modes whether shown or not, less returns. For example, cash
            // 5,000 and card 3,000 with returns of 500 give 7,500.
            double net = -SR.Dbl(recordset, "D7");
            for (int m = 1; m <= 6; m++) net += SR.Dbl(recordset, "D" + m);
            if (showTotal) v.Add(Math.Round(net, 2));
            return SR.Row(v);
        }
	}
}
