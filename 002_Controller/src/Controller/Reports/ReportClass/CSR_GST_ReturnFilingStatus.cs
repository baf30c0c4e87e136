using Controller.DTOs;
using Controller.Interfaces;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for return filing status, holding a record count.
    /// </summary>
    public class CSR_GST_ReturnFilingStatus : IScreenReport
    {
        private List<SRFieldInfoDTO> _fieldInfos;
        private RepOptionsDTO _repOptions;
        private int _numOfRecords;
    }
}
