namespace Domain.Users.UserPermissions
{
    /// <summary>
    /// Two switches that both start false when nothing assigns them.
    /// </summary>
    public sealed class UserConfigPermission
    {
        private bool _isModerator;
        private bool _canEditSettings;
    }

    public static class UserConfigPermissionDefaults
    {
        /// <summary>
        /// Shared instance for every caller, never assigned by the code in this file.
        /// </summary>
        public static readonly UserConfigPermission none;
    }
}
