using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The VchOFDetDTO members the program reads and sets.
    /// </summary>
    public partial class VchOFDetDTO
    {
        public string FieldName { get; set; }
        public int OFType { get; set; }
        public int SrNo { get; set; }
        public int VchSubDetails { get; set; }
    }
}
