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
    } // end public class CSR_GST3B_wefAug2022 
} // end namespace Controller.Reports.ReportClass 
