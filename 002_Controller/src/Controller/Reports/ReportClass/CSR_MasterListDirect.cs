using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;
using Controller.Services;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Direct master list; showInactive decides whether inactive masters are listed.
    /// </summary>
    public class CSR_MasterListDirect : IScreenReport
    {
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;
        readonly MastConfigService mastConfigService;
        bool showInactive;

	}
}
