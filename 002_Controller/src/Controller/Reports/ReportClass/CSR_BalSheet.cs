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
    /// Screen report for the balance sheet; the fields below hold the options and column list that
    /// the report keeps between calls.
    /// </summary>
    public class CSR_BalSheet : IScreenReport
    {
        bool bActive;
        double mGrossProfited;
        /// <summary>
        /// Fixed width shared by the account-value columns of this report.
        /// </summary>
        const int iColAC = 15;
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
    } // end class CSR_BalSheet 
} // end namespace Controller.Reports.ReportClass 
