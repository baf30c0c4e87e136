using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The IMSTaggingDataDTO members the program reads and sets.
    /// </summary>
    public partial class IMSTaggingDataDTO
    {
        public string DefaultStatusStr { get; set; }
        public int ITCStatusMonth { get; set; }
        public bool IsITCStatusUpdated { get; set; }
        public List<string> IsPndBlkVchList { get; set; }
        public List<IMSPartyInfoDTO> PartyInfoList { get; set; }
        public List<IMSPrevYrVchDTO> PrevYrVchList { get; set; }
        public List<int> RowIndices { get; set; }
        public List<int> Sec17VchList { get; set; }
        public DateTime VchDate { get; set; }
        public List<IMSVoucherInfoDTO> VoucherInfoList { get; set; }
    }
}
