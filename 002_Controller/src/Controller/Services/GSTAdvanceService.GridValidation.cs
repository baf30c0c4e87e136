using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Services
{
    public partial class GSTAdvanceService
    {
        /// <summary>
        /// Outcome of checking the advance-reference grid of GSTAdvanceRefAdjust: the first failing row
        /// (1-based, 0 = none) with its message, an optional question for the user, and the rows that passed.
        /// </summary>
        public class GridValidationResult
        {
            public bool IsValid { get; set; }
            public string ErrorMessage { get; set; } = string.Empty;
            public int FailedRowNo { get; set; }
            public bool RequiresUserConfirmation { get; set; }
            public string ConfirmationMessage { get; set; } = string.Empty;
            public List<ItemGstDetDTO> ValidatedItems { get; set; }
        }
    }
}
