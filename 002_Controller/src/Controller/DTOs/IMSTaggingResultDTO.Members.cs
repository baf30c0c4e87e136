using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The IMSTaggingResultDTO members the program reads and sets.
    /// </summary>
    public partial class IMSTaggingResultDTO
    {
        public string IMSStatusStr { get; set; }
        public string ITCStatusStr { get; set; }
        public List<IMSTaggingRowResultDTO> RowResults { get; set; }
    }
}
