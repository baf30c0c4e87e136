/*
 * Shows a two-sided profit and loss account. Each row puts the debit side in the first pair of
 * columns and the credit side in the second. The "Nett Profit" and "Nett Loss" lines and the total
 * lines get the totals effect, and the net figure is kept in netProfit with a loss stored as
 * negative. netProfit is cleared by init and generateReport, and is set by whichever profit or
 * loss line comes last.
 */
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_ProfitLoss : IScreenReport
    {
        bool showDetails;
        double netProfit;
        const int maxLevels = 15;
		RepOptionsDTO repOptions;
		int repMode;
		List<SRFieldInfoDTO> fieldInfos;

        /// <summary>
        /// Recordset columns of a P&amp;L line: the debit side in C1/D1, the credit side in C2/D2. A "Nett Profit" line on the debit side or a "Nett Loss" line on the credit side sets netProfit (a loss negative).
        /// </summary>
        const string SRC_LEFT = "C1", SRC_LEFTAMT = "D1", SRC_RIGHT = "C2", SRC_RIGHTAMT = "D2";

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            repOptions = p_RepOpt;
            fieldInfos = null;
            // The net figure is cleared along with the layout.
            netProfit = 0;
        }

        public bool generateReport()
        {
            // netProfit is cleared even when there are no options and the report will not run.
            netProfit = 0;
            return repOptions != null;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            fieldInfos = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Particulars", 3000, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(2, "Amount", 1500, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(3, "Particulars", 3000, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(4, "Amount", 1500, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
            };
            return fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // Sides gives the four values as left text, left amount, right text and right amount,
            // in that order.
            List<object> sides = ScreenReportData.Sides(recordset, SRC_LEFT, SRC_LEFTAMT, SRC_RIGHT, SRC_RIGHTAMT);
            string left = (string)sides[0], right = (string)sides[2];
            int effects = 0;
            // The match is on the trimmed text with exact case, and the profit line is tested
            // before the loss line.
            if (left.Trim() == "Nett Profit")
            {
                // A profit is kept as the positive debit-side amount.
                netProfit = ScreenReportData.Dbl(recordset, SRC_LEFTAMT);
                effects = SpecialEffectsConstants.SPECIAL_EFFECTS_TOTALS;
            }
            else if (right.Trim() == "Nett Loss")
            {
                // A loss is stored as negative, so a loss of 25,000 sets netProfit to -25,000.
                netProfit = -ScreenReportData.Dbl(recordset, SRC_RIGHTAMT);
                effects = SpecialEffectsConstants.SPECIAL_EFFECTS_TOTALS;
            }
            else if (ScreenReportData.IsTotalLine(left, right))
                effects = SpecialEffectsConstants.SPECIAL_EFFECTS_TOTALS;
            // Lines other than net and total lines get 0, so they show without an effect.
            return ScreenReportData.Row(sides, effects);
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    }
}
