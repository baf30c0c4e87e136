using Controller.DTOs;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Party-wise comparison report for GSTR-1 that can show mismatches only.
    /// </summary>
    public class CSR_GSTR1_PartyWiseCompare:IScreenReport
    {
        /// <summary>
        /// The colour values and highlight flag are long constants.
        /// </summary>
        private const long ErrorColor = 255L;
        private const long WarningColor = 33023L;
        private const long HighlightFlag = 64L;
        private bool _showDetails;
        private bool _showAmended;
        private bool _showMismatchOnly;
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
    }
}
