using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
	/// <summary>
	/// Item-wise gross profit report. It keeps sales and cost totals so the profit can be worked
	/// out from them.
	/// </summary>
	public class CSR_ItemWiseGP : IScreenReport
	{
		RepOptionsDTO repOptions;
		int repMode;
        List<SRFieldInfoDTO> fieldInfos;
        double totalSales;
		double totalCost;
    }
}
