using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// GSTR-1 reconciliation screen with switches for details, amended, mismatched and uploaded
    /// entries.
    /// </summary>
    public class CSR_GSTR1_Reconcile:IScreenReport
    {
        private const long ErrorColor = 255L;
        private const long HighlightFlag = 64L;
        private bool _showDetails;
        private bool _showAmended;
        private bool _showMismatchOnly;
        private bool _showUploaded;
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
    }
}
