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
    /// Cost centre consolidated summary screen report.
    /// </summary>
    public class CSR_CCConSum : IScreenReport
    {
        /// <summary>
        /// Fixed width used for the columns of this report.
        /// </summary>
        const int iColWidth = 15;
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
    } // end public class CSR_CCConSum 
} // end namespace Controller.Reports.ReportClass 
