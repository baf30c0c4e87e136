using Controller.DTOs;
using Controller.Models;
using Controller.Services;
using Domain.Issues;
using Domain.Masters;
using Domain.Reporting;
using Domain.Services;
using Domain.Utility;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Service;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Vertical cost centre summary screen report; the flags decide whether debit and credit totals
    /// and their gross figures are shown.
    /// </summary>
    public class CSR_CCSumVer : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
        double mTotDr, mTotCr, mGPDr, mGPCr;
        bool bDrCrShow, bGPDrCrShow;
    } // end public class CSR_CCSumVer 
} // end namespace Controller.Reports.ReportClass 
