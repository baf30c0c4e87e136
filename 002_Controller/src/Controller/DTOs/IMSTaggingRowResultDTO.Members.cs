using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The IMSTaggingRowResultDTO members the program reads and sets.
    /// </summary>
    public partial class IMSTaggingRowResultDTO
    {
        public string IMSStatusStr { get; set; }
        public string ITCStatusStr { get; set; }
        public long VchCode { get; set; }
    }
}
