using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Profit and loss report. It keeps netProfit and groups down to at most maxLevels levels.
    /// </summary>
    public class CSR_ProfitLoss : IScreenReport
    {
        bool showDetails;
        double netProfit;
        const int maxLevels = 15;
		RepOptionsDTO repOptions;
		int repMode;
		List<SRFieldInfoDTO> fieldInfos;
    }
}
