using System;

namespace Controller.DTOs
{
    /// <summary>
    /// ExpiryDate is non-nullable. IsValid is a separate stored flag and is not computed from the
    /// date.
    /// </summary>
    public class HeimdallLicenseInfoDTO
    {
        public string ProductName { get; set; }
        public string LicenseKey { get; set; }
        public DateTime ExpiryDate { get; set; }
        public string LicenseType { get; set; }
        public string MachineId { get; set; }
        public string Status { get; set; }
        public bool IsValid { get; set; }
        public string SerialNo { get; set; }
        public string Plan { get; set; }
        public DateTime ValidUpto { get; set; }
        /// <summary>
        /// Whether the licence allows SQL Server data; null when the licence does not say.
        /// </summary>
        public bool? SqlSupport { get; set; }
    }
}
