using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Tax category change report for the item named by itemId.
    /// </summary>
    public class CSR_ItemwiseTaxCategoryChange : IScreenReport
    {
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;
        int repMode;
        long itemId;

	}
}
