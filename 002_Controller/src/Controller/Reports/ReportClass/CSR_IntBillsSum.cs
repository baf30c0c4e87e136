using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Summary form of the bill interest report, with the same detail and zero-row options.
    /// </summary>
    public class CSR_IntBillsSum : IScreenReport
    {
        bool showDetails;
        bool includeZero;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

	}
}
