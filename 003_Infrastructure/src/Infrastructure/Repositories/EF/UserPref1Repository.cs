using System;
using System.Linq;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// E-mail settings: a configuration is a UserPreferences1 row named by Text01 (its identity),
    /// Setting1 = 1 for the production configuration, Setting2 numbers the identities. The CC and BCC addresses last used and the
    /// folder PDFs go to are Help2 rows of RecordType HELP2_EMAIL (Code 1 = CC, 2 = BCC, 3 = PDF
    /// folder).
    /// </summary>
    public class UserPref1Repository : IUserPref1Repository
    {
        public const short HELP2_EMAIL = 41;
        private const int CODE_CC = 1, CODE_BCC = 2, CODE_PDF_FOLDER = 3;

        private readonly IMasterDbContext oDbcontext;

        public UserPref1Repository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        public void saveEmailConfig(UserPreferences1Entity userPref1Entity, bool isReset, bool isForProd, out string ErrMsg)
        {
            ErrMsg = "";
            if (userPref1Entity == null || string.IsNullOrWhiteSpace(userPref1Entity.Text01))
            {
                ErrMsg = "E-mail configuration has no name.";
                return;
            }
            short kind = (short)(isForProd ? 1 : 0);
            string identity = userPref1Entity.Text01.Trim();
            var existing = oDbcontext.UserPreferences1Set.Where(u => u.Setting1 == kind).ToList()
                .Where(u => string.Equals((u.Text01 ?? "").Trim(), identity, StringComparison.OrdinalIgnoreCase)).ToList();
            short number = existing.Select(u => u.Setting2).FirstOrDefault();
            if (existing.Count == 0)
                number = (short)((oDbcontext.UserPreferences1Set.Where(u => u.Setting1 == kind).Select(u => (short?)u.Setting2).Max() ?? 0) + 1);
            foreach (var row in existing) oDbcontext.UserPreferences1Set.Remove(row);
            if (!isReset)
            {
                userPref1Entity.Setting1 = kind;
                userPref1Entity.Setting2 = number;
                oDbcontext.UserPreferences1Set.Add(userPref1Entity);
            }
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// The configuration of the identity, the production one first; null when none is saved.
        /// </summary>
        public UserPreferences1Entity getEmailConfig(string eMailConfigIdentity, out string ErrMsg)
        {
            ErrMsg = "";
            string identity = (eMailConfigIdentity ?? "").Trim();
            return oDbcontext.UserPreferences1Set.ToList()
                .Where(u => string.Equals((u.Text01 ?? "").Trim(), identity, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(u => u.Setting1).FirstOrDefault();
        }

        private Help2Entity row(int code) => oDbcontext.Help2Set.FirstOrDefault(h => h.RecordType == HELP2_EMAIL && h.MasterType == 0 && h.Code == code);

        private void setRow(int code, string value)
        {
            var r = row(code);
            if (r == null) oDbcontext.Help2Set.Add(new Help2Entity { RecordType = HELP2_EMAIL, MasterType = 0, Code = code, Value = value });
            else r.Value = value;
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// The CC addresses last used (includeAssetDtls true, as the e-mail screen asks for CC),
        /// else the BCC ones; "" when none were saved.
        /// </summary>
        public string getEmailsFromHelp2(bool includeAssetDtls, out string ErrMsg)
        {
            ErrMsg = "";
            return row(includeAssetDtls ? CODE_CC : CODE_BCC)?.Value ?? "";
        }

        /// <summary>
        /// Keeps the CC (isSMTPEmail true, as the e-mail screen passes CC) or BCC addresses.
        /// </summary>
        public void saveEmailToHelp2(string eMail, bool isSMTPEmail, out string ErrMsg)
        {
            ErrMsg = "";
            setRow(isSMTPEmail ? CODE_CC : CODE_BCC, eMail ?? "");
        }

        public void savePdfFolderPathToHelp2(string folderName) => setRow(CODE_PDF_FOLDER, folderName ?? "");

        public string getPdfFolderPathFromHelp2() => row(CODE_PDF_FOLDER)?.Value ?? "";
    }
}
