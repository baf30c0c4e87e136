/*
 * Carries a company's identifiers, its active and locked flags, and a country id and name as plain
 * properties.
 */
namespace Controller.DTOs
{
    public partial class ExternalDataDTO
    {
        public string CompGuid { get; set; }
        public long CompId { get; set; }
        public int TrmId { get; set; }
        public bool ISActive { get; set; }
        public bool IsLocked { get; set; }
        public int CountryId { get; set; }
        public string Country { get; set; }
    }
}
