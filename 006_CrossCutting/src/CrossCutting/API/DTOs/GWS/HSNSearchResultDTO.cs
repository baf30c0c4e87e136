/*
 * One row of an HSN search result; every field, Rate and IGST included, is held as text.
 */
namespace CrossCutting.API.DTOs.GWS
{
    public class HSNSearchResultDTO
    {
        public string Code { get; set; }
        public string TradeName { get; set; }
        public string Unit { get; set; }
        public string Rate { get; set; }
        public string Description { get; set; }
        public string IGST { get; set; }
    }
}
