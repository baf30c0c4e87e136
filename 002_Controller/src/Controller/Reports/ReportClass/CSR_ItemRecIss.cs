using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Receipt and issue report; quantity, value and rate each have their own decimal count.
    /// </summary>
    public class CSR_ItemRecIss : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;
        int qtyDecimals;
        int valueDecimals;
        int rateDecimals;

	}
}
