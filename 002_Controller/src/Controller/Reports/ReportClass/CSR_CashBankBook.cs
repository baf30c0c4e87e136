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
    /// Cash and bank book screen report; grand, brought-forward and running totals for debit and
    /// credit build up across rows.
    /// </summary>
    public class CSR_CashBankBook : IScreenReport
    {
        bool bActive;
        readonly TranServices mTranServ;
        double mGrandDr, mGrandCr, mGrandBFDr, mGrandBFCr;
        double mTotDr, mTotCr;
        int iColDr, iColCr;
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
    } // end public class CSR_CashBankBook 
} // end namespace Controller.Reports.ReportClass 
