using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Order detail report. stockParamCount is kept next to the stockParams list.
    /// </summary>
    public class CSR_OrderDet : IScreenReport
    {
        int stockParamCount;
        List<StockParamConfig> stockParams;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

	}
}
