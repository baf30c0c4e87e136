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
    /// Bank reconciliation entries screen report, using a transaction service together with its
    /// options and field list.
    /// </summary>
    public class CSR_BankRecoEntries : IScreenReport
    {
        TranServices mTranServ;
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
    } // end public class CSR_BankRecoEntries 
} // end namespace Controller.Reports.ReportClass 
