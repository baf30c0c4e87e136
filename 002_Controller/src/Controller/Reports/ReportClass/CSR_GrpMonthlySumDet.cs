using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report that groups figures down to at most maxLevels levels.
    /// </summary>
    public class CSR_GrpMonthlySumDet : IScreenReport
    {
        /// <summary>
        /// The same depth limit appears in the IMS and profit and loss reports.
        /// </summary>
        const int maxLevels = 15;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

	}
}
