using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The CCOpBalDTO members the program reads and sets.
    /// </summary>
    public partial class CCOpBalDTO
    {
        public string AccName { get; set; }
        public double CCOpBal { get; set; }
        public string DCType { get; set; }
        public string Length { get; set; }
        public string SrNo { get; set; }
        public int tmpAccCode { get; set; }
        public long tmpCCCode { get; set; }
    }
}
