using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for the input credit claim register, with a record count and a details switch.
    /// </summary>
    public class CSR_GSTInputClaimReg : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;

        private int _numOfRecords;
        private bool _showDetails;
    }
}
