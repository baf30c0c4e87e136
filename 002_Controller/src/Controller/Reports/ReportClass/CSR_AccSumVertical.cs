using System.Collections.Generic;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Domain.DTOs;
using Domain.Entities;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Vertical account summary.
    /// </summary>
    public class CSR_AccSumVertical : IScreenReport
    {
        private RepOptionsDTO rOpt;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
        /// <summary>
        /// Running totals for the summary.
        /// </summary>
        private double totBO;
        private double totAc;
        private bool isAccPasswordAlreadyTyped;
    }
}
