using Domain.Models.MasterSetup.DTO;


namespace Controller.DTOs
{
    /// <summary>
    /// Markup structure tagging for a purchase, keyed by a date type string.
    /// </summary>
    public class PurcMarkupStructTaggingInfo
    {
        public string DateType;

        public string utm;
    }
}
