/*
 * Holds the IUserLogRepository that the service works through, fixed once constructed.
 */
using Controller.Interfaces;

namespace Controller.Services
{
    public partial class UserLogService
    {
        private readonly IUserLogRepository userLogRepository;
    }
}
