using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The udtGeneral members the program reads and sets.
    /// </summary>
    public partial class udtGeneral
    {
        public int I1 { get; set; }
        public string S1 { get; set; }
        public bool B1 { get; set; }
    }
}
