using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Item history report for one item. The opening and closing quantities are kept for the header
    /// and footer.
    /// </summary>
    public class CSR_ItemBCNHistory : IScreenReport
    {
        bool showDetails;
        double openingQty;
        double closingQty;
        string itemName;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

	}
}
