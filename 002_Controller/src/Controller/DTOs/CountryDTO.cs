/*
 * Holds a country row: short NATID and BASIC, an int COUNTRYID, a name and ECLCODE.
 */
namespace Controller.DTOs
{
    public partial class CountryDTO
    {
        public short NATID { get; set; }
        public int COUNTRYID { get; set; }
        public string COUNTRYNAME { get; set; }
        public short BASIC { get; set; }
        public string ECLCODE { get; set; }
    }
}
