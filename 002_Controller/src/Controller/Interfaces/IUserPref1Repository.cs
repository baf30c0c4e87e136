/*
 * Declares reading and saving the email configuration held in UserPreferences1Entity, and reading
 * and storing emails and a PDF folder path in Help2. Most of these methods report failures through
 * out ErrMsg.
 */
using Domain.Entities;

namespace Controller.Interfaces
{
    public interface IUserPref1Repository
    {
        void saveEmailConfig(UserPreferences1Entity userPref1Entity, bool isReset, bool isForProd, out string ErrMsg);

        UserPreferences1Entity getEmailConfig(string eMailConfigIdentity, out string ErrMsg);

        string getEmailsFromHelp2(bool includeAssetDtls, out string ErrMsg);

        void saveEmailToHelp2(string eMail, bool isSMTPEmail, out string ErrMsg);

        void savePdfFolderPathToHelp2(string folderName);

        string getPdfFolderPathFromHelp2();
    }
}
