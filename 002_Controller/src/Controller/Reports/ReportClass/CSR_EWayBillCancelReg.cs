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

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// E-way bill cancellation register; report rows are kept in a field for reuse.
    /// </summary>
    public class CSR_EWayBillCancelReg : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;
        List<SRRepDataDTO> mRepData;
    } // end class CSR_EWayBillCancelReg 
} // end namespace Controller.Reports.ReportClass 
