/*
 * Works out depreciation per asset under the written-down value method. Opening value plus
 * additions less deletions gives the basis, the percentage rate is applied to it, and the closing
 * value is what remains. Rows are independent, and the layout is cached until init.
 */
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
    public class CSR_Depreciation : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        /// <summary>
        /// Recordset columns of an asset: C1 asset, D1 opening written-down value, D2 additions,
        /// D3 sales or deletions, D4 depreciation rate in percent.
        /// </summary>
        const string SRC_ASSET = "C1", SRC_OPENING = "D1", SRC_ADDITIONS = "D2", SRC_DELETIONS = "D3", SRC_RATE = "D4";

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            mRepOptions = p_RepOpt;
            mFieldList = null;
        }

        public bool generateReport()
        {
            return mRepOptions != null;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (mFieldList != null) return mFieldList;
            mFieldList = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Asset", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(2, "Opening WDV", 1400),
                ScreenReportData.Amount(3, "Additions", 1300),
                ScreenReportData.Amount(4, "Deletions", 1300),
                ScreenReportData.Field(5, "Rate %", 700, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Amount(6, "Depreciation", 1400),
                ScreenReportData.Amount(7, "Closing WDV", 1400),
            };
            return mFieldList;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double op = ScreenReportData.Dbl(recordset, SRC_OPENING), add = ScreenReportData.Dbl(recordset, SRC_ADDITIONS),
                del = ScreenReportData.Dbl(recordset, SRC_DELETIONS), rate = ScreenReportData.Dbl(recordset, SRC_RATE);
            // Written-down value method: the rate applies to what is left after additions and deletions.
            double basis = op + add - del;
            // A basis of 0 or less gets no depreciation. For example, opening 100000, additions
            // 20000 and deletions 10000 at 15 give a basis of 110000 and depreciation of 16500.
            double dep = basis <= 0 ? 0 : System.Math.Round(basis * rate / 100, 2);
            // Closing = basis − depreciation, which for the figures above is 93500. With a
            // negative basis, the closing value stays negative because no depreciation is taken.
            return ScreenReportData.Row(new List<object> { ScreenReportData.Text(recordset, SRC_ASSET), op, add, del, rate, dep, System.Math.Round(basis - dep, 2) });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }

    }// end public class CSR_Depreciation 
} // end namespace Controller.Reports.ReportClass 
