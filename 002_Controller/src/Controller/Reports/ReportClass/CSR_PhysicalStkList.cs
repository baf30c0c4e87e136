using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Physical stock list; showZero and showValue shape the rows.
    /// </summary>
    public class CSR_PhysicalStkList : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;
        bool showZero;
        bool showValue;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an item: C1 item, C2 unit, D1 quantity in the books, D2 its value.
        /// </summary>
        void reset() { showZero = repOptions.IncludeZero; showValue = repOptions.ShowVal; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            fieldInfos = showValue ? SR.Layout("Item", "Unit", "%Book Qty", "#Book Value", "Physical Qty", "Difference")
                : SR.Layout("Item", "Unit", "%Book Qty", "Physical Qty", "Difference");
            return fieldInfos;
        }

        /// <summary>
        /// A list to count stock against: the physical quantity and difference are left blank to
        /// be filled in. Items with no stock show only with the zero option.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            double qty = SR.Dbl(recordset, "D1");
            if (qty == 0 && !showZero) return null;
            List<object> v = new List<object> { SR.Text(recordset, "C1"), SR.Text(recordset, "C2"), qty };
            if (showValue) v.Add(SR.Dbl(recordset, "D2"));
            v.Add("");
            v.Add("");
            return SR.Row(v);
        }
	}
}
