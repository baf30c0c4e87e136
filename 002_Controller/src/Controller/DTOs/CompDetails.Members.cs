using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The CompDetails members the program reads and sets.
    /// </summary>
    public partial class CompDetails
    {
        public int Component { get; set; }
        public string CustomVal { get; set; }
        public int PadAling { get; set; }
        public string PadChar { get; set; }
        public int Width { get; set; }
    }
}
