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
    /// Payment day book screen report, filtered by user and by normal, receipt or payment entries.
    /// </summary>
    public class CSR_CL_PayDayBook : IScreenReport
    {
        /// <summary>
        /// The two user labels differ, so a match on one will never equal the other; keep each
        /// where it is used.
        /// </summary>
        const string mcAllUsers = "--All Users--";
        const string mcAll = "All Users";
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;
        bool bNormalEntry, bReceiptEntry, bPaymentEntry;
        int iLocDocNo;
        string mLocDocDisplay, sMastUser;
    } // end public class CSR_CL_PayDayBook 
} // end namespace Controller.Reports.ReportClass 
