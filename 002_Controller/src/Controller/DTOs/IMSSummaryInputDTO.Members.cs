using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The IMSSummaryInputDTO members the program reads and sets.
    /// </summary>
    public partial class IMSSummaryInputDTO
    {
        public bool FilterOnParty { get; set; }
        public string IMSStatusStr { get; set; }
        public int PartyCode { get; set; }
        public int ReportDateMode { get; set; }
        public int ReturnPrdMonth { get; set; }
        public string SectionStr { get; set; }
        public bool ShowNextPeriodData { get; set; }
    }
}
