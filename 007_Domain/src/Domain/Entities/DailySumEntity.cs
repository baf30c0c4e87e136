using System;

namespace Domain.Entities
{
    /// <summary>
    /// Daily totals per master pair and date (the dashboard reads them as DailySumRow): Dr/Cr pairs
    /// hold debits and credits, the D columns are passed through as stored.
    /// </summary>
    public class DailySumEntity
    {
        public int MasterCode1 { get; set; }
        public int MasterCode2 { get; set; }
        public DateTime Date { get; set; }
        public double Dr1 { get; set; }
        public double Cr1 { get; set; }
        public double Dr2 { get; set; }
        public double Cr2 { get; set; }
        public double D1 { get; set; }
        public double D2 { get; set; }
        public double D3 { get; set; }
        public double D4 { get; set; }
    }
}
