/*
 * Holds the filters for an IMS summary query. FromDate and ToDate are strings, so their format is
 * not checked here, and LastRowId is a long that defaults to zero.
 */
namespace Controller.DTOs
{
    public partial class IMSSummaryInputDTO
    {
        public int CompId { get; set; }
        public bool IsHO { get; set; }
        public int PrefixId { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public bool ShowAll { get; set; }
        public long LastRowId { get; set; }
    }
}
