using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
	/// <summary>
	/// Profit and loss report; showPreviousYear adds the earlier year's figures.
	/// </summary>
	public class CSR_ProfitLoss_Sch3 : IScreenReport
	{
		RepOptionsDTO repOptions;
		int repMode;
		List<SRFieldInfoDTO> fieldInfos;
		bool showPreviousYear;
	}
}
