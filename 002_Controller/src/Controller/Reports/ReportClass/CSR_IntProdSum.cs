using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Summary form of the interest product report, with the same options.
    /// </summary>
    public class CSR_IntProdSum : IScreenReport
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
