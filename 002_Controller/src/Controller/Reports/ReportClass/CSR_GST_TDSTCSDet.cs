using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report laid out over a fixed number of columns.
    /// </summary>
    public class CSR_GST_TDSTCSDet : IScreenReport
    {
        const int columnCount = 11;
        /// <summary>
        /// The key columns are counted within columnCount, so 3 of the 11 leave 8 other columns.
        /// </summary>
        const int keyColumnCount = 3;
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;

	}
}
