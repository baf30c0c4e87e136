/*
 * Lays out a party-by-item matrix: one line per party, one column per item chosen in the options'
 * GeneralList2Col, and a total. reset fixes the number of item columns, and the layout and each
 * row both use it, so the recordset's D columns line up with the item headings.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    public class CSR_PartyItemColRep : IScreenReport
    {
        /// <summary>
        /// These widths are in characters and are multiplied by 60 when the fields are built.
        /// </summary>
        const int nameWidth = 40;
        const int columnWidth = 20;
        const int maxColumns = 20;
        readonly IPrintRepository printRepository;
        List<AccRegFldDTO> accRegFields;
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;
        int repMode;
        string partyName;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a party: C1 party, then D1 on: its quantity (or amount) of each
        /// item chosen, names in the options' GeneralList2Col in order (at most maxColumns).
        /// </summary>
        int itemCount;

        void reset()
        {
            // The number of items is capped at maxColumns, so 25 chosen items give 20 columns. A
            // null list gives none.
            itemCount = repOptions.GeneralList2Col == null ? 0 : Math.Min(maxColumns, repOptions.GeneralList2Col.Count);
            partyName = null;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            // The party column is 40 × 60 = 2400 wide.
            fieldInfos = new List<SRFieldInfoDTO> { SR.TextCol(1, "Party", nameWidth * 60) };
            // Item headings come from the list in order, with ids from 2.
            for (int i = 0; i < itemCount; i++) fieldInfos.Add(SR.Amount(2 + i, Convert.ToString(repOptions.GeneralList2Col[i]), columnWidth * 60));
            // Total follows the items; with three items they take ids 2 to 4 and Total takes 5.
            fieldInfos.Add(SR.Amount(2 + itemCount, "Total", columnWidth * 60));
            return fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            partyName = SR.Text(recordset, "C1");
            List<object> v = new List<object> { partyName };
            double total = 0;
            // Only D1 up to the item count are read, so the total covers just the columns shown.
            for (int i = 1; i <= itemCount; i++)
            {
                double x = SR.Dbl(recordset, "D" + i);
                total += x;
                v.Add(x);
            }
            // The total is rounded to two places, while each item value is shown as read.
            v.Add(Math.Round(total, 2));
            return SR.Row(v);
        }
	}
}
