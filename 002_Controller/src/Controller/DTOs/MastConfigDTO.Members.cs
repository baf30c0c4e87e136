using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The MastConfigDTO members the program reads and sets.
    /// </summary>
    public partial class MastConfigDTO
    {
        public int[] AddnInfo { get; set; }
        public string[] AddnInfoBtLines { get; set; }
        public bool AddnInfoBtReq { get; set; }
        public int[] AddnInfoLen { get; set; }
        public bool AutoGeneratePrintName { get; set; }
        public bool FreezePrintName { get; set; }
        public int[] MastSubDetails { get; set; }
        public int MasterType { get { return masterType; } set { masterType = value; } }
        public int NAType { get; set; }
        public int NoOfFld { get; set; }
        public string[] OF { get; set; }
        public int[] OFType { get; set; }
    }
}
