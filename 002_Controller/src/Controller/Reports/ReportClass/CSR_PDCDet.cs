using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
	/// <summary>
	/// Post-dated cheque detail report.
	/// </summary>
	public class CSR_PDCDet : IScreenReport
	{
		RepOptionsDTO repOptions;
		int repMode;
		List<SRFieldInfoDTO> fieldInfos;
	}
}
