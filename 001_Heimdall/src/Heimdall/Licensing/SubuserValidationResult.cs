/*
 * Holds the answer to a user identity validation: an ok flag and reason, slot-limit state, access
 * flags, user details, optional limits and counts, feature dates, catalog strings, and arrays of
 * features, user slots and companies.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;

namespace Heimdall.Licensing
{
    /// <summary>
    /// Response for validateUserIdentity. When <see cref="SlotLimitExceeded"/> is true,
    /// the access flags are false (copy of partner may_* at validate time) and the usage lists are empty.
    /// </summary>
    public class SubuserValidationResult
    {
        public bool Ok { get; set; }
        public bool SlotLimitExceeded { get; set; }
        public string Reason { get; set; }

        public bool MayDashboard { get; set; }
        public bool MayResource { get; set; }
        public bool MayAuthentication { get; set; }
        public string UserName { get; set; }
        public string MacId { get; set; }
        public string Email { get; set; }
        public string ValidateUntil { get; set; }
        public string CreatedDate { get; set; }
        /// <summary>
        /// Nullable, so an absent value stays null instead of reading as false or zero.
        /// </summary>
        public bool? MayApplicationManager { get; set; }
        public bool? UniquePerClient { get; set; }
        public int? ApplicationLimit { get; set; }
        public int? UsersWithoutNomachine { get; set; }
        public int? UsersAvailable { get; set; }
        /// <summary>
        /// Not nullable, so an unset date reads as DateTime.MinValue.
        /// </summary>
        public DateTime InAppTrial { get; set; }

        public DateTime InAppWatermarking { get; set; }

        public DateTime InAppApplicationManager { get; set; }
        public string FeaturesListUpdatedAt { get; set; }
        public string Catalog { get; set; }

        public string CatalogPush { get; set; }
        /// <summary>
        /// The arrays start empty rather than null, so callers can iterate them unless a setter
        /// assigns null.
        /// </summary>
        public FeatureEntryDTO[] Features { get; set; } = Array.Empty<FeatureEntryDTO>();
        public UserSlotIdentity[] UsersInfo { get; set; } = Array.Empty<UserSlotIdentity>();
        public CompanyEntry[] Companys { get; set; } = Array.Empty<CompanyEntry>();
    }
}
