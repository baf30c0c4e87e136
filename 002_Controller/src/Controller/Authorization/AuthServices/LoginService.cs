using Domain.Entities;
using Domain.Users.UserPermissions;
using Controller.Authorization.UserDTOs;
using Controller.Interfaces;

namespace Controller.Authorization.AuthServices
{
    /// <summary>
    /// Handles sign-in using the user repository and the shared user service.
    /// </summary>
    public class LoginService
    {
        private readonly IUserRepository _userRepository;
        private UserService _userService;
    }
}
