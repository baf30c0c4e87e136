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
    /// Balance sheet screen report in schedule form, holding its own options, option value, field
    /// list and active flag.
    /// </summary>
    public class CSR_Balsheet_sch3 : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
        bool bActive;
    } // end class CSR_Balsheet_sch3 
} // end namespace Controller.Reports.ReportClass 
