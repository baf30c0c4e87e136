using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The TransporterValidationResult members the program reads and sets.
    /// </summary>
    public partial class TransporterValidationResult
    {
        public bool DoNotShowGWSErr { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get { return errorMessage; } set { errorMessage = value; } }
        public bool Success { get; set; }
        public TransporterDetDTO TransporterDetails { get; set; }
        public string ValidationInfoMessage { get; set; }
    }
}
