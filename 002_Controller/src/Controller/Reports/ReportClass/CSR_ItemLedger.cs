using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Item ledger for one item. Receipt and issue figures are kept as running quantity and value
    /// pairs.
    /// </summary>
    public class CSR_ItemLedger : IScreenReport
    {
        string itemName;
		string unitName;
		double openingQty;
		double openingValue;
		double receiptQty;
		double receiptValue;
		double issueQty;
		double issueValue;
		/// <summary>
		/// Quantities and values are rounded separately, so each has its own decimal count.
		/// </summary>
		int qtyDecimals;
		int valueDecimals;
		RepOptionsDTO repOptions;
		int repMode;
        List<SRFieldInfoDTO> fieldInfos;

	}
}
