using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Refund statement report, holding a record count.
    /// </summary>
    public class CSR_GST_RFD_S04 : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private int _numOfRecords;
        private List<SRFieldInfoDTO> _fieldInfos;
    }
}
