using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Drill-down summary opened on entry; its 4 amounts fill columns 2 to 5 of 11.
    /// </summary>
    public class CSR_GSTSummary_OnEnter : IScreenReport
    {
        private const int ColumnCount = 11;
        private const int AmountStartColumn = 2;
        private const int AmountColumnCount = 4;
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
    }
}
