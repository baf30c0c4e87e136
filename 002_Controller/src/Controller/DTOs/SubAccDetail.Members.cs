using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The SubAccDetail members the program reads and sets.
    /// </summary>
    public partial class SubAccDetail
    {
        public string AccountName { get; set; }
        public double AltCurConRate { get; set; }
        public int AmountType { get; set; }
        public double AmtAltCur { get; set; }
        public double AmtMainCur { get; set; }
        public object CashFlow { get; set; }
        public DateTime Date { get; set; }
        public int GridSrNo { get; set; }
        public object SettlementAcc { get; set; }
        public string ShortNar { get; set; }
        public int SrNo { get; set; }
        public int TranType { get; set; }
        public string VchNo { get; set; }
        public int VchType { get; set; }
        public AccountDTO tmpAccMast { get; set; }
    }
}
