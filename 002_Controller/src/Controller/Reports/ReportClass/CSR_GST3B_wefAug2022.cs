using SR = Controller.Reports.ReportClass.ScreenReportData;
using Controller.DTOs;
using Domain.DTOs;
using Domain.Issues;
using Domain.Masters;
using Domain.Reporting;
using Domain.Services;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// GST 3B return screen report for the layout that takes effect from August 2022.
    /// </summary>
    public class CSR_GST3B_wefAug2022 : IScreenReport
    {
        /// <summary>
        /// ITC amounts grouped by category; the net ITC figures are derived from these arrays.
        /// </summary>
        double[] ItcN1, ItcOthl, ItcRevi, ItcIneli;
        double iNetItc1, iNetItc2, iNetItc3;
        long lngId;
        DateTime Dt, dtTo;
        /// <summary>
        /// Invoice, charge and tax totals build up across rows and are written out as the report
        /// totals.
        /// </summary>
        double mTotAmt, mTotInvAmt, mTotChgAmt, mTotIGSTAmt, mTotCGSTAmt,
            mTotSGSTAmt, mTotCessAmt, mTotInvValue;
        /// <summary>
        /// Own tax figures per head are paired with the net figures below when the tax set-off is
        /// worked out.
        /// </summary>
        double mOwnSGST, mOwnCGST, mOwnIGST;
        double iTotOtherGSTAmtRcd, iTotPayGstOPur, iTotPayGstOthGst;
        double iNetSGST, iNetCGST, iNetIGST, iNetCess, iNetTotTaxVal;
        double mOwnCess; double iTotOwnGSTAmt, iTotNetTaxVal;
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line: C1 section and particulars, I2 line kind (heading, detail,
        /// section total), I3 its part in the ITC table (1 ITC available, 2 ITC reversed, 3 net
        /// ITC, 4 ineligible ITC), D1 taxable value, D2 to D5 IGST, CGST, SGST/UTGST and cess.
        /// </summary>
        static readonly string[] SRC = SR.Join(new[] { "C1" }, SR.GstSources(1));
        const string SRC_ITCPART = "I3";
        double[] mSecTot;

        void reset()
        {
            ItcN1 = new double[4]; ItcRevi = new double[4]; ItcIneli = new double[4]; ItcOthl = new double[4];
            mSecTot = new double[6];
            iNetItc1 = iNetItc2 = iNetItc3 = 0;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout(SR.Join(new[] { "Particulars" }, SR.GST_HEADINGS)));
        }

        /// <summary>
        /// ITC lines are kept by head; the net ITC line is worked out as the ITC available less the
        /// ITC reversed.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            int part = (int)SR.Lng(recordset, SRC_ITCPART);
            double[] heads = { SR.Dbl(recordset, "D2"), SR.Dbl(recordset, "D3"), SR.Dbl(recordset, "D4"), SR.Dbl(recordset, "D5") };
            double[] into = part == 1 ? ItcN1 : part == 2 ? ItcRevi : part == 4 ? ItcIneli : null;
            if (into != null) for (int i = 0; i < 4; i++) into[i] += heads[i];
            if (part == 3)
            {
                List<object> net = new List<object> { SR.Text(recordset, "C1"), null };
                for (int i = 0; i < 4; i++) net.Add(Math.Round(ItcN1[i] - ItcRevi[i], 2));
                net.Add(null);
                SR.GstTotal(net, 1);
                iNetItc1 = (double)net[6];
                return SR.Row(net, SpecialEffectsConstants.SPECIAL_EFFECTS_TOTALS);
            }
            return SR.SectionLine(recordset, getFieldsInfo(), SRC, 1, mSecTot, 1);
        }
    } // end public class CSR_GST3B_wefAug2022 
} // end namespace Controller.Reports.ReportClass 
