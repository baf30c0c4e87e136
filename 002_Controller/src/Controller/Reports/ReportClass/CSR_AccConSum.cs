using System.Collections.Generic;
using Domain.DTOs;
using Domain.Entities;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Controller.Services;
using Heimdall.DBContext;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Consolidated account summary.
    /// </summary>
    public class CSR_AccConSum : IScreenReport
    {
        /// <summary>
        /// Voucher type used when none is selected.
        /// </summary>
        private const int DEF_VCHTYPE_0 = 15;
        private RepOptionsDTO rOpt;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
    }
}
