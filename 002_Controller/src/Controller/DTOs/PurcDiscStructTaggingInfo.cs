
/*
 * Holds two strings, DateType and utd, for purchase discount structure tagging.
 */
namespace Controller.DTOs
{
    public partial class PurcDiscStructTaggingInfo
    {
        public string DateType;
        public string utd;
    }
}
