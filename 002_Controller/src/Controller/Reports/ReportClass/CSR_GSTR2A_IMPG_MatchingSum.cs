using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Matching summary for import of goods in GSTR-2A over a range of months for one GSTIN.
    /// </summary>
    public class CSR_GSTR2A_IMPG_MatchingSum : IScreenReport
    {
        /// <summary>
        /// The month range and the period strings are stored separately.
        /// </summary>
        private int _fromMonth;
        private int _toMonth;
        private string _fromPeriod;
        private string _toPeriod;
        private string _gstin;
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
    }
}
