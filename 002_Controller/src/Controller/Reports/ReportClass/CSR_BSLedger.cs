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
    /// Balance sheet ledger report.
    /// </summary>
    public class CSR_BSLedger : IScreenReport
    {
        private RepOptionsDTO rOpt;
        private int grpCount;
        private List<SRFieldInfoDTO> srFields;
        /// <summary>
        /// Group references that are currently expanded.
        /// </summary>
        private readonly List<int> expndLvlRefs;
        private bool isOpeningNeeded;
        /// <summary>
        /// Each entry pairs a parent group reference with a group name.
        /// </summary>
        private static readonly (int parentGrpRef, string gName)[] formattedAccounts;
        private HashSet<int> finalGOR;
    }
}
