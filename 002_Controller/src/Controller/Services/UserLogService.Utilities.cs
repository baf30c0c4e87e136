namespace Controller.Services
{
    public partial class UserLogService
    {
        /// <summary>Writes a line to the utilities log under the menu code that did the work.</summary>
        public void writeUtilitiesLog(string menuCode, string msg) => userLogRepository.writeUtilitiesLog(menuCode, msg);
    }
}
