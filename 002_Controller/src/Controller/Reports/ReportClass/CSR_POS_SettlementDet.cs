using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Settlement detail report. Each payment kind has its own show flag, and all but "other" have
    /// a caption.
    /// </summary>
    public class CSR_POS_SettlementDet : IScreenReport
    {
        bool showCash;
        bool showCard;
        bool showUpi;
        bool showCredit;
        bool showCoupon;
        bool showOther;
        string cashCaption;
        string cardCaption;
        string upiCaption;
        string creditCaption;
        string couponCaption;
        bool showTotal;
        /// <summary>
        /// counterId picks out the counter being reported.
        /// </summary>
        int counterId;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a bill: Date1 date, C1 bill no., I1 counter, D1 cash, D2 card, D3
        /// UPI, D4 credit, D5 coupon, D6 other, L1 voucher code. The options' Bool1 to Bool6 pick
        /// the modes shown (all when none is), Int1 a counter (0 for all).
        /// </summary>
        List<int> shownModes;

        void reset()
        {
            showCash = repOptions.Bool1; showCard = repOptions.Bool2; showUpi = repOptions.Bool3; showCredit = repOptions.Bool4; showCoupon = repOptions.Bool5; showOther = repOptions.Bool6;
            if (!(showCash || showCard || showUpi || showCredit || showCoupon || showOther)) showCash = showCard = showUpi = showCredit = showCoupon = showOther = true;
            cashCaption = "Cash"; cardCaption = "Card"; upiCaption = "UPI"; creditCaption = "Credit"; couponCaption = "Coupon";
            showTotal = true;
            counterId = repOptions.Int1;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            bool[] on = { showCash, showCard, showUpi, showCredit, showCoupon, showOther };
            string[] caps = { cashCaption, cardCaption, upiCaption, creditCaption, couponCaption, "Other" };
            fieldInfos = SR.Layout("@Date", "Bill No.", "!Counter");
            shownModes = new List<int>();
            for (int i = 0; i < on.Length; i++)
                if (on[i]) { shownModes.Add(i + 1); fieldInfos.Add(SR.Amount(fieldInfos.Count + 1, caps[i], 1200)); }
            if (showTotal) fieldInfos.Add(SR.Amount(fieldInfos.Count + 1, "Total", 1300));
            return fieldInfos;
        }

        /// <summary>
        /// The total covers all modes of the bill, shown or not; with a counter chosen other
        /// counters' bills are left out.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            long counter = SR.Lng(recordset, "I1");
            if (counterId != 0 && counter != counterId) return null;
            getFieldsInfo();
            List<object> v = new List<object> { SR.Date(recordset, "Date1"), SR.Text(recordset, "C1"), counter };
            foreach (int m in shownModes) v.Add(SR.Dbl(recordset, "D" + m));
            double total = 0;
            for (int m = 1; m <= 6; m++) total += SR.Dbl(recordset, "D" + m);
            if (showTotal) v.Add(Math.Round(total, 2));
            return SR.VchRow(recordset, "L1", v);
        }
	}
}
