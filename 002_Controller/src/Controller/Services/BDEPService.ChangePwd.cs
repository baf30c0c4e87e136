using Controller.Constants;

namespace Controller.Services
{
    public partial class BDEPService
    {
        /// <summary>
        /// Changes the BDEP ID's password on the BDEP service (SC_BDEP_CHANGE_PWD); false with the
        /// service's reason in result when the old password is refused or the service can not be asked.
        /// </summary>
        public bool ChangeBDEPPwd(string bdepId, string oldPassword, string newPassword, out string result)
            => ask(new { SC = BDEPConstants.SC_BDEP_CHANGE_PWD, BDEPID = (bdepId ?? "").Trim(), Pwd = oldPassword ?? "", NewPwd = newPassword ?? "" },
                out _, out result);
    }
}
