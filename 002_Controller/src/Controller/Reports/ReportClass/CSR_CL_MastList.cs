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
    /// Master list screen report; the flags pick which master kinds are listed.
    /// </summary>
    public class CSR_CL_MastList : IScreenReport
    {
        /// <summary>
        /// The two user labels differ, so a match on one will never equal the other; keep each
        /// where it is used.
        /// </summary>
        const string mcAllUsers = "--All Users--";
        const string mcAll = "All Users";
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;
        bool bAcc, bProd, bVan, bEmp;
        int iUsers;
        string sMastUser, sMastType;
        readonly MastConfigService mMastService;
    } // end public class CSR_CL_MastList 
} // end namespace Controller.Reports.ReportClass 
