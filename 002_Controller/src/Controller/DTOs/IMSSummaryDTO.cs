/*
 * Holds Matched, Unmatched and Today counts for one CompId and PrefixId pair, as plain ints that
 * start at zero.
 */
namespace Controller.DTOs
{
    public partial class IMSSummaryDTO
    {
        public int CompId { get; set; }
        public int PrefixId { get; set; }
        public int Matched { get; set; }
        public int Unmatched { get; set; }
        public int Today { get; set; }
    }
}
