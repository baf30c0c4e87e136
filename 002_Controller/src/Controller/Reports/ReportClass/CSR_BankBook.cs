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
    /// Bank book screen report; grand and sub totals for debit and credit are kept as fields so
    /// they build up across rows.
    /// </summary>
    public class CSR_BankBook : IScreenReport
    {
        TranServices mTranServ;

        double mGrandDr, mGrandCr;

        double iSubTotDr, mSubTotCr;

        /// <summary>
        /// Column positions for debit, credit and cheque or reference number are stored so totals
        /// land in the matching columns.
        /// </summary>
        int iColDr, iColCr, iColChequeOrRefNo;

        RepOptionsDTO mRepOptions;

        int mOptValue;

        private List<SRFieldInfoDTO> mFieldList;
    } // end public class CSR_BankBook 
} // end namespace Controller.Reports.ReportClass 
