using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;
namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for the GSTR-6 return, holding a record count.
    /// </summary>
    public class CSR_GSTR6:IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private int _numOfRecords;
        private List<SRFieldInfoDTO> _fieldInfos;
    }
}
