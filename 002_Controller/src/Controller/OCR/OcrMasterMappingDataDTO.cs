/*
 * Collects the state for mapping masters: the masters still missing, suggested and available names
 * for each master kind, and one flag per kind saying whether mapping is needed. Every list starts
 * as an empty list rather than null, so callers can add to it or loop over it without a null
 * check.
 */
using System.Collections.Generic;

namespace Controller.OCR
{
    public partial class OcrMasterMappingDataDTO
    {
        public List<OcrPendingMasterDTO> MissingMasters { get; set; } = new();

        public List<string> SuggestedUnits { get; set; } = new();
        public List<string> SuggestedItems { get; set; } = new();
        public List<string> SuggestedAccounts { get; set; } = new();

        public List<string> MnfDistributors { get; set; } = new();
        public List<string> MnfMg { get; set; } = new();

        public List<string> AvailableUnits { get; set; } = new();
        public List<string> AvailableItems { get; set; } = new();
        public List<string> AvailableAccounts { get; set; } = new();
        public List<string> AvailableBillSundries { get; set; } = new();

        public List<string> AvailableDistributors { get; set; } = new();
        public List<string> AvailableMf { get; set; } = new();

        /// <summary>
        /// The flags are set on their own. Nothing in this class ties a flag to the matching lists,
        /// so the caller has to keep the two consistent.
        /// </summary>
        public bool NeedsUnitMapping { get; set; }
        public bool NeedsItemMapping { get; set; }
        public bool NeedsAccountMapping { get; set; }
        public bool NeedsBillSundryMapping { get; set; }
    }
}
