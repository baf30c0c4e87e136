using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// GSTR-2 party-wise detail report over a month range that keeps column totals.
    /// </summary>
    public class CSR_GSTR2_PartyWiseDet : IScreenReport
    {
        /// <summary>
        /// Colour used to mark mismatched rows.
        /// </summary>
        private const long MismatchColor = 7697919L;
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
        private int _fromMonth;
        private int _toMonth;
        private string _fromPeriod;
        private string _toPeriod;
        private bool _showDetails;
        private double[] _totals;
    }
}
