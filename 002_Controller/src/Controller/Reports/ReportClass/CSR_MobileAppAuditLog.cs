/*
 * Lists the actions logged from the mobile app: when, user, device, action and details. Each line
 * carries its log id, so that its detail can be opened.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_MobileAppAuditLog : IScreenReport
    {
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a logged action: Date1 when, C1 user, C2 device, C3 action, C4
        /// details, L1 log id (opens its detail).
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "C4" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("@Date", "User", "Device", "Action", "Details"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // Every column comes straight from the row through SRC; no value is worked out here.
            SRRepDataDTO row = SR.Row(SR.Values(recordset, getFieldsInfo(), SRC));
            // The log id from L1 goes into Long1 of the line's enter info.
            row.OnEnterInfo = new SROnEnterInfoDTO { Long1 = SR.Lng(recordset, "L1") };
            return row;
        }
	}
}
