/*
 * Describes one Enter on a report row for a handler: the report id and options, the on-enter
 * settings, the row as a DataRowView, the clicked column and the user's choice. Some private
 * fields, such as isStatReport, have no property and are not read here.
 */
using System.Data;
using Controller.DTOs;

namespace Controller.Reports.OnEnterHandlers
{
    public class OnEnterContext
    {
        private int reportId;
        private RepOptionsDTO repOptions;
        private SROnEnterInfoDTO onEnterInfo;
        private DataRowView currentRow;
        private int maxCustomColId;
        private bool onEnterRunDisabled;
        private bool isStatReport;
        private int screenReportID;
        private int clickedColIdx;

        public int RepID { get { return reportId; } set { reportId = value; } }
        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public SROnEnterInfoDTO OnEnterInfo { get { return onEnterInfo; } set { onEnterInfo = value; } }
        /// <summary>
        /// Handlers read the row's cells from here, such as the control code.
        /// </summary>
        public DataRowView RowData { get { return currentRow; } set { currentRow = value; } }
        public int ColumnIndex { get { return clickedColIdx; } set { clickedColIdx = value; } }
        /// <summary>
        /// 1-based choice picked by the user when the handler offered choices.
        /// </summary>
        public int ChoiceIndex { get; set; }
    }
}
