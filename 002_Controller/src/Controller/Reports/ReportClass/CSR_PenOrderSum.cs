using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Summary form of the pending order report, driven by stockParams.
    /// </summary>
    public class CSR_PenOrderSum : IScreenReport
    {
        List<StockParamConfig> stockParams;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

	}
}
