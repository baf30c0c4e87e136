using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report whose showDetails option switches between detail and summary rows.
    /// </summary>
    public class CSR_GST_eWayBill : IScreenReport
    {
        bool showDetails;
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;

	}
}
