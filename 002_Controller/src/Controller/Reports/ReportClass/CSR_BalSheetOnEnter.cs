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
    /// Screen report opened on enter from the balance sheet, holding its own options, option value
    /// and field list.
    /// </summary>
    public class CSR_BalSheetOnEnter : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
    } // end class CSR_BalSheetOnEnter 
} // end namespace Controller.Reports.ReportClass 
