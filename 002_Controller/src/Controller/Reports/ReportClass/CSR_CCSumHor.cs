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
    /// Horizontal cost centre summary screen report; the padding width is kept as a field.
    /// </summary>
    public class CSR_CCSumHor : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
        int iRPad;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line: C1 and D1 the cost centre and amount on the expense
        /// (debit) side, C2 and D2 those on the income (credit) side.
        /// </summary>
        const string SRC_LEFT = "C1", SRC_LEFTAMT = "D1", SRC_RIGHT = "C2", SRC_RIGHTAMT = "D2";
        double mLeft, mRight;

        void reset() { mLeft = mRight = 0; iRPad = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Expenses", "%Amount", "Incomes", "%Amount"));
        }

        /// <summary>
        /// Both sides are summed; the Total line shows the sums and the side that is short gets
        /// the difference as surplus or deficit.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> vals = SR.Sides(recordset, SRC_LEFT, SRC_LEFTAMT, SRC_RIGHT, SRC_RIGHTAMT);
            if (SR.IsTotalLine((string)vals[0], (string)vals[2]))
            {
                double diff = Math.Round(mRight - mLeft, 2);
                return SR.Row(new List<object> { diff >= 0 ? "Total (Surplus " + diff.ToString("0.00") + ")" : "Total", Math.Round(Math.Max(mLeft, mRight), 2),
                    diff < 0 ? "Total (Deficit " + (-diff).ToString("0.00") + ")" : "Total", Math.Round(Math.Max(mLeft, mRight), 2) },
                    SpecialEffectsConstants.SPECIAL_EFFECTS_TOTALS);
            }
            mLeft += SR.Dbl(recordset, SRC_LEFTAMT);
            mRight += SR.Dbl(recordset, SRC_RIGHTAMT);
            return SR.Row(vals);
        }
    } // end public class CSR_CCSumHor 
} // end namespace Controller.Reports.ReportClass 
