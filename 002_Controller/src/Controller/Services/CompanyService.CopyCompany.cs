namespace Controller.Services
{
    public partial class CompanyService
    {
        /// <summary>
        /// Copies the configuration and, unless onlyConfig, the masters of the company sourceCompCode into the
        /// company just created (the open context). Users are copied on their own afterwards (copyUsers), so
        /// copyUsersAlso does not change what is copied here. False with the reason when the copy fails.
        /// </summary>
        public bool copyFromExistingCompany(string sourceCompCode, bool copyUsersAlso, bool onlyConfig, ref string errorMessage)
            => Repo.copyMastersConfigFromCompany(sourceCompCode, true, !onlyConfig, ref errorMessage);
    }
}
