using System;

namespace Heimdall.Licensing
{
    /// <summary>
    /// What the licence server last confirmed for this installation; kept in the CompInfo store
    /// and published to the program after each successful validation.
    /// </summary>
    public class LicenseCacheDTO
    {
        public string SerialNo { get; set; }
        public DateTime ValidUpto { get; set; }
        public string MachineId { get; set; }
        public DateTime LastValidatedOn { get; set; }
        public int? CompanyLimit { get; set; }
        public FeatureEntryDTO[] Features { get; set; } = Array.Empty<FeatureEntryDTO>();
        public CompanyEntry[] Companies { get; set; } = Array.Empty<CompanyEntry>();
        public UserSlotIdentity[] UsersInfo { get; set; } = Array.Empty<UserSlotIdentity>();
    }

    /// <summary>
    /// The licence state of the running program: the serial number in use, the last confirmed
    /// cache, and why the licence is not in force when it is not.
    /// </summary>
    public class LicenseContext
    {
        public string SerialNo { get; set; }
        public LicenseCacheDTO Cache { get; set; }
        public string StateReason { get; set; }
    }

    /// <summary>
    /// Outcome of an activation or reactivation.
    /// </summary>
    public class ActivationResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public bool BlockedByRdpPolicy { get; set; }
    }

    /// <summary>
    /// Where the CompInfo database lives.
    /// </summary>
    public enum CompInfoBackend
    {
        Access,
        SqlServer
    }
}
