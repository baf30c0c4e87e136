using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Audit log listing that keeps its options and field layout.
    /// </summary>
    public class CSR_MobileAppAuditLog : IScreenReport
    {
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;

	}
}
