using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// E-mail settings kept with the user preferences: the CC addresses and the PDF folder the mail
    /// screens remember, through the user preference repository registered in ServiceRegistry.
    /// </summary>
    public partial class MailService
    {
        private IUserPref1Repository repository;

        public MailService()
        {
        }

        public MailService(IUserPref1Repository repository)
        {
            this.repository = repository;
        }

        private IUserPref1Repository Repo => repository ?? (repository = ServiceRegistry.Resolve<IUserPref1Repository>());

        public string getEmailFromHelp2(bool includeAssetDtls, ref string message)
        {
            string emails = Repo.getEmailsFromHelp2(includeAssetDtls, out string error);
            if (!string.IsNullOrEmpty(error)) message = error;
            return emails;
        }

        public void saveEmailToHelp2(string eMail, bool isSMTPEmail, ref string message)
        {
            Repo.saveEmailToHelp2(eMail, isSMTPEmail, out string error);
            if (!string.IsNullOrEmpty(error)) message = error;
        }

        public void savePdfFolderPathToHelp2(string folderName) => Repo.savePdfFolderPathToHelp2(folderName);

        public string getPdfFolderPathFromHelp2() => Repo.getPdfFolderPathFromHelp2();
    }
}
