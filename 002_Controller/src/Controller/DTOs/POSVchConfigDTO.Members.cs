using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The POSVchConfigDTO members the program reads and sets.
    /// </summary>
    public partial class POSVchConfigDTO
    {
        public bool AllowSettlement { get; set; }
        public bool BarCodeReading { get; set; }
        public bool BrokerNameReqd { get; set; }
        public int FTBrokerName { get; set; }
        public int FTDate { get; set; }
        public int FTMC { get; set; }
        public int FTNarration { get; set; }
        public int FTParty { get; set; }
        public int FTSaleType { get; set; }
        public int FTTranType { get; set; }
        public bool NarrationReqd { get; set; }
        public List<int> PriorityCol { get; set; }
        public long VSCode { get; set; }
        public long ValBroker { get; set; }
        public int ValDate { get; set; }
        public long ValMC { get; set; }
        public string ValNarration { get; set; }
        public long ValParty { get; set; }
        public long ValSaleType { get; set; }
        public int ValTranType { get; set; }
        public string tmpBrokerName { get; set; }
        public string tmpMCName { get; set; }
        public string tmpPartyName { get; set; }
        public string tmpStPtName { get; set; }
    }
}
