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
    /// <summary>
    /// Screen report that checks text for junk characters.
    /// </summary>
    public class CSR_CheckJunkChars : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a text checked: C1 where (master or voucher), C2 its name or
        /// number, C3 field, C4 the text, L1 master or voucher code.
        /// </summary>
        static readonly string[] SRC = { "C1", "C2", "C3", "C4", null };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Where", "Name / Vch. No.", "Field", "Text", "Junk Found"));
        }

        /// <summary>
        /// Control characters, DEL and the replacement character count as junk; a text without
        /// them is not listed.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            string text = (string)v[3];
            List<string> found = new List<string>();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c < 32 || c == 127 || c == '\uFFFD') found.Add("#" + ((int)c).ToString() + " at " + (i + 1));
            }
            if (found.Count == 0) return null;
            v[4] = string.Join(", ", found);
            return SR.Row(v);
        }
    } // end public class CSR_CheckJunkChars 
} // end namespace Controller.Reports.ReportClass 
