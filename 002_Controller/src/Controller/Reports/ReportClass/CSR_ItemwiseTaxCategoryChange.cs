/*
 * Lists changes of tax category by item, with the old and new rates and the difference between
 * them. Each line depends only on its own row, with one slot left for this class to fill in.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_ItemwiseTaxCategoryChange : IScreenReport
    {
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;
        int repMode;
        long itemId;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        /// <summary>
        /// reset runs only when options are given.
        /// </summary>
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a change: C1 item, Date1 effective from, C2 old tax category, D1
        /// its rate, C3 new tax category, D2 its rate, C4 changed by.
        /// </summary>
        static readonly string[] SRC = { "C1", "Date1", "C2", "D1", "C3", "D2", null, "C4" };

        /// <summary>
        /// The item id is taken from the options' tmpItemCode.
        /// </summary>
        void reset() { itemId = repOptions.tmpItemCode; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("Item", "@Effective From", "Old Category", "%Old Rate", "New Category", "%New Rate", "%Change", "Changed By"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // The null entry in SRC leaves slot 6, the Change column, for the line below.
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            // The change is new rate less old rate, so 12 to 18 shows 6 and a cut shows a negative
            // figure.
            v[6] = Math.Round((double)v[5] - (double)v[3], 2);
            return SR.Row(v);
        }
	}
}
