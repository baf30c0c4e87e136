using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Pending order report. Rows can be marked with the picture named below.
    /// </summary>
    public class CSR_PenOrder : IScreenReport
    {
        const string redBulletPicture = "PIC_RED_BULLET";
        int stockParamCount;
        List<StockParamConfig> stockParams;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a pending order line: Date1 order date, C1 order no., C2 party, C3
        /// item, D1 quantity ordered, D2 quantity supplied, D3 rate, Date2 due date, C11 on its
        /// stock parameters, L1 voucher code.
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "D2", null, "D3", null, "Date2" };

        void reset() { stockParams = StockParamConfig.FromOptions(repOptions); stockParamCount = stockParams.Count; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            fieldInfos = SR.Layout("@Date", "Order No.", "Party", "Item", "%Ordered", "%Supplied", "%Pending", "%Rate", "#Pending Value", "@Due Date");
            StockParamConfig.AddFields(fieldInfos, stockParams ?? new List<StockParamConfig>());
            return fieldInfos;
        }

        /// <summary>
        /// Pending = ordered - supplied, valued at the order rate; a line past its due date on the
        /// report date is marked with the red bullet. Fully supplied lines are left out.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            double pending = Math.Round((double)v[4] - (double)v[5], 3);
            if (pending <= 0) return null;
            v[6] = pending;
            v[8] = Math.Round(pending * (double)v[7], 2);
            v.RemoveRange(10, v.Count - 10);
            StockParamConfig.AddValues(v, recordset, stockParams ?? new List<StockParamConfig>());
            DateTime? due = (DateTime?)v[9];
            bool late = due.HasValue && due.Value.Date < SR.AsOn(repOptions).Date;
            SRRepDataDTO row = SR.VchRow(recordset, "L1", v, late ? SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS : 0);
            if (late) row.OnEnterInfo.Str1 = redBulletPicture;
            return row;
        }
	}
}
