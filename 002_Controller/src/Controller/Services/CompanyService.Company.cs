namespace Controller.Services
{
    public partial class CompanyService
    {
        public void closeCompany() => Repo.closeCompany();

        /// <summary>Copies the users of another company into the open one.</summary>
        public bool copyUsers(string companyCode, ref string errorMessage) => Repo.copyUsersFromCompany(companyCode, ref errorMessage);

        public bool checkHDDBinding(string companyCode, ref string errorMessage)
        {
            bool bound = Repo.checkHDDBinding(companyCode, out string error);
            errorMessage = error;
            return bound;
        }

        public bool checkHDDBindingForUser(string companyCode, string userCode, out string errorMessage)
            => Repo.checkHDDBindingForUser(companyCode, userCode, out errorMessage);
    }
}
