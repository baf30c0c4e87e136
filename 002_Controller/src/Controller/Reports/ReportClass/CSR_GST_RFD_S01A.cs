using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Refund statement with two sections.
    /// </summary>
    public class CSR_GST_RFD_S01A:IScreenReport
    {
        private const int FirstSection = 1;
        private const int SecondSection = 2;
        private RepOptionsDTO _repOptions;
        private int _numOfRecords;
        private List<SRFieldInfoDTO> _fieldInfos;
    }
}
