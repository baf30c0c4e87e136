using Controller.Interfaces;
using Domain.DTOs;

namespace Controller.Services
{
    public class UserControlService : IUserControlService
    {
        private readonly IUserControlRepository userControlRepository;
    }
}
