using Controller.DTOs;
using Controller.Services;
using Domain.Issues;
using Domain.Masters;
using Domain.Reporting;
using Domain.Services;
using Domain.Utility;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Cost centre summaries screen report.
    /// </summary>
    public class CSR_CCSummaries : IScreenReport
    {
        /// <summary>
        /// Fixed width used for the columns of this report.
        /// </summary>
        const int iColWidth = 16;
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
    } // end public class CSR_CCSummaries 
} // end namespace Controller.Reports.ReportClass 
