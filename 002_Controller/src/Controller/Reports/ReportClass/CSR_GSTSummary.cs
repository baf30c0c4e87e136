using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Main GST summary, monthly or quarterly, laid out in eleven sections.
    /// </summary>
    public class CSR_GSTSummary : IScreenReport
    {
        /// <summary>
        /// Amounts fill columns 2 to 9 of the 11 columns: 2 plus 8 amount columns, minus one.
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
        private const int Section7 = 7;
        private const int Section8 = 8;
        private const int Section9 = 9;
        private const int Section10 = 10;
        private const int Section11 = 11;
        private bool _showDetails;
        private int _fromMonth;
        private bool _isQuarterly;
        private int _toMonth;
        private long _recNo;

        /// <summary>
        /// Fifty-one running totals, kept as separate fields.
        /// </summary>
        private double _total01, _total02, _total03, _total04, _total05, _total06, _total07, _total08, _total09, _total10, _total11, _total12, _total13, _total14, _total15, _total16, _total17, _total18, _total19, _total20, _total21, _total22, _total23, _total24, _total25, _total26, _total27, _total28, _total29, _total30, _total31, _total32, _total33, _total34, _total35, _total36, _total37, _total38, _total39, _total40, _total41, _total42, _total43, _total44, _total45, _total46, _total47, _total48, _total49, _total50, _total51;
        private List<object> _rows;
        private RepOptionsDTO _repOptions;
        private int _numOfRecords;
        private List<SRFieldInfoDTO> _fieldInfos;
    }
}
