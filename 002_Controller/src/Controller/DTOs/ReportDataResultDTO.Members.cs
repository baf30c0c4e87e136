using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ReportDataResultDTO members the program reads and sets.
    /// </summary>
    public partial class ReportDataResultDTO
    {
        public List<SRFieldInfoDTO> FieldsInfo { get; set; }
        public List<SROnEnterInfoDTO> OnEnterData { get; set; }
        public List<List<object>> OtherInfo1Data { get; set; }
        public List<List<object>> Rows { get; set; }
    }
}
