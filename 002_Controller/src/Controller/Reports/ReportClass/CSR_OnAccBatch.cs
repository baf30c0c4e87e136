using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;
using Controller.Services;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// On-account batch report that uses TranServices, which is set once because the field is
    /// readonly.
    /// </summary>
    public class CSR_OnAccBatch : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;
        readonly TranServices tranServices;

	}
}
