using Controller.DTOs;
using Controller.Interfaces;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report listing GSTR-1 upload errors with per-head error amounts.
    /// </summary>
    public class CSR_GSTR1_Upload_Errors : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
        private List<SRRepDataDTO> _resultList;
        private string _fieldName;
        
        /// <summary>
        /// Error amounts for a single entry: each tax head, the taxable value and the total.
        /// </summary>
        class ErrorAmounts
        {
            public double igstError;
            public double cgstError;
            public double sgstError;
            public double cessError;
            public double taxableError;
            public double totalError;
        }
    }
}
