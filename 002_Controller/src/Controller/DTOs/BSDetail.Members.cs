using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The BSDetail members the program reads and sets.
    /// </summary>
    public partial class BSDetail
    {
        public double Amt { get; set; }
        public string BSName { get; set; }
        public double PercentOperatedOn { get; set; }
        public double PercentVal { get; set; }
        public BSMastDTO tmpBSMast { get; set; }
        public SchemeInfoDTO tmpSchemeInfo { get; set; }
        public int SrNo { get; set; }
        public string AccName1 { get; set; }
        public string AccName2 { get; set; }
    }
}
