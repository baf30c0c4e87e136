using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Unmoved-items summary between two dates, which are kept as long values.
    /// </summary>
    public class CSR_ItemUnmovedSum : IScreenReport
    {
        long startDate;
        long endDate;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

	}
}
