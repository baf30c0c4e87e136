using System.Collections.Generic;
using System.Linq;
using Controller.Authorization.UserDTOs;
using Domain.Entities;

namespace Controller.Authorization.AuthServices
{
    public partial class UserService
    {
        /// <summary>
        /// The engine's existing users (USER_MAST masters) as login identities, to be mapped into
        /// the company's user store.
        /// </summary>
        public List<UserProfileDTO> setupExistingUsers()
            => _userRepository.getBusyUsers()
                .Select(u => new UserProfileDTO { userId = u.userId, userName = u.userName, password = u.password, isSuperUser = u.isSuperUser })
                .ToList();

        /// <summary>
        /// Adds to the company's user store each given user it does not hold yet (the password is
        /// stored hashed). With verifyPassword the users carry the password typed at login: a user
        /// already in the store must give its password (compared upper-cased, as at login), and a
        /// mismatch sets authFailed and stops the mapping; at a user's first login (not stored yet, or
        /// stored without a password, as the engine's users are mapped: the engine does not give their
        /// passwords) the typed password becomes the user's password.
        /// </summary>
        public UserMapDTO mapUsers(List<UserProfileDTO> users, bool verifyPassword = false)
        {
            var result = new UserMapDTO();
            var passService = new PasswordService();
            foreach (UserProfileDTO user in users ?? new List<UserProfileDTO>())
            {
                if (string.IsNullOrWhiteSpace(user?.userName))
                    continue;
                if (_userRepository.checkIfUserExists(user.userName))
                {
                    if (!verifyPassword)
                        continue;
                    UserProfileEntity stored = _userRepository.getUserProfileByUserName(user.userName, out string _);
                    if (stored != null && string.IsNullOrEmpty(stored.password) && !string.IsNullOrEmpty(user.password))
                    {
                        stored.password = passService.hashPassword(user.password.ToUpper());
                        _userRepository.updateUserPassword(stored);
                        result.userSaved = true;
                    }
                    else if (stored != null && !passService.verifyPassword((user.password ?? "").ToUpper(), stored.password))
                    {
                        result.authFailed = true;
                        result.errorMessage = "Invalid Password.";
                        return result;
                    }
                    continue;
                }
                var profile = new UserProfileEntity
                {
                    userName = user.userName,
                    password = string.IsNullOrEmpty(user.password) ? user.password : passService.hashPassword(user.password.ToUpper()),
                    isSuperUser = user.isSuperUser
                };
                if (_userRepository.createUser(profile, out string errMsg))
                    result.userSaved = true;
                else
                    result.errorMessage = errMsg;
            }
            var signedIn = users?.LastOrDefault(u => !string.IsNullOrWhiteSpace(u?.userName));
            if (signedIn != null)
                result.userContext = new LoginService(_userRepository).loadUserContextWithEntities(signedIn.userName, true, false).toUserContext();
            return result;
        }
    }
}
