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
    /// Bill-wise profit screen report; the two amount fields carry values between calls.
    /// </summary>
    public class CSR_BillwiseProfit : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
        double mInvAmt, mGitIn;

    } // end public class CSR_BillwiseProfit 
} // end namespace Controller.Reports.ReportClass 
