using Controller.DTOs;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// GST registers over a month range for one GSTIN, holding the current filter and the one
    /// before it.
    /// </summary>
    public class CSR_GST_Registers : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
        private int _numOfRecords;
        private int _fromMonth;
        private int _toMonth;
        /// <summary>
        /// The current filter is kept next to the previous one so the two can be compared.
        /// </summary>
        private FilterFlags _currentFilter;
        private FilterFlags _previousFilter;
        private string _fromPeriod;
        private string _toPeriod;
        private string _gstin;
        private string _registerName;
        
        /// <summary>
        /// Filter choices: the selected codes plus switches for nil, cancelled, amended, deemed,
        /// reverse charge and export entries.
        /// </summary>
        class FilterFlags
        {
            public List<string> selectedCodes;
            public bool includeNil;
            public bool includeCancelled;
            public bool includeAmended;
            public bool includeDeemed;
            public bool includeReverse;
            public bool includeExport;
        }
    }
}
