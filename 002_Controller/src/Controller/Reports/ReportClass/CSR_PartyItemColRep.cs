using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Party and item column report with fixed column widths.
    /// </summary>
    public class CSR_PartyItemColRep : IScreenReport
    {
        const int nameWidth = 40;
        const int columnWidth = 20;
        /// <summary>
        /// At most 20 columns of width 20, so the amount area can reach 400 characters beside the
        /// 40-character name.
        /// </summary>
        const int maxColumns = 20;
        readonly IPrintRepository printRepository;
        List<AccRegFldDTO> accRegFields;
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;
        int repMode;
        string partyName;

	}
}
