using System.Collections.Generic;
using System.Data.OleDb;
using Domain.Enums;
using Domain.Entities;
using Domain.DTOs;
using Domain.Entities.Reports;
using Controller.Services;
using Controller.ModelsDBMD;
using Controller.Helpers;
using Controller.Services.Configuration;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Heimdall.DBContext;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Summary ageing report.
    /// </summary>
    public class CSR_AgeingSum : IScreenReport
    {
        private int[] timePeriods;
        /// <summary>
        /// Set when every bucket is present.
        /// </summary>
        private bool hasAllBuckets;
        private RepOptionsDTO rO;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
    }
}
