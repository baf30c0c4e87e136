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
    /// Summary form of the data explorer report; the id field is kept between calls.
    /// </summary>
    public class CSR_DSExplorerSum : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;
        long lngId;
    } // end public class CSR_DSExplorerSum 
} // end namespace Controller.Reports.ReportClass 
