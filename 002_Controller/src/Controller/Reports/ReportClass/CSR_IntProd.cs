using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Interest product report. showBills adds bill lines under each entry.
    /// </summary>
    public class CSR_IntProd : IScreenReport
    {
        bool showDetails;
        bool includeZero;
        bool showBills;
        double interestRate;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

	}
}
