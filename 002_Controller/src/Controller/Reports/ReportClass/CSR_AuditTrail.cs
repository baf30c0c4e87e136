using System.Collections.Generic;
using Domain.Enums;
using Controller.Services;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Domain.DTOs;
using Domain.Entities;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Audit trail report that hands rows off to an inner report.
    /// </summary>
    public class CSR_AuditTrail : IScreenReport
{
        private RepOptionsDTO repOpt;
        private List<SRFieldInfoDTO> srFields;
        private IScreenReport innerReport;
        /// <summary>
        /// The last report id and operation status are kept so the inner report is built again only
        /// when one of them changes.
        /// </summary>
        private int lastRptID;
        private int lastOperStatus;
    }
}
