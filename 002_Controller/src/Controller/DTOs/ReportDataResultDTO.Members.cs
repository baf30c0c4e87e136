using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ReportDataResultDTO members the program reads and sets.
    /// </summary>
    public partial class ReportDataResultDTO
    {
        public List<object> FieldsInfo { get; set; }
        public List<object> OnEnterData { get; set; }
        public List<object> OtherInfo1Data { get; set; }
        public List<object> Rows { get; set; }
    }
}
