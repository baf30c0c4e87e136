using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Journal register. It keeps debit and credit totals so the two can be compared at the end.
    /// </summary>
    public class CSR_JournalReg : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;
        double totalDebit;
        double totalCredit;

	}
}
