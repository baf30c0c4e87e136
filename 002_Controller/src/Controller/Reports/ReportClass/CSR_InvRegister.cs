using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Invoice register; showItems and showTax add item and tax lines.
    /// </summary>
    public class CSR_InvRegister : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;
        bool showItems;
        bool showTax;

	}
}
