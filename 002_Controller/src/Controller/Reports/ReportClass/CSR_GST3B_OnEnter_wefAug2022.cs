using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Controller.Services;
using Domain.DTOs;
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
    /// GST 3B screen report opened on enter, in the layout that takes effect from August 2022.
    /// </summary>
    public class CSR_GST3B_OnEnter_wefAug2022 : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;
        /// <summary>
        /// Section numbers in the order they are listed. 4.3 and 4.30 are the same double, so the
        /// two entries cannot be told apart by value.
        /// </summary>
        double[] GSTR3BPattern = { 3, 3.1, 3.11, 3.12, 4, 4.1, 4.2, 4.3,
            4.30, 4.31, 4.32, 4.4, 4.5, 5, 5.1, 5.2, 5.3, 5.4, 5.5, 6, 6.1, 6.2, 6.3, 6.4, 7 };

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line: D10 the GSTR-3B section number it belongs to (3.1, 4.2,
        /// ...), C1 particulars, D1 to D5 taxable value, IGST, CGST, SGST/UTGST and cess.
        /// </summary>
        static readonly string[] SRC = SR.Join(new[] { null, "C1" }, SR.GstSources(1));
        const string SRC_SECTION = "D10";

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout(SR.Join(new[] { "Section", "Particulars" }, SR.GST_HEADINGS)));
        }

        /// <summary>
        /// A whole section number of the pattern (3, 4, 5, ...) heads its section; a line whose
        /// number is not in the pattern shows no section.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            double sec = SR.Dbl(recordset, SRC_SECTION);
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            SR.GstTotal(vals, 2);
            bool known = Array.IndexOf(GSTR3BPattern, sec) >= 0;
            vals[0] = known ? sec.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) : "";
            return SR.Row(vals, known && sec == Math.Floor(sec) ? SpecialEffectsConstants.SPECIAL_EFFECTS_HEADING : 0);
        }
    }
} // end namespace Controller.Reports.ReportClass 
