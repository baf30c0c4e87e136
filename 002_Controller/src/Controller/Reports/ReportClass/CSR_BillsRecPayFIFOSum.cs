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
    /// Summary form of the FIFO bills receivable and payable report, holding its options, option
    /// value and field list.
    /// </summary>
    public class CSR_BillsRecPayFIFOSum : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
    } // end public class CSR_BillsRecPayFIFOSum 
} // end namespace Controller.Reports.ReportClass 
