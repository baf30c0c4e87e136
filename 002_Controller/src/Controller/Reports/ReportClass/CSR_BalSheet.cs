/*
 * Produces a two-sided balance sheet grid. Each recordset row is split into a left
 * particulars/amount pair and a right pair. A row whose two particulars mark a total line is
 * flagged with the totals effect. The four-column layout is built once and cached until init is
 * called again. getColumns is derived from that same cached layout.
 */
using Controller.DTOs;
using Controller.Services;
using Domain.Issues;
using Domain.Masters;
using Domain.Reporting;
using Domain.Services;
using Domain.Utility;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Controller.Reports.ReportClass
{
    public class CSR_BalSheet : IScreenReport
    {
        bool bActive;
        double mGrossProfited;
        const int iColAC = 15;
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        /// <summary>
        /// Recordset columns of a balance sheet line: liabilities in C1/D1, assets in C2/D2.
        /// </summary>
        const string SRC_LEFT = "C1", SRC_LEFTAMT = "D1", SRC_RIGHT = "C2", SRC_RIGHTAMT = "D2";

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            mRepOptions = p_RepOpt;
            // Clearing the cache makes the next getFieldsInfo rebuild the layout for the new
            // options. Setting RepOpt directly does not clear it.
            mFieldList = null;
        }

        public bool generateReport()
        {
            return mRepOptions != null;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (mFieldList != null) return mFieldList;
            // Columns 1 and 2 take the C1/D1 side and columns 3 and 4 the C2/D2 side, so this
            // order must match the order of the values handed to Row in getSRRepData.
            mFieldList = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Particulars", 3000, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(2, "Amount", 1500, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(3, "Particulars", 3000, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(4, "Amount", 1500, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
            };
            return mFieldList;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // sides[0] and sides[2] are the two particulars texts. The casts below require them to
            // come back as strings.
            List<object> sides = ScreenReportData.Sides(recordset, SRC_LEFT, SRC_LEFTAMT, SRC_RIGHT, SRC_RIGHTAMT);
            int effects = 0;
            // Only the totals effect is decided here; every other line goes out with effect 0.
            if (ScreenReportData.IsTotalLine((string)sides[0], (string)sides[2]))
                effects = SpecialEffectsConstants.SPECIAL_EFFECTS_TOTALS;
            return ScreenReportData.Row(sides, effects);
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    } // end class CSR_BalSheet 
} // end namespace Controller.Reports.ReportClass 
