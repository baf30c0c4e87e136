using System.Collections.Generic;
using Controller.DTOs;
using Domain.DTOs;
using Domain.Entities;
using Domain.Enums.Constants;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Detail of sync timings, built from collected rows.
    /// </summary>
    public class CSR_BOSyncTimingDet : IScreenReport
    {
        private RepOptionsDTO rOpt;
        private List<SRFieldInfoDTO> srFields;
        private List<SRRepDataDTO> tDumpRows;
    }
}
