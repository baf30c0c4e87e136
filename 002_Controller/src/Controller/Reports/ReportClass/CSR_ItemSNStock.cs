using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Stock report for one item, with running totals of quantity and value.
    /// </summary>
    public class CSR_ItemSNStock : IScreenReport
    {
        bool showDetails;
        long itemId;
        bool showZero;
        double totalQty;
        double totalValue;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

	}
}
