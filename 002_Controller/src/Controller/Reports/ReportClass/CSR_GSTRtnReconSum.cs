using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Summary of return reconciliation, with a details switch.
    /// </summary>
    public class CSR_GSTRtnReconSum:IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
        private bool _showDetails;
    }
}
