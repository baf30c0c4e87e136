using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;
using Controller.Services;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Monthly ITC tagging report that uses OtherServices. showDetails switches to detail rows.
    /// </summary>
    public class CSR_MonthlyITCTagging_2B : IScreenReport
    {
        bool showDetails;
        OtherServices otherServices;
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;

	}
}
