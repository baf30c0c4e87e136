namespace Domain.Users.UserPermissions
{
    public static class UserVchPermissionDefaults
    {
        /// <summary>
        /// Shared fallback for callers, with every right off.
        /// </summary>
        public static readonly UserVoucherPermission none = new();
    }
}
