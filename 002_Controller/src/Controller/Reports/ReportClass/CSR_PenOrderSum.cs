/*
 * Summarises pending orders by item or party: quantity ordered, supplied and pending, and the
 * pending value. Extra columns follow for the stock parameters taken from the options. The layout
 * and each row both use the same stockParams list, so the extra values line up with the extra
 * fields.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_PenOrderSum : IScreenReport
    {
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
        /// Recordset columns of an item (or party) with pending orders: C1 name, D1 quantity
        /// ordered, D2 supplied, D3 pending value, C11 on its stock parameters.
        /// </summary>
        static readonly string[] SRC = { "C1", "D1", "D2", null, "D3" };

        /// <summary>
        /// The stock parameters are read once from the options.
        /// </summary>
        void reset() { stockParams = StockParamConfig.FromOptions(repOptions); }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            fieldInfos = SR.Layout("Particulars", "%Ordered", "%Supplied", "%Pending", "#Pending Value");
            // The stock-parameter fields are appended after the five base columns; without a list
            // none are added.
            StockParamConfig.AddFields(fieldInfos, stockParams ?? new List<StockParamConfig>());
            return fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            // Pending is ordered less supplied, rounded to three places; for example, 100 less
            // 62.5 gives 37.5.
            v[3] = Math.Round((double)v[1] - (double)v[2], 3);
            // The values are cut back to the five base columns so that AddValues appends the
            // stock-parameter values in the places of their fields.
            v.RemoveRange(5, v.Count - 5);
            StockParamConfig.AddValues(v, recordset, stockParams ?? new List<StockParamConfig>());
            return SR.Row(v);
        }
	}
}
