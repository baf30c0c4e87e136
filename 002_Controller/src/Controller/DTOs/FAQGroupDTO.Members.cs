using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The FAQGroupDTO members the program reads and sets.
    /// </summary>
    public partial class FAQGroupDTO
    {
        public string Code { get; set; }
        public short MasterType { get; set; }
        public string Name { get; set; }
    }
}
