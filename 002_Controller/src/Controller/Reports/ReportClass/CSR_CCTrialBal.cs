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
    /// Cost centre trial balance screen report.
    /// </summary>
    public class CSR_CCTrialBal : IScreenReport
    {
        /// <summary>
        /// Fixed column count used by this report.
        /// </summary>
        const int iColsCount = 15;
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
    } // end public class CSR_CCTrialBal 
} // end namespace Controller.Reports.ReportClass 
