using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The FreezeVchConfigDTO members the program reads and sets.
    /// </summary>
    public partial class FreezeVchConfigDTO
    {
        public bool Frze { get; set; }
        public List<object> FrzeCol { get; set; }
        public DateTime FrzeDate { get; set; }
        public int FrzeType { get; set; }
    }
}
