using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The HOConfigCreationDataDTO members the program reads and sets.
    /// </summary>
    public partial class HOConfigCreationDataDTO
    {
        public List<object> MaterialCentres { get; set; }
        public List<object> VchSeries { get; set; }
    }
}
