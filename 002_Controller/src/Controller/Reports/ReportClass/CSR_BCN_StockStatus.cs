using System.Collections.Generic;
using Domain.Enums;
using Domain.Entities;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Domain.DTOs;
using Controller.Services;
using Controller.Helpers;
using ConstsR = Domain.Enums.Constants.Reports;
using System.Data.OleDb;
using ConstsA = Domain.Enums.Constants.Acc;
using Heimdall.DBContext;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Stock status by barcode.
    /// </summary>
    public class CSR_BCN_StockStatus : IScreenReport
    {
        /// <summary>
        /// The previously shown report id is kept for comparison with the next run.
        /// </summary>
        private int lastRptID;
        private RepOptionsDTO rOpt;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
    }
}
