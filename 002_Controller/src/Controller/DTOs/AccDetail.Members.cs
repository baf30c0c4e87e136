using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The AccDetail members the program reads and sets.
    /// </summary>
    public partial class AccDetail
    {
        public string AccountName { get; set; }
        public int AltCurCode { get; set; }
        public int AltCurConRate { get; set; }
        public int AmountType { get; set; }
        public int AmtAltCur { get; set; }
        public double AmtMainCur { get; set; }
        public List<object> BillRefs { get; set; } = new List<object>();
        public string Broker { get; set; }
        public bool BrokerInvolved { get; set; }
        public double Brokerage { get; set; }
        public double BrokerageAmt { get; set; }
        public int BrokerageMode { get; set; }
        public DateTime Date { get; set; }
        public string InstrumentNo { get { return instrumentNo; } set { instrumentNo = value; } }
        public int InstrumentType { get { return instrumentType; } set { instrumentType = value; } }
        public string ShortNar { get; set; }
        public int SrNo { get; set; }
        public string VchNo { get; set; }
        public int VchSeriesCode { get; set; }
        public int VchType { get; set; }
        public int tmpAccCode { get; set; }
        public AccountDTO tmpAccMast { get; set; }
        public bool tmpIfCashBank { get; set; }
        public DateTime ClrDate { get; set; }
        public long tmpVchCode { get; set; }
    }
}
