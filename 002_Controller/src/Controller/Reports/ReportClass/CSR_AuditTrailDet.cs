using System.Collections.Generic;
using Domain.Enums;
using Domain.Entities;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Domain.DTOs;
using Controller.Services;
using Heimdall.DBContext;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Detail view of the audit trail.
    /// </summary>
    public class CSR_AuditTrailDet : IScreenReport
    {
        private RepOptionsDTO repOptions;
        private List<SRFieldInfoDTO> srFields;
    }
}
