using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report class; the header and total flags below are single bits (64 and 1), so one row
    /// can carry both.
    /// </summary>
    public class CSR_GST_SupOut_Reg : IScreenReport
    {
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;
        int repMode;
        const int highlightColor = 5592515;
        /// <summary>
        /// 64 is bit 6, which does not overlap totalRowFlag.
        /// </summary>
        const int headerRowFlag = 64;
        /// <summary>
        /// 1 is bit 0; test with a bitwise AND rather than equality when a row may also carry
        /// headerRowFlag.
        /// </summary>
        const int totalRowFlag = 1;

	}
}
