using System.Collections.Generic;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Domain.DTOs;
using Domain.Entities;
using R_ = Domain.Inx.Wheat.Constants.R_;
using ConstsA = Domain.Enums.Constants.Acc;
using ConstsR = Domain.Enums.Constants.Reports;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Ledger shown in horizontal layout.
    /// </summary>
    public class CSR_AccLedgerHorizontal : IScreenReport
    {
        private RepOptionsDTO rOpt;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
    }
}
