using Controller.DTOs;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for GSTR-1 tables 7 and 10 opened on entry, holding a record count.
    /// </summary>
    public class CSR_GSTR1_Table7And10_OnEnter:IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private int _numOfRecords;
        private List<SRFieldInfoDTO> _fieldInfos;
    }
}
