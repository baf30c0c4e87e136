/*
 * Shows the change history of one object, one line per version, with when, user, action and
 * details. Each line depends only on its own row.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_ObjectHistory : IScreenReport
    {
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;
        string objectName;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a change to the object: Date1 when, C1 user, C2 action, C3
        /// details, L1 version.
        /// </summary>
        static readonly string[] SRC = { "L1", "Date1", "C1", "C2", "C3" };

        /// <summary>
        /// The object's name is taken from the options' MasterName1.
        /// </summary>
        void reset() { objectName = repOptions.MasterName1; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("!Version", "@Date", "User", "Action", "Details"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // SRC puts L1 first, so the version number fills the Version column at the left.
            return SR.Row(SR.Values(recordset, getFieldsInfo(), SRC));
        }
	}
}
