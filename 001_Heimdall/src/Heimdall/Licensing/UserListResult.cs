namespace Heimdall.Licensing
{
    using System;

    /// <summary>
    /// Response for getUsersWithAll. On <see cref="SlotLimitExceeded"/>, users are empty and
    /// counts are null.
    /// </summary>
    public class UserListResult
    {
        public bool Ok { get; set; }
        public string Reason { get; set; }
        public bool SlotLimitExceeded { get; set; }
        /// <summary>
        /// Null means no count was given, as on slot limit exceeded; it is not zero.
        /// </summary>
        public int? TotalUsers { get; set; }
        public UserSlotIdentity[] Users { get; set; } = Array.Empty<UserSlotIdentity>();
    }
}
