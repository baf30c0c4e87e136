using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// GSTR-2 party-wise summary that can show mismatched parties only and keeps column totals.
    /// </summary>
    public class CSR_GSTR2_PartyWiseSum:IScreenReport
    {
        /// <summary>
        /// ErrorColor marks errors and MismatchColor marks mismatches, so the two can be told
        /// apart.
        /// </summary>
        private const long ErrorColor = 255L;
        private const long MismatchColor = 7697919L;

        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
        private int _fromMonth;
        private int _toMonth;
        private string _fromPeriod;
        private string _toPeriod;
        private bool _showDetails;
        private bool _showMismatchOnly;
        private double[] _totals;


    }
}
