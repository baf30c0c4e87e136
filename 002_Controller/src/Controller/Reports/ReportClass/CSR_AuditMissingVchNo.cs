using System.Collections.Generic;
using Domain.Enums;
using Domain.Entities;
using Domain.DTOs;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Controller.Services;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Audit report that lists missing voucher numbers.
    /// </summary>
    public class CSR_AuditMissingVchNo : IScreenReport
    {
        private RepOptionsDTO rO;
        private List<SRFieldInfoDTO> srFields;
        private readonly TranServices tranServices;
    }
}
