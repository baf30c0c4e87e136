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
    /// Drill-down view opened from FIFO ageing.
    /// </summary>
    public class CSR_AgeingFIFOOnEnter : IScreenReport
    {
        private RepOptionsDTO rO;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
    }
}
