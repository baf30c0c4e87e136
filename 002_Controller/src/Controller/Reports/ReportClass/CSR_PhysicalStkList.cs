using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Physical stock list; showZero and showValue shape the rows.
    /// </summary>
    public class CSR_PhysicalStkList : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;
        bool showZero;
        bool showValue;

	}
}
