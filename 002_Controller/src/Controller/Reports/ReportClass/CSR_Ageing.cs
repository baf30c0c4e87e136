using System.Collections.Generic;
using Domain.DTOs;
using Domain.Entities;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Controller.Services;
using Heimdall.DBContext;
using Controller.Services.Configuration;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Ageing report.
    /// </summary>
    public class CSR_Ageing : IScreenReport
    {
        /// <summary>
        /// Boundaries of the ageing buckets, measured in days.
        /// </summary>
        private int[] timePeriods;
        private bool naviAppr;
        private readonly TranServices tranService;
        private RepOptionsDTO rO;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
    }
}
