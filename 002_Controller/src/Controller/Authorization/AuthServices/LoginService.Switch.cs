using Domain.Users.UserPermissions;

namespace Controller.Authorization.AuthServices
{
    public partial class LoginService
    {
        /// <summary>
        /// Moves the running session to another user: that user's rights are loaded and the user
        /// session restarts with them.
        /// </summary>
        public UserContext switchUserContext(string userName, bool authEnabled) => loadUserContext(userName, authEnabled);
    }
}
