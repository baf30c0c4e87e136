/*
 * Declares deleting the user log up to a date and writing utility messages.
 */
namespace Controller.Interfaces
{
    public interface IUserLogRepository
    {
        void deleteUserLogTillDate(System.DateTime UptoDate, out string ErrMsg);
        void writeUtilitiesLog(string FullMessage, string msg);
    }
}
