/*
 * Carries the header block of a GWS response: product and firm identity, the GWS strings, paging
 * counters, and a status with its message. Each property shares its name with one in
 * GWSDefaultHeaders, which holds the static request values; this class adds the response-only
 * fields. Every value is a string, numbers included, so callers must parse counts and page numbers
 * themselves.
 */
namespace CrossCutting.API.DTOs.GWS
{
    public class GWSResponseHeaderDTO
    {
        public string Product { get; set; }
        public string ProductVersion { get; set; }
        public string FirmName { get; set; }
        public string FirmGSTNo { get; set; }
        public string FirmPinCode { get; set; }
        public string FirmAddressLine1 { get; set; }
        public string FirmAddressLine2 { get; set; }
        public string FirmAddressLine3 { get; set; }
        public string FirmAddressLine4 { get; set; }
        public string FirmEmailId { get; set; }
        public string FirmPhoneNo { get; set; }
        public string FirmMobileNo { get; set; }
        public string FirmWhatsAppNo { get; set; }
        public string FirmWebsite { get; set; }
        public string FirmLocation { get; set; }
        public string FirmState { get; set; }
        public string FirmStateCode { get; set; }
        public string FirmCountry { get; set; }
        public string FirmUserName { get; set; }
        public string GWSString { get; set; }
        public string GWS2String { get; set; }
        public string GWS3String { get; set; }
        public string ResponseCount { get; set; }
        public string RequestedCount { get; set; }
        /// <summary>
        /// PageNo and MaxPageNo are text too, so compare them only after parsing, because string
        /// order puts "10" before "9".
        /// </summary>
        public string PageNo { get; set; }
        public string MaxPageNo { get; set; }
        public string ResponseStatus { get; set; }
        public string ResponseMessage { get; set; }
    }
}
