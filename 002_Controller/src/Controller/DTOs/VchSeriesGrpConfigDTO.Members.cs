using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The VchSeriesGrpConfigDTO members the program reads and sets.
    /// </summary>
    public partial class VchSeriesGrpConfigDTO
    {
        public int TmpVchSerGrpCode { get; set; }
        public List<object> VatAccCol { get; set; }
        public List<object> VchSeriesCodeCol { get; set; }
    }
}
