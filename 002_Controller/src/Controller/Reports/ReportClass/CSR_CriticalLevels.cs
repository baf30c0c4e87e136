/*
 * Lists items with their closing quantity, minimum, re-order and maximum levels, and a status
 * naming the level crossed. Each row is independent, the status comes from LevelStatus, and the
 * layout is cached until init.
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
    public class CSR_CriticalLevels : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        /// <summary>
        /// Recordset columns of an item: C1 item, D1 closing quantity, D2 minimum level, D3
        /// re-order level, D4 maximum level (a level of 0 is not set).
        /// </summary>
        const string SRC_ITEM = "C1", SRC_QTY = "D1", SRC_MIN = "D2", SRC_REORDER = "D3", SRC_MAX = "D4";

        /// <summary>
        /// The level the stock has crossed, checked from the lowest: below minimum, at or below
        /// re-order, above maximum; empty when it is within its levels.
        /// </summary>
        static string LevelStatus(double qty, double min, double reorder, double max)
        {
            // Minimum is checked first, so a quantity below both minimum and re-order reports
            // Below Minimum. For example, min 10, re-order 20 and qty 5 give Below Minimum.
            if (min > 0 && qty < min) return "Below Minimum";
            // Stock at exactly the re-order level counts as Re-order, while the minimum test is
            // strict. For example, qty 20 with re-order 20 gives Re-order.
            if (reorder > 0 && qty <= reorder) return "Re-order";
            // The maximum test is reached only when both low checks fail. A level of 0 or less
            // switches its own test off.
            if (max > 0 && qty > max) return "Above Maximum";
            // Empty covers both stock within its levels and an item with no levels set.
            return "";
        }

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            mRepOptions = p_RepOpt;
            mFieldList = null;
        }

        public bool generateReport()
        {
            return mRepOptions != null;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (mFieldList != null) return mFieldList;
            mFieldList = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Item", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(2, "Cl. Qty.", 1100, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(3, "Min. Level", 1100, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(4, "Re-order Level", 1100, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(5, "Max. Level", 1100, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(6, "Status", 1300, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
            };
            return mFieldList;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double qty = ScreenReportData.Dbl(recordset, SRC_QTY), min = ScreenReportData.Dbl(recordset, SRC_MIN),
                reorder = ScreenReportData.Dbl(recordset, SRC_REORDER), max = ScreenReportData.Dbl(recordset, SRC_MAX);
            return ScreenReportData.Row(new List<object> { ScreenReportData.Text(recordset, SRC_ITEM), qty, min, reorder, max, LevelStatus(qty, min, reorder, max) });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    } // end public class CSR_CriticalLevels 
} // end namespace Controller.Reports.ReportClass 
