using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The XmlMastDetDTO members the program reads and sets.
    /// </summary>
    public partial class XmlMastDetDTO
    {
        public long GrpCode { get; set; }
        public int MasterType { get; set; }
    }
}
