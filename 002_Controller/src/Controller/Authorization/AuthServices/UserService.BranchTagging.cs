using System.Collections.Generic;

namespace Controller.Authorization.AuthServices
{
    public partial class UserService
    {
        /// <summary>
        /// Takes the branch tag off every user of the company (when multiple branches are turned off); the
        /// names of the users it was taken from, errMsg set on failure.
        /// </summary>
        public List<string> removeBranchTaggingFromAllUsers(out string errMsg) => _userRepository.clearBranchTaggingFromAllUsers(out errMsg);
    }
}
