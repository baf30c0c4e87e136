/*
 * Lists masters (accounts, items, vans, employees) with who created them and when, filtered by
 * master kind and by the creating user. reset reads the kind switches and the user from the
 * options when init is given options. getSRRepData returns null for a row that fails a filter,
 * fills the Type column from the kind number, and attaches the master code to the row. The layout
 * is cached until init.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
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
    public class CSR_CL_MastList : IScreenReport
    {
        const string mcAllUsers = "--All Users--";
        const string mcAll = "All Users";
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;
        bool bAcc, bProd, bVan, bEmp;
        int iUsers;
        string sMastUser, sMastType;
        readonly MastConfigService mMastService;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a master: I1 kind (1 account, 2 item, 3 van, 4 employee), C1
        /// name, C2 alias, C3 group, C4 created by, Date1 created on, L1 master code.
        /// </summary>
        static readonly string[] SRC = { null, "C1", "C2", "C3", "C4", "Date1" };
        /// <summary>
        /// Indexed by the kind number. Slot 0 is empty so that kinds 1 to 4 line up with their
        /// names.
        /// </summary>
        static readonly string[] KINDS = { "", "Account", "Item", "Van", "Employee" };

        void reset()
        {
            bAcc = mRepOptions.IncludeMaster1; bProd = mRepOptions.IncludeMaster2; bVan = mRepOptions.IncludeMaster3; bEmp = mRepOptions.IncludeMaster4;
            // When no kind is chosen, all kinds are shown.
            if (!(bAcc || bProd || bVan || bEmp)) bAcc = bProd = bVan = bEmp = true;
            sMastUser = mRepOptions.UserName == null || mRepOptions.UserName == mcAllUsers || mRepOptions.UserName == mcAll ? "" : mRepOptions.UserName.Trim();
            iUsers = 0;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Type", "Name", "Alias", "Group", "Created By", "@Created On"));
        }

        /// <summary>
        /// Only the master kinds chosen (all when none is) and, with a user chosen, only the masters
        /// that user created are listed.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            int kind = (int)SR.Lng(recordset, "I1");
            bool[] on = { false, bAcc, bProd, bVan, bEmp };
            // A kind of 0 or above 4 skips this filter and keeps the row; its Type column then
            // shows empty.
            if (kind > 0 && kind < on.Length && !on[kind]) return null;
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            // v[4] is Created By. The comparison trims it and ignores case, so a chosen user
            // "admin" matches "Admin ".
            if (sMastUser.Length > 0 && !string.Equals(((string)v[4]).Trim(), sMastUser, StringComparison.OrdinalIgnoreCase)) return null;
            v[0] = kind > 0 && kind < KINDS.Length ? KINDS[kind] : "";
            sMastType = (string)v[0];
            SRRepDataDTO row = SR.Row(v);
            // The master code from L1 goes into the on-enter info, not into a visible column.
            row.OnEnterInfo = new SROnEnterInfoDTO { MasterCode = SR.Lng(recordset, "L1") };
            return row;
        }
    } // end public class CSR_CL_MastList 
} // end namespace Controller.Reports.ReportClass 
