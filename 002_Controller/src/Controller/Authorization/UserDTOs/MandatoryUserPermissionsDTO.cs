/*
 * Profile-level record for one user in one company: identity and master flag, password expiry and
 * change info, active and admin status, user type, input lock with lock date, auto and multiple
 * login, tamper details, expiry, last machine name and a password-policy check. Dates are kept as
 * strings.
 */
using Domain.Enums;
using Domain.Users.UserPermissions;

namespace Controller.Authorization.UserDTOs
{
    public partial class MandatoryUserPermissionsDTO
    {
        public int CompCode { get; set; }
        public bool IsMaster { get; set; }

        public string UserName { get; set; }
        public int Password { get; set; }

        public string PwdExpiry { get; set; }

        public string PwdChangeInfo { get; set; }

        public bool Active { get; set; }

        public string Remarks { get; set; }

        public bool IsAdmin { get; set; }

        public string UserType { get; set; }

        public bool InpLock { get; set; }

        public string LockDate { get; set; }

        public bool AutoLogin { get; set; }

        public bool IsTramper { get; set; }

        public string TramperInfo { get; set; }

        public bool IsExpired { get; set; }

        public bool Mult_Login { get; set; }

        public string Last_LMacName {  get; set; }

        public string Policy_DateTime { get; set; }

        public bool Is_NeedChkPWDPolicy { get; set; }
    }
}
