using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Domain.DTOs;
using Domain.Entities;
using R_ = Domain.Inx.Wheat.Constants.R_;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Horizontal account summary.
    /// </summary>
    public class CSR_AccSumHorizontal : IScreenReport
    {
        private RepOptionsDTO rOpt;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
        private int nextstat;
        private double totPOpen;
        private double totPClose;
        /// <summary>
        /// Remembers that the password has already been entered, so the user is not asked again.
        /// </summary>
        private bool isAccPasswordAlreadyTyped;

        public RepOptionsDTO RepOpt { get { return rOpt; } set { rOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { rOpt = p_RepOpt; srFields = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return rOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line: C1 and D1 the account and balance on the debit side, C2
        /// and D2 those on the credit side; a line whose particulars read "Total" closes the report.
        /// </summary>
        private const string SRC_LEFT = "C1", SRC_LEFTAMT = "D1", SRC_RIGHT = "C2", SRC_RIGHTAMT = "D2";

        private void reset() { totPOpen = totPClose = 0; nextstat = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return srFields ?? (srFields = SR.Layout("Debit Balances", "%Amount", "Credit Balances", "%Amount"));
        }

        /// <summary>
        /// Debit and credit sides are summed as the lines come; the Total line shows the sums.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> vals = SR.Sides(recordset, SRC_LEFT, SRC_LEFTAMT, SRC_RIGHT, SRC_RIGHTAMT);
            if (SR.IsTotalLine((string)vals[0], (string)vals[2]))
            {
                vals[1] = Math.Round(totPOpen, 2);
                vals[3] = Math.Round(totPClose, 2);
                return SR.Row(vals, SpecialEffectsConstants.SPECIAL_EFFECTS_TOTALS);
            }
            totPOpen += SR.Dbl(recordset, SRC_LEFTAMT);
            totPClose += SR.Dbl(recordset, SRC_RIGHTAMT);
            nextstat++;
            return SR.Row(vals);
        }
    }
}
