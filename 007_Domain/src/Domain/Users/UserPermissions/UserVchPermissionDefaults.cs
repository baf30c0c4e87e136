namespace Domain.Users.UserPermissions
{
    public static class UserVchPermissionDefaults
    {
        /// <summary>
        /// Shared fallback for callers, never assigned in this file.
        /// </summary>
        public static readonly UserVoucherPermission none;
    }
}
