using System.Collections.Generic;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Domain.DTOs;
using Domain.Entities;
using R_ = Domain.Inx.Wheat.Constants.R_;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Horizontal account summary.
    /// </summary>
    public class CSR_AccSumHorizontal : IScreenReport
    {
        private RepOptionsDTO rOpt;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
        private int nextstat;
        private double totPOpen;
        private double totPClose;
        /// <summary>
        /// Remembers that the password has already been entered, so the user is not asked again.
        /// </summary>
        private bool isAccPasswordAlreadyTyped;
    }
}
