

/*
 * Has the same shape as the discount tagging info, with utm in place of utd.
 */
namespace Controller.DTOs
{
    public partial class PurcMarkupStructTaggingInfo
    {
        public string DateType;

        public string utm;
    }
}
