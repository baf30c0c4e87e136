namespace Domain.Users.UserPermissions
{
    public sealed class UserMasterPermission
    {
        /// <summary>
        /// The five actions are independent flags, and all of them start false.
        /// </summary>
        private bool _isCreationAllowed;
        private bool _isAlterationAllowed;
        private bool _isDeletionAllowed;
        private bool _canExport;
        private bool _canMerge;
    }

    public static class UserMasterPermissionDefaults
    {
        /// <summary>
        /// Shared fallback for callers, never assigned in this file.
        /// </summary>
        public static readonly UserMasterPermission none;
    }
}
