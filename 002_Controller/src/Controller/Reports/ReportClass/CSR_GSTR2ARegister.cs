using Controller.DTOs;
using Controller.Interfaces;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Register of GSTR-2A data, with switches for details and matched entries, read through a
    /// master service repository.
    /// </summary>
    public class CSR_GSTR2ARegister:IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private int _numOfRecords;
        private List<SRFieldInfoDTO> _fieldInfos;
        private bool _showDetails;
        private bool _showMatched;
        private IMasterServiceRepository _MSRepo;
    }
}
