using System.Collections.Generic;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using ConstsR=Domain.Enums.Constants.Reports;
using ConstsA = Domain.Enums.Constants.Acc;
using Domain.DTOs;
using Domain.Entities;
using R_ = Domain.Inx.Wheat.Constants.R_;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Ledger for a selected set of accounts.
    /// </summary>
    public class CSR_AccLedgerSelected : IScreenReport
    {
        private RepOptionsDTO rOpt;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
        /// <summary>
        /// Identifies which set each selected account belongs to.
        /// </summary>
        private List<int> setNos;
        private double totPOpen;
        private double totPClose;
        private double totOpen;
        private double totClose;
        private int nextDR;
        private int nextCR;
        private int nextStat;
    }
}
