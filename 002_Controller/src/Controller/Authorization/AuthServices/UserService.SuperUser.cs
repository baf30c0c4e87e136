using System.Collections.Generic;
using Controller.Authorization.UserDTOs;
using Domain.Entities;

namespace Controller.Authorization.AuthServices
{
    public partial class UserService
    {
        /// <summary>
        /// The stored super user's profile and general permissions (as loadSubUserConfiguration reads a user), with
        /// the stored (hashed) password in password; null when no user of the name is stored.
        /// </summary>
        public UserConfigurationDTO loadSuperUser(string userName, out string password)
        {
            password = null;
            string stored = null;
            var cfg = loadSubUserConfiguration(userName, ref stored);
            if (cfg?.userProfile == null || cfg.userProfile.userId <= 0) return null;
            password = stored;
            return cfg;
        }

        /// <summary>
        /// Creates (mode 1) or modifies (mode 2) the super user: its profile, marked super user, and its general
        /// permissions (a super user has every other right). A new user's password, or a modified user's when
        /// updatePassword is set, is stored hashed from busyPassword (else the profile's), as for sub-users. False
        /// with the reason in responseMsg.
        /// </summary>
        public bool createSuperUser(UserConfigurationDTO configuration, int mode, bool updatePassword, string busyPassword, bool commit, ref string responseMsg)
        {
            var profile = configuration?.userProfile;
            var saved = saveUserProfile(profile, true, mode, updatePassword, busyPassword, commit, configuration, ref responseMsg);
            if (saved == null) return false;
            bool asNew = mode != 2;
            string err;
            var general = copied<UserGeneralRightsEntity>(configuration.generalPermissions ?? new UserGeneralPermissionsDTO());
            general.UserId = saved.userId;
            if (!_userRepository.saveUserGeneralPermissions(saved.userId, general, out err))
            {
                responseMsg = err;
                return false;
            }
            responseMsg = asNew ? "Super User created successfully." : "Super User modified successfully.";
            return true;
        }

        /// <summary>
        /// Saves a user's profile for createSubUser / createSuperUser: new (mode 1) or over the stored one (mode 2),
        /// marked super user or not. A new user's password, or a modified user's when updatePassword is set, is
        /// stored hashed from busyPassword (else the profile's); a modified user keeps its stored password
        /// otherwise, renamed or not (it is found by its id, under its old name). Null with the reason in
        /// responseMsg.
        /// </summary>
        private UserProfileEntity saveUserProfile(UserProfileDTO profile, bool superUser, int mode, bool updatePassword, string busyPassword,
            bool commit, UserConfigurationDTO configuration, ref string responseMsg)
        {
            if (profile == null || string.IsNullOrWhiteSpace(profile.userName))
            {
                responseMsg = "User name cannot be blank.";
                return null;
            }
            bool asNew = mode != 2;
            var stored = asNew ? null : storedProfile(profile);
            var entity = copied<UserProfileEntity>(profile);
            entity.isSuperUser = superUser;
            string plain = string.IsNullOrEmpty(busyPassword) ? profile.password : busyPassword;
            entity.password = asNew || updatePassword || stored == null
                ? (string.IsNullOrEmpty(plain) ? plain : new PasswordService().hashPassword(plain.ToUpper()))
                : stored.password;

            var saved = _userRepository.saveUserProfile(entity, asNew, asNew ? 0 : (stored?.userId ?? profile.userId), out string err, commit, configuration, stored?.userName ?? "");
            if (saved == null) responseMsg = err;
            return saved;
        }

        /// <summary>
        /// The stored profile a modified user is saved over: the one with its id (under the old name when
        /// the user is being renamed), else the one of its name.
        /// </summary>
        private UserProfileEntity storedProfile(UserProfileDTO profile)
        {
            if (profile.userId <= 0) return _userRepository.getUserProfileByUserName(profile.userName, out _);
            foreach (string name in _userRepository.getUserList())
            {
                var user = _userRepository.getUserProfileByUserName(name, out _);
                if (user != null && user.userId == profile.userId) return user;
            }
            return null;
        }
    }
}
