using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The AccOpBalMultiCurrDTO members the program reads and sets.
    /// </summary>
    public partial class AccOpBalMultiCurrDTO
    {
        public double AltCurOpBal { get; set; }
        public double BaseCurOpBal { get; set; }
        public string BranchName { get; set; }
        public string DCType { get; set; }
        public string Name { get; set; }
        public int SrNo { get; set; }
        public int tmpBranchCode { get; set; }
        public int tmpCurCode { get; set; }
    }
}
