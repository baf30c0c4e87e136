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
    /// Cash flow screen report.
    /// </summary>
    public class CSR_CashFlow : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
        /// <summary>
        /// Fixed width shared by the account-value columns of this report.
        /// </summary>
        const int iColAC = 15;
    } // end public class CSR_CashFlow 
} // end namespace Controller.Reports.ReportClass 
