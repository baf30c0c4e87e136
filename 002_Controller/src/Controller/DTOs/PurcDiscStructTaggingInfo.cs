using Domain.Models.MasterSetup.DTO;

namespace Controller.DTOs
{
    /// <summary>
    /// Discount structure tagging for a purchase, keyed by a date type string.
    /// </summary>
    public class PurcDiscStructTaggingInfo
    {
        public string DateType;
        public string utd;
    }
}
