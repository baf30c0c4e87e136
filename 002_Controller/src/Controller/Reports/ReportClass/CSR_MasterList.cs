/*
 * Lists masters with their alias, group and opening balance. The balance is shown as an amount
 * with a Dr/Cr side, and each line can be opened to its master through the master code.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;
using Controller.Services;

namespace Controller.Reports.ReportClass
{
    public class CSR_MasterList : IScreenReport
    {
        /// <summary>
        /// Any opening balance whose size is below this counts as zero.
        /// </summary>
        const double epsilon = 1E-09;
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;
        readonly MastConfigService mastConfigService;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a master: C1 name, C2 alias, C3 group, D1 opening balance (debit
        /// positive), L1 master code.
        /// </summary>
        static readonly string[] SRC = { "C1", "C2", "C3" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("Name", "Alias", "Group", "%Opening", "Dr/Cr"));
        }

        /// <summary>
        /// An opening balance of (practically) zero is left blank.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            // SRC names only the first three columns; the Opening and Dr/Cr slots are set below.
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            double op = SR.Dbl(recordset, "D1");
            bool zero = Math.Abs(op) < epsilon;
            // The amount is shown without its sign. For example, -1,500 shows 1,500 with the side
            // DrCr gives for a negative balance.
            v[3] = zero ? null : (object)Math.Abs(op);
            v[4] = zero ? "" : SR.DrCr(op);
            SRRepDataDTO row = SR.Row(v);
            // The master code from L1 lets a line be opened.
            row.OnEnterInfo = new SROnEnterInfoDTO { MasterCode = SR.Lng(recordset, "L1") };
            return row;
        }
	}
}
