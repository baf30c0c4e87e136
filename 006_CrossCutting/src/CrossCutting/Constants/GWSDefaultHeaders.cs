/*
 * Static, process-wide values for the request header of GWS calls: product, firm identity and
 * address, the GWS strings and the requested count. Each name matches a property of
 * GWSResponseHeaderDTO, which adds the response-only paging and status fields. Everything is text
 * and starts null until set.
 */
namespace CrossCutting.Constants
{
    public static class GWSDefaultHeaders
    {
        public static string Product { get; set; }
        public static string ProductVersion { get; set; }
        public static string FirmName { get; set; }
        public static string FirmGSTNo { get; set; }
        public static string FirmPinCode { get; set; }
        public static string FirmAddressLine1 { get; set; }
        public static string FirmAddressLine2 { get; set; }
        public static string FirmAddressLine3 { get; set; }
        public static string FirmAddressLine4 { get; set; }
        public static string FirmEmailId { get; set; }
        public static string FirmPhoneNo { get; set; }
        public static string FirmMobileNo { get; set; }
        public static string FirmWhatsAppNo { get; set; }
        public static string FirmWebsite { get; set; }
        public static string FirmLocation { get; set; }
        public static string FirmState { get; set; }
        public static string FirmStateCode { get; set; }
        public static string FirmCountry { get; set; }
        public static string FirmUserName { get; set; }
        public static string GWSString { get; set; }
        public static string GWS2String { get; set; }
        public static string GWS3String { get; set; }
        /// <summary>
        /// Kept as text like every other field, so a number must be formatted before it is stored.
        /// </summary>
        public static string RequestedCount { get; set; }
    }
}
