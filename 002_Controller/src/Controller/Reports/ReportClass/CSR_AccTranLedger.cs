using System.Collections.Generic;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Domain.DTOs;
using Controller.Services;
using Domain.Entities;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Account transaction ledger.
    /// </summary>
    public class CSR_AccTranLedger : IScreenReport
    {
        private readonly TranServices tranService;
        private RepOptionsDTO repOption;
        private int receiptGroup;
        private List<SRFieldInfoDTO> srFields;
    }
}
