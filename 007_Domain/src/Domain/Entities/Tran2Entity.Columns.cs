using System;

namespace Domain.Entities
{
    /// <summary>
    /// The voucher line columns of Tran2 as this program reads them (the dashboard's Tran2ItemRow and
    /// Tran2AccRow name them): the voucher (VchCode, VchType, Date, VchNo, VchSeriesCode), the line
    /// (SrNo, RecType, TranType), the second master, amounts Value1..Value3, D6/D8/D13, CM3 and Balance1.
    /// </summary>
    public partial class Tran2Entity
    {
        public int VchCode { get; set; }
        public short VchType { get; set; }
        public DateTime Date { get; set; }
        public string VchNo { get; set; }
        public int VchSeriesCode { get; set; }
        public int SrNo { get; set; }
        public short RecType { get; set; }
        public short TranType { get; set; }
        public int MasterCode2 { get; set; }
        public double Value1 { get; set; }
        public double Value2 { get; set; }
        public double Value3 { get; set; }
        public double D6 { get; set; }
        public double D8 { get; set; }
        public double D13 { get; set; }
        public short CM3 { get; set; }
        public double Balance1 { get; set; }
    }
}
