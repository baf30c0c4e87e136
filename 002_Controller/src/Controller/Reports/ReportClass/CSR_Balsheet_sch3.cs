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
    /// Balance sheet screen report in schedule form, holding its own options, option value, field
    /// list and active flag.
    /// </summary>
    public class CSR_Balsheet_sch3 : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
        bool bActive;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line of the Schedule III balance sheet: I2 line kind (heading,
        /// detail, total), C1 particulars, C2 note no., D1 current year, D2 previous year.
        /// </summary>
        static readonly string[] SRC = { "C1", "C2", "D1", "D2" };
        double[] mTot;

        void reset() { mTot = new double[2]; bActive = mRepOptions.ShowLastYearValues; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (mFieldList != null) return mFieldList;
            mFieldList = SR.Layout("Particulars", "Note No.", "%Current Year", "%Previous Year");
            if (!bActive) mFieldList.RemoveAt(3);
            return mFieldList;
        }

        /// <summary>
        /// Totals add up the details since the last total; the previous year shows only when asked.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            return SR.SectionLine(recordset, getFieldsInfo(), SRC, 2, mTot);
        }
    } // end class CSR_Balsheet_sch3 
} // end namespace Controller.Reports.ReportClass 
