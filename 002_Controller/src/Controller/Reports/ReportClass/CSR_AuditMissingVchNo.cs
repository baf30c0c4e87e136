using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Domain.Enums;
using Domain.Entities;
using Domain.DTOs;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Controller.Services;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Audit report that lists missing voucher numbers.
    /// </summary>
    public class CSR_AuditMissingVchNo : IScreenReport
    {
        private RepOptionsDTO rO;
        private List<SRFieldInfoDTO> srFields;
        private readonly TranServices tranServices;

        public RepOptionsDTO RepOpt { get { return rO; } set { rO = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { rO = p_RepOpt; srFields = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return rO != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a voucher number in use, in order within each series: C1 voucher
        /// type and series, L1 the voucher's number.
        /// </summary>
        private const string SRC_SERIES = "C1", SRC_NO = "L1";
        private string curSeries;
        private long lastNo;

        private void reset() { curSeries = null; lastNo = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return srFields ?? (srFields = SR.Layout("Series", "!Missing From", "!Missing To", "!Count"));
        }

        /// <summary>
        /// A gap between a number and the one before it in the same series is a run of missing
        /// numbers; numbers that follow on show nothing.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            string series = SR.Text(recordset, SRC_SERIES);
            long no = SR.Lng(recordset, SRC_NO);
            long prev = series == curSeries ? lastNo : 0;
            curSeries = series;
            lastNo = no;
            if (no <= prev + 1) return null;
            return SR.Row(new List<object> { series, prev + 1, no - 1, no - 1 - prev });
        }
    }
}
