using System.Collections.Generic;
using Domain.Enums;
using Domain.Entities;
using Domain.DTOs;
using Controller.Services;
using Controller.Helpers;
using Controller.ModelsDBMD;
using Controller.Services.Configuration;
using Domain.Enums.Constants;
using Heimdall.DBContext;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Account ledger report.
    /// </summary>
    public class CSR_AccLedger : IScreenReport
    {
        /// <summary>
        /// Word shown for credit balances.
        /// </summary>
        private string dispApplicCrWord;
        private bool isChequeInABC;
        /// <summary>
        /// When set, the closing balance is written back after the ledger has been run.
        /// </summary>
        private bool isUpdateClsBal;
        private readonly TranServices tranService;
        private double totPOpen;
        private double totPClose;
        /// <summary>
        /// The FC fields hold the same totals in foreign currency.
        /// </summary>
        private double totPOpenFC;
        private double totPCloseFC;
        private double totOpen;
        private double totClose;
        private int nextDR;
        private int nextCR;
        /// <summary>
        /// Position of the next statistics row.
        /// </summary>
        private int nextStat;
        private RepOptionsDTO rO;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
    }
}
