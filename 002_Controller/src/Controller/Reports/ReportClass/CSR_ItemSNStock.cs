using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Stock report for one item, with running totals of quantity and value.
    /// </summary>
    public class CSR_ItemSNStock : IScreenReport
    {
        bool showDetails;
        long itemId;
        bool showZero;
        double totalQty;
        double totalValue;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a serial number: C1 serial no., C2 item, Date1 received on, Date2
        /// issued on (empty while in stock), D1 value, L1 item code.
        /// </summary>
        static readonly string[] SRC = { "C1", "C2", "Date1", "Date2", "D1", null, null };

        void reset() { totalQty = totalValue = 0; showDetails = repOptions.FullDet; showZero = repOptions.IncludeZero; itemId = repOptions.tmpItemCode; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("Serial No.", "Item", "@Received", "@Issued", "#Value", "!In Stock", "%Stock Value"));
        }

        /// <summary>
        /// A serial number not yet issued is in stock: the count and value in stock run over the
        /// lines. Issued numbers show only with the zero option.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            bool inStock = v[3] == null;
            if (!inStock && !showZero) return null;
            if (inStock) { totalQty++; totalValue = Math.Round(totalValue + (double)v[4], 2); }
            v[5] = (long)totalQty;
            v[6] = totalValue;
            return SR.Row(v);
        }
	}
}
