/*
 * Holds one master type's rights as independent flags, plus a shared all-off default that
 * MasterPermissions.get returns for types with no stored entry.
 */
namespace Domain.Users.UserPermissions
{
    public sealed class UserMasterPermission
    {
        private bool _isCreationAllowed;
        private bool _isAlterationAllowed;
        private bool _isDeletionAllowed;
        private bool _canExport;
        private bool _canMerge;

        public bool canCreate { get; set; }
        public bool canModify { get; set; }
        public bool canDelete { get; set; }
        public bool canView { get; set; }
        public bool canList { get; set; }
    }

    /// <summary>
    /// none is a single mutable instance, so setting a flag on it changes the fallback that every
    /// caller receives.
    /// </summary>
    public static class UserMasterPermissionDefaults
    {
        /// <summary>
        /// Shared fallback for callers, with every right off.
        /// </summary>
        public static readonly UserMasterPermission none = new();
    }
}
