using System.Collections.Generic;
using Domain.Enums;
using Domain.Enums.Constants;
using ConstsR = Domain.Enums.Constants.Reports;
using Domain.Inx.Wheat.Extensions;
using Domain.Inx.Wheat.Constants;
using Domain.DTOs;
using Domain.Entities;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Account register report.
    /// </summary>
    public class CSR_AccRegister : IScreenReport
    {
        private RepOptionsDTO rOpt;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
        /// <summary>
        /// These flags decide whether the passing-voucher fields and the GST cess values are
        /// loaded.
        /// </summary>
        private bool bGetPassingVchFields;
        private bool bGetGSTCessVals;
    }
}
