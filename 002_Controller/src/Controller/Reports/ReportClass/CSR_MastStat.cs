using Heimdall;
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Services;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Master status report. It reads configuration through MastConfigService, which is set once
    /// because the field is readonly.
    /// </summary>
    public class CSR_MastStat : IScreenReport
    {
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;
        readonly MastConfigService mastConfigService;
	}
}
