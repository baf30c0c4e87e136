/*
 * Checks a login: authenticate fetches the profile by user name from the repository, then compares
 * the given password with the stored hash through PasswordService. Each failure returns false with
 * a reason in msg, and success empties msg.
 */
using Domain.Entities;
using Domain.Users.UserPermissions;
using Controller.Authorization.UserDTOs;
using Controller.Interfaces;

namespace Controller.Authorization.AuthServices
{
    public partial class LoginService
    {
        private readonly IUserRepository _userRepository;
        private UserService _userService;

        /// <summary>
        /// With no argument, the repository comes from the service registry.
        /// </summary>
        public LoginService() : this(Controller.Registry.ServiceRegistry.Resolve<IUserRepository>())
        {
        }

        public LoginService(IUserRepository userRepository)
        {
            _userRepository = userRepository;
            // The UserService is built over the same repository instance.
            _userService = new UserService(userRepository);
        }

        /// <summary>
        /// Checks a user name and password against the stored profile; on failure msg says why.
        /// </summary>
        public bool authenticate(string userName, string password, out string msg, bool silent = false)
        {
            UserProfileEntity profile = _userRepository.getUserProfileByUserName(userName, out string err);
            if (profile == null)
            {
                // A repository error text takes precedence over the generic message.
                msg = string.IsNullOrEmpty(err) ? "Invalid user name." : err;
                return false;
            }
            if (!new PasswordService().verifyPassword(password, profile.password))
            {
                msg = "Invalid password.";
                return false;
            }
            msg = string.Empty;
            return true;
        }
    }
}
