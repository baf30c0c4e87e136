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
    /// Horizontal cost centre summary screen report; the padding width is kept as a field.
    /// </summary>
    public class CSR_CCSumHor : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
        int iRPad;

    } // end public class CSR_CCSumHor 
} // end namespace Controller.Reports.ReportClass 
