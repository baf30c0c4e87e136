using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The OpDetailDTO members the program reads and sets.
    /// </summary>
    public partial class OpDetailDTO
    {
        public string C1 { get; set; }
        public DateTime? EntryDate { get; set; }
        public int I1 { get; set; }
        public string MasterName1 { get; set; }
        public string MasterName2 { get; set; }
        public double OpAmount { get; set; }
        public string ShortNar { get; set; }
        public int SrNo { get { return srNo; } set { srNo = value; } }
        public int Type { get; set; }
        public string VchNo { get; set; }
    }
}
