using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The BCNStructComponentDTO members the program reads and sets.
    /// </summary>
    public partial class BCNStructComponentDTO
    {
        public int Component { get; set; }
        public int PadAlign { get; set; }
        public string PadChar { get; set; }
        public int Width { get; set; }
    }
}
