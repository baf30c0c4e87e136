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
    /// Bill detail screen report; the two totals build up across rows, and the return type is held
    /// as a field.
    /// </summary>
    public class CSR_BillDet : IScreenReport
    {
        readonly TranServices mTranServ;
        double mTot, mTotPR;
        int RetType;
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
    } // end public class CSR_BillDet 
} // end namespace Controller.Reports.ReportClass 
