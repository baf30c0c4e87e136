using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The CCDataDTO members the program reads and sets.
    /// </summary>
    public partial class CCDataDTO
    {
        public string AccName { get; set; }
        public double AmtMainCur { get; set; }
        public string CCName { get; set; }
        public DateTime Date { get; set; }
        public string Length { get; set; }
        public string ShortNar { get; set; }
        public int SrNo { get; set; }
        public string VchNo { get; set; }
        public int VchType { get; set; }
        public int tmpAccCode { get; set; }
        public int tmpVchCode { get; set; }
    }
}
