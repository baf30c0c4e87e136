using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The XMLVchDetDTO members the program reads and sets.
    /// </summary>
    public partial class XMLVchDetDTO
    {
        public int VchSeriesCode { get; set; }
        public int VchType { get; set; }
    }
}
