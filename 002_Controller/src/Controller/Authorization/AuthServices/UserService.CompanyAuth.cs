namespace Controller.Authorization.AuthServices
{
    public partial class UserService
    {
        /// <summary>
        /// Whether user authentication is switched on for the open company (the flag the user
        /// repository keeps in the company's configuration rows).
        /// </summary>
        public bool isAuthEnabledInCompany() => _userRepository.checkIfAuthEnabledInBusy();

        /// <summary>
        /// Switches user authentication on or off for the open company.
        /// </summary>
        public void saveAuthStatusOfCompany(bool enable) => _userRepository.saveAuthStatusInBusy(enable);
    }
}
