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
    /// Batch detail screen report; it keeps the current column key, ledger name and bill type
    /// between calls.
    /// </summary>
    public class CSR_BatchDet : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
        string mCurColKey, mLedName;
        int mBillType;
        readonly TranServices mTranServ;
    } // end public class CSR_BatchDet 
} // end namespace Controller.Reports.ReportClass 
