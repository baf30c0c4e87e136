/*
 * Lists masters with their alias, group, print name and status. Inactive masters are skipped
 * unless the options ask for them, and every line shown carries its master code so that it can be
 * opened.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;
using Controller.Services;

namespace Controller.Reports.ReportClass
{
    public class CSR_MasterListDirect : IScreenReport
    {
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;
        readonly MastConfigService mastConfigService;
        bool showInactive;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        /// <summary>
        /// reset runs only when options are given.
        /// </summary>
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a master: C1 name, C2 alias, C3 group, C4 print name, I1 = 1 when
        /// inactive, L1 master code.
        /// </summary>
        static readonly string[] SRC = { "C1", "C2", "C3", "C4", null };

        /// <summary>
        /// Bool1 is the option that lists inactive masters.
        /// </summary>
        void reset() { showInactive = repOptions.Bool1; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("Name", "Alias", "Group", "Print Name", "Status"));
        }

        /// <summary>
        /// Inactive masters are listed only when asked for.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            // Only I1 == 1 counts as inactive. The filter comes before reading the values, so a
            // skipped master costs no further reads.
            bool inactive = SR.Lng(recordset, "I1") == 1;
            if (inactive && !showInactive) return null;
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            // The null in SRC leaves slot 4 for this status text.
            v[4] = inactive ? "Inactive" : "Active";
            SRRepDataDTO row = SR.Row(v);
            // The master code from L1 lets a line be opened.
            row.OnEnterInfo = new SROnEnterInfoDTO { MasterCode = SR.Lng(recordset, "L1") };
            return row;
        }
	}
}
