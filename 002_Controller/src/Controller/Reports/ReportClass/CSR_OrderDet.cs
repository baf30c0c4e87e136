using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Order detail report. stockParamCount is kept next to the stockParams list.
    /// </summary>
    public class CSR_OrderDet : IScreenReport
    {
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
        /// Recordset columns of an order line or a supply against it: I1 = 0 the order line, 1 a
        /// supply; Date1 date, C1 voucher type, C2 voucher no., C3 party or item, D1 quantity, D2
        /// rate, C11 on the stock parameters, L1 voucher code.
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "D2", null, null };
        double balance;

        void reset() { stockParams = StockParamConfig.FromOptions(repOptions); stockParamCount = stockParams.Count; balance = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            fieldInfos = SR.Layout("@Date", "Vch. Type", "Vch. No.", "Particulars", "%Qty", "%Rate", "#Amount", "%Balance Qty");
            StockParamConfig.AddFields(fieldInfos, stockParams ?? new List<StockParamConfig>());
            return fieldInfos;
        }

        /// <summary>
        /// An order line sets the quantity to supply; each supply against it takes from it.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            bool order = SR.Lng(recordset, "I1") == 0;
            balance = Math.Round(order ? (double)v[4] : balance - (double)v[4], 3);
            v[6] = Math.Round((double)v[4] * (double)v[5], 2);
            v[7] = balance;
            v.RemoveRange(8, v.Count - 8);
            StockParamConfig.AddValues(v, recordset, stockParams ?? new List<StockParamConfig>());
            return SR.VchRow(recordset, "L1", v, order ? SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS : 0);
        }
	}
}
