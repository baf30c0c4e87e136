using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Error list screen that tracks the line it is on, starting at FirstLine.
    /// </summary>
    public class CSR_GST_ShowErrList : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
        private int _currentLine;
        
        /// <summary>
        /// Unlike the other reports, the colour and flag here are int constants rather than long.
        /// </summary>
        const int ErrorColor = 5592515;
        const int HighlightFlag = 64;
        const int FirstLine = 1;
    }
}
