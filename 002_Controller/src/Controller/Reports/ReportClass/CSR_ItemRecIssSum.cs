using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Summary screen report that keeps its options, mode and field layout.
    /// </summary>
    public class CSR_ItemRecIssSum : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

	}
}
