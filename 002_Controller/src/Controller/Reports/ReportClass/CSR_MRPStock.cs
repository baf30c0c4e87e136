/*
 * Values the stock of each item at its MRP and sets that against its cost value to show the
 * margin. Each line depends only on its own row.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_MRPStock : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an item at an MRP: C1 item, D1 MRP, D2 quantity in stock, D3 its
        /// cost value.
        /// </summary>
        static readonly string[] SRC = { "C1", "D1", "D2", null, "D3", null };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("Item", "%MRP", "%Quantity", "#Value at MRP", "#Cost Value", "#Margin"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // The null entries in SRC leave slots 3 and 5 for the two values worked out below.
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            // The value at MRP is MRP × quantity; for example, 50 × 120 gives 6,000.
            double mrpVal = Math.Round((double)v[1] * (double)v[2], 2);
            v[3] = mrpVal;
            // The margin is the value at MRP less the cost value, so a cost of 4,800 leaves 1,200.
            v[5] = Math.Round(mrpVal - (double)v[4], 2);
            return SR.Row(v);
        }
	}
}
