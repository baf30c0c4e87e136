using System.Data;
using Controller.DTOs;

namespace Controller.Reports.OnEnterHandlers
{
    /// <summary>
    /// Snapshot of the report and the clicked row, passed to a handler.
    /// </summary>
    public class OnEnterContext
    {
        private int reportId;
        private RepOptionsDTO repOptions;
        private SROnEnterInfoDTO onEnterInfo;
        private DataRowView currentRow;
        private int maxCustomColId;
        /// <summary>
        /// When set, Enter processing is turned off for this report.
        /// </summary>
        private bool onEnterRunDisabled;
        private bool isStatReport;
        private int screenReportID;
        /// <summary>
        /// Index of the column that was clicked in the current row.
        /// </summary>
        private int clickedColIdx;
    }
}
