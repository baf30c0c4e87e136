/*
 * Manages user records through IUserRepository. Simple checks and the user list pass straight
 * through. deleteUser removes a user only after confirming that no other user reads its rights.
 * updatePassword replaces the stored password with a new PasswordService hash. The parameterless
 * constructor gets the repository from the service registry.
 */
using System;
using System.Collections.Generic;
using Controller.Interfaces;
using Controller.Authorization.UserDTOs;
using Domain.Entities;
using Domain.Enums;
using Domain.DTOs;

namespace Controller.Authorization.AuthServices
{
    public partial class UserService
    {
        private readonly IUserRepository _userRepository;
        private Dictionary<string, string> DbtoEntityColumns;

        public UserService() : this(Controller.Registry.ServiceRegistry.Resolve<IUserRepository>())
        {
        }

        public UserService(IUserRepository userRepository)
        {
            _userRepository = userRepository;
        }

        public bool checkIfAuthEnabledInBusy() => _userRepository.checkIfAuthEnabledInBusy();

        public bool checkIfSuperUserExists() => _userRepository.checkIfSuperUserExists();

        public bool checkIfUserExists(string userName) => _userRepository.checkIfUserExists(userName);

        public bool isSuperUser(string userName) => _userRepository.isSuperUser(userName);

        public List<string> getUserList(bool includeActiveFlag = false, bool defaultFirstRecord = false)
            => _userRepository.getUserList(includeActiveFlag, defaultFirstRecord);

        /// <summary>
        /// Deletes a user with its rights and its engine user row, so the next login does not map it back;
        /// refused while another user reads its rights. The message says what was done, or why not.
        /// </summary>
        public bool deleteUser(string userName, out string message)
        {
            // This check runs first, so nothing is removed while another user depends on these
            // rights; the refusal message names those users.
            if (_userRepository.checkIfUserRightsAreUsedInOtherUser(userName))
            {
                message = "User '" + userName + "' cannot be deleted: its rights are used by " + string.Join(", ", _userRepository.getUserIdsWhoHaveRightsOfThisUser(userName)) + ".";
                return false;
            }
            _userRepository.deleteUser(userName, out message);
            // The repository reports a failed delete by filling message, so deleteUserInBusy runs
            // only after the profile delete has succeeded.
            if (!string.IsNullOrEmpty(message)) return false;
            _userRepository.deleteUserInBusy(userName);
            // The success text replaces whatever message the repository left.
            message = "User '" + userName + "' deleted successfully.";
            return true;
        }

        /// <summary>
        /// Stores a new password (hashed) for a user.
        /// </summary>
        public bool updatePassword(string userName, string newPassword, ref string message)
        {
            UserProfileEntity profile = _userRepository.getUserProfileByUserName(userName, out string err);
            if (profile == null)
            {
                // The same message rule as login applies: the repository error comes first,
                // otherwise a does-not-exist text.
                message = string.IsNullOrEmpty(err) ? "User '" + userName + "' does not exist." : err;
                return false;
            }
            // hashPassword draws a new salt on each call, so setting the same password twice
            // stores different strings, and verifyPassword still accepts both.
            profile.password = new PasswordService().hashPassword(newPassword);
            _userRepository.updateUserPassword(profile);
            message = "Password changed successfully.";
            return true;
        }

        /// <summary>
        /// Tree node for a table: its entity name, the ShowSrl and Srl values, a type, and child
        /// nodes for its columns.
        /// </summary>
        private class UserNode
        {
            private string TblName;
            private string EntityName;
            private bool ShowSrl;
            private List<UserNode> Columns;
            private int Srl;
            private EntityType Type;
        }
    }
}
