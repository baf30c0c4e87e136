using Controller.DTOs;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for GSTR-1 table 8 opened on entry, with the same detail level as the main
    /// return.
    /// </summary>
    public class CSR_GSTR1_Table8_OnEnter:IScreenReport
    {
        private const int DetailLevel = 2;
        private RepOptionsDTO _repOptions;
        private int _numOfRecords;
        private List<SRFieldInfoDTO> _fieldInfos;
    }
}
