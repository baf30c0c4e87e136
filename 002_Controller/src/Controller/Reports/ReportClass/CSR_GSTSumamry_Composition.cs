using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// GST summary for composition dealers, monthly or quarterly, laid out in six sections.
    /// </summary>
    public class CSR_GSTSumamry_Composition : IScreenReport
    {
        /// <summary>
        /// With 11 columns and 8 amounts starting at column 2, the amounts fill columns 2 to 9,
        /// leaving column 10 as the last.
        /// </summary>
        private const int ColumnCount = 11;
        private const int AmountStartColumn = 2;
        private const int AmountColumnCount = 8;

        private const int Section1 = 1;
        private const int Section2 = 2;
        private const int Section3 = 3;
        private const int Section4 = 4;
        private const int Section5 = 5;
        private const int Section6 = 6;
        private bool _showDetails;

        private int _fromMonth;
        private int _toMonth;
        private bool _isQuarterly;

        /// <summary>
        /// Eighteen running totals, kept as separate fields.
        /// </summary>
        private double _total01, _total02, _total03, _total04, _total05, _total06, _total07, _total08, _total09, _total10, _total11, _total12, _total13, _total14, _total15, _total16, _total17, _total18;
        /// <summary>
        /// Rows are kept as plain objects.
        /// </summary>
        private List<object> _rows;
        private RepOptionsDTO _repOptions;
        private int _numOfRecords;
        private List<SRFieldInfoDTO> _fieldInfos;
    }
}
