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
    /// Detail form of the data explorer report; report rows are kept in a field for reuse.
    /// </summary>
    public class CSR_DSExplorerDet : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;
        List<SRRepDataDTO> _PRepData;
        readonly TranServices mTranServ;
        readonly MastConfigService travMastService;
        /// <summary>
        /// Fixed width of the name column.
        /// </summary>
        const int iWidthName = 101;
    } // end public class CSR_DSExplorerDet 
} // end namespace Controller.Reports.ReportClass 
