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
    /// Cash flow detail screen report; the three totals build up across rows.
    /// </summary>
    public class CSR_CashFlowDet : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
        double mTot, mFinalTot, mAccTot;
    } // end public class CSR_CashFlowDet 
} // end namespace Controller.Reports.ReportClass 
