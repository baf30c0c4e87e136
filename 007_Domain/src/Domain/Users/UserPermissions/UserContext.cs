/*
 * Gathers one user's profile and every permission group into a single object that callers fill and
 * read through its settable properties. It does no lookup of its own: callers reach a right
 * through the matching group, for example vouchers.get(type). A group left unset stays null.
 */
namespace Domain.Users.UserPermissions
{
    public sealed class UserContext
    {
        /// <summary>
        /// These private fields are separate from the public properties below, which keep their own
        /// values.
        /// </summary>
        private UserProfile _user;
        private GeneralPermissions _general;
        private MenuPermissions _menu;
        private VoucherPermissions _voucher;
        private MasterPermissions _master;
        private ReportPermissions _report;
        private ConfigPermissions _config;
        private MasterControlPermissions _masterControl;
        private BackDatePermissions _backDatePermissions;
        private LoginSchedules _loginSchedules;

        public UserProfile profile { get; set; }
        public GeneralPermissions general { get; set; }
        public MenuPermissions menus { get; set; }
        public VoucherPermissions vouchers { get; set; }
        public MasterPermissions masters { get; set; }
        public ReportPermissions reports { get; set; }
        public ConfigPermissions configs { get; set; }
        public MasterControlPermissions masterControls { get; set; }
        public BackDatePermissions backDateRules { get; set; }
        public LoginSchedules loginSchedule { get; set; }
    }
}
