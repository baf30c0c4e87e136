using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Pending order report. Rows can be marked with the picture named below.
    /// </summary>
    public class CSR_PenOrder : IScreenReport
    {
        const string redBulletPicture = "PIC_RED_BULLET";
        int stockParamCount;
        List<StockParamConfig> stockParams;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

	}
}
