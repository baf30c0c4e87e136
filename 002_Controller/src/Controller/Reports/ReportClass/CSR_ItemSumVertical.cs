using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Item summary report laid out down rows. It keeps the current group and item with their
    /// opening and closing figures.
    /// </summary>
    public class CSR_ItemSumVertical : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;
		string groupName;
		string itemName;
		double openingQty;
		double openingValue;
		double receiptQty;
		double issueQty;
		double closingQty;
		double closingValue;
		bool showZero;
	}
}
