using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Consumption summary for the item named by itemId. showValue and showZero shape the rows.
    /// </summary>
    public class CSR_ItemConSum : IScreenReport
    {
        long itemId;
        bool showValue;
        bool showZero;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

	}
}
