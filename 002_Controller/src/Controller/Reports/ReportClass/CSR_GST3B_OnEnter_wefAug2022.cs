using Controller.DTOs;
using Controller.Services;
using Domain.DTOs;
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
    /// GST 3B screen report opened on enter, in the layout that takes effect from August 2022.
    /// </summary>
    public class CSR_GST3B_OnEnter_wefAug2022 : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;
        /// <summary>
        /// Section numbers in the order they are listed. 4.3 and 4.30 are the same double, so the
        /// two entries cannot be told apart by value.
        /// </summary>
        double[] GSTR3BPattern = { 3, 3.1, 3.11, 3.12, 4, 4.1, 4.2, 4.3,
            4.30, 4.31, 4.32, 4.4, 4.5, 5, 5.1, 5.2, 5.3, 5.4, 5.5, 6, 6.1, 6.2, 6.3, 6.4, 7 };

    }
} // end namespace Controller.Reports.ReportClass 
