using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Party-wise detail report for GSTR-1, with switches for details and amended entries.
    /// </summary>
    public class CSR_GSTR1_PartyWiseDet:IScreenReport
    {
        private bool _showDetails;
        private bool _showAmended;
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
    }
}
