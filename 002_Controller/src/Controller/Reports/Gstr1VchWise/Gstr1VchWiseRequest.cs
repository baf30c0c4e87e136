/*
 * Section numbers for voucher-wise GSTR-1 requests: B2B is 1 and CDNR is 4.
 */
namespace Controller.Reports.Gstr1VchWise
{
    public static class Gstr1VchWiseRequest
    {
        public const int SECTION_B2B = 1;
        public const int SECTION_CDNR = 4;
    }
}
