using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The SchemeInfoDTO members the program reads and sets.
    /// </summary>
    public partial class SchemeInfoDTO
    {
        public bool IsFreeItem { get; set; }
        public string SMName { get; set; }
        public short SMType { get; set; }
        public long tmpSMCode { get; set; }
    }
}
