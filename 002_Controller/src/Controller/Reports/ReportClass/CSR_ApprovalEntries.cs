using System.Collections.Generic;
using Domain.Enums;
using Domain.DTOs;
using Domain.Entities;
using Controller.Services;
using Controller.Helpers;
using Domain.Inx.Wheat.Extensions;
using Domain.Inx.Wheat.Constants;
using Domain.Enums.Constants;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Approval entries report.
    /// </summary>
    public class CSR_ApprovalEntries : IScreenReport
    {
        private RepOptionsDTO rO;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
        private readonly TranServices tranService;
        /// <summary>
        /// Entry in the user list that means no filter by user.
        /// </summary>
        private const string ALL_USERS = "--All Users--";
    }
}
