using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// GSTR-2 matching summary over a range of months for one GSTIN, with a details switch.
    /// </summary>
    public class CSR_GSTR2_MatchingSum : IScreenReport
    {
        private int _fromMonth;
        private int _toMonth;
        private bool _showDetails;
        private string _fromPeriod;
        private string _toPeriod;
        private string _gstin;
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
    }
}
