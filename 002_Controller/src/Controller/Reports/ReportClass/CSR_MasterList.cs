using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;
using Controller.Services;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Master list report that uses MastConfigService.
    /// </summary>
    public class CSR_MasterList : IScreenReport
    {
        /// <summary>
        /// 1E-09 is one billionth.
        /// </summary>
        const double epsilon = 1E-09;
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;
        readonly MastConfigService mastConfigService;

	}
}
