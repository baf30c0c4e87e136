using System.Collections.Generic;
using Domain.Enums;
using Domain.Entities;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Domain.DTOs;
using Controller.Services;
using Heimdall.DBContext;
using Controller.Services.Configuration;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Daily account summary.
    /// </summary>
    public class CSR_AccDailySum : IScreenReport
    {
        /// <summary>
        /// Voucher type used when none is selected.
        /// </summary>
        private const int DEF_VCHTYPE_0 = 15;
        private RepOptionsDTO repOptions;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
    }
}
