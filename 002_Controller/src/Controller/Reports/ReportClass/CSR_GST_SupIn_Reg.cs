using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report class that holds its options, field layout, mode and filter text between
    /// calls.
    /// </summary>
    public class CSR_GST_SupIn_Reg : IScreenReport
    {
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;
        int repMode;
        string filterText;
        /// <summary>
        /// The same highlight value appears in the outward-supply register, so both registers
        /// should change it together.
        /// </summary>
        const int highlightColor = 5592515;

	}
}
