using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The VchRequestDTO members the program reads and sets.
    /// </summary>
    public partial class VchRequestDTO
    {
        public object sortOrderForAccEntries { get; set; }
        public int vchCode { get; set; }
        public int vchSeriesCode { get; set; }
    }
}
