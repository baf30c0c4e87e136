using Controller.DTOs;
using Controller.Models;
using Controller.Services;
using Domain.Issues;
using Domain.Masters;
using Domain.Reporting;
using Domain.Services;
using Domain.Utility;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Service;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Cost centre ledger screen report; the debit and credit totals build up across rows into the
    /// stored columns.
    /// </summary>
    public class CSR_CCLedger : IScreenReport
    {
        bool bActive;
        double mTotDr, mTotCr;
        int iColDr, iColCr;
        int mPageBreaks;
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;
    } // end public class CSR_CCLedger 
} // end namespace Controller.Reports.ReportClass 
