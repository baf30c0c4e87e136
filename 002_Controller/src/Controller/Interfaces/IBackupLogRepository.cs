/*
 * Backup log storage: a start row records the type, site, version, company, background flag and
 * start time. A status update, keyed only by company name, adds the outcome, end time, location,
 * user and size. Two queries check whether a company is new and read its last backup.
 */
using System;

namespace Controller.Interfaces
{
    public interface IBackupLogRepository
    {
        void InsertBackupLogStart(string strBakType, string strBakBySite, string strBakVersion, string strCompanyName, bool blnIsBackgroundBackup, DateTime dtBakStartTime);
        void UpdateBackupLogStatus(string strCompanyName, bool blnIsBackupSuccessfull, DateTime dtBakEndTime, int intBakLocCode, string strUserNameMobileNo, long lngBakSizeInBytes);
        bool IsNewCompany(string strCompanyName);
        (DateTime dtLastBackupDate, bool blnIsBackgroundBackup, DateTime dtBackLogDateAsNow) GetLastBackupInfo(string strCompanyName);
    }
}
