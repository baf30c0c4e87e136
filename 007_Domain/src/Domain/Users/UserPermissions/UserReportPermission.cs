/*
 * Holds view and print flags for one report, plus a shared all-off instance whose flags any holder
 * can change.
 */
namespace Domain.Users.UserPermissions
{
    public sealed class UserReportPermission
    {
        private bool _showInMenu;
        private bool _canView;

        public bool canView { get; set; }
        public bool canPrint { get; set; }
    }

    public static class UserReportPermissionDefaults
    {
        public static readonly UserReportPermission none = new();
    }
}
