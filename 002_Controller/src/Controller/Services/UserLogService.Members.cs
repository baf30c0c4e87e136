using Controller.Interfaces;
using Controller.Registry;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    public partial class UserLogService
    {
        public UserLogService()
            : this(ServiceRegistry.Resolve<IUserLogRepository>())
        {
        }

        public UserLogService(IUserLogRepository repository)
        {
            userLogRepository = repository;
        }

        public void deleteUserLogTillDate(System.DateTime UptoDate, out string ErrMsg) => userLogRepository.deleteUserLogTillDate(UptoDate, out ErrMsg);
    }
}
