using System.Collections.Generic;
using Domain.Enums;
using Domain.Entities;
using Domain.DTOs;
using Controller.Services;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// FIFO ageing report for accounts.
    /// </summary>
    public class CSR_AccAgeingFIFO : IScreenReport
    {
        /// <summary>
        /// Boundaries of the ageing buckets, measured in days.
        /// </summary>
        private int[] timePeriods;
        private RepOptionsDTO rO;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
    }
}
