/*
 * Holds one series row: an int number, a description and a long site id.
 */
namespace Controller.DTOs
{
    public partial class BoSeriesRowDTO
    {
        private int _Number;
        private string _Description;
        private long _SiteID;
    }
}
