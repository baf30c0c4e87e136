namespace Domain.Users.UserPermissions
{
    /// <summary>
    /// Two switches that both start false when nothing assigns them.
    /// </summary>
    public sealed class UserConfigPermission
    {
        private bool _isModerator;
        private bool _canEditSettings;

        public bool canView { get; set; }
        public bool canExecute { get; set; }
    }

    public static class UserConfigPermissionDefaults
    {
        /// <summary>
        /// Shared instance for every caller, with every right off.
        /// </summary>
        public static readonly UserConfigPermission none = new();
    }
}
