using Controller.Interfaces;

namespace Controller.Services
{
    public class UserLogService
    {
        private readonly IUserLogRepository userLogRepository;
    }
}
