using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.DTOs;

namespace Controller.Services
{
    // Creating and changing a BDEP ID's profile and logo on the BDEP service (the change-BDEP screen).
    public partial class BDEPService
    {
        private object profileBody(int serviceCode, BDEPConfigDTO c) => new
        {
            SC = serviceCode,
            BDEPID = (c.BDEPID ?? "").Trim(),
            Pwd = c.Pwd ?? "",
            c.Name, c.ContactPerson, c.Add1, c.Add2, c.Add3, c.Add4,
            c.Mobile, c.WhatsAppNo, c.EMail, c.GSTNo, c.PAN, c.TIN, c.TypeOfTrade
        };

        /// <summary>Registers a new BDEP ID with the profile (SC_BDEP_GEN_BDEP_ID): its code (0 when refused) and the reason.</summary>
        public Task<(int code, string errMsg)> GenerateBDEPIDAsync(BDEPConfigDTO config)
            => Task.Run(() =>
            {
                bool ok = ask(profileBody(BDEPConstants.SC_BDEP_GEN_BDEP_ID, config), out BDEPAnswer answer, out string err);
                return (ok ? (int)answer.Number : 0, err);
            });

        /// <summary>Saves the changed profile of an existing BDEP ID (SC_MODIFY_BDEP_DETAILS).</summary>
        public Task<(bool success, string errMsg)> ModifyBDEPDetailsAsync(BDEPConfigDTO config)
            => Task.Run(() => (ask(profileBody(BDEPConstants.SC_MODIFY_BDEP_DETAILS, config), out _, out string err), err));

        /// <summary>GetBDEPIDImageCtr off the calling thread: success and the logo counter.</summary>
        public Task<(bool success, long imageCtr)> GetBDEPIDImageCtrAsync(string bdepId)
            => Task.Run(() => (GetBDEPIDImageCtr(bdepId, out long ctr, out _), ctr));

        /// <summary>GetBDEPIDImageLink off the calling thread: success and the logo link.</summary>
        public Task<(bool success, string imageLink)> GetBDEPIDImageLinkAsync(string bdepId)
            => Task.Run(() =>
            {
                string link = "", err = "";
                bool ok = GetBDEPIDImageLink(bdepId, ref link, ref err);
                return (ok, link);
            });

        /// <summary>Uploads the logo file (its content, under fileName) for the BDEP ID (SC_BDEP_UPLOAD_FILE_V1).</summary>
        public Task<(bool success, string errMsg)> UploadImageToBDEPAsync(string fileName, string filePath, string bdepId)
            => Task.Run(() =>
            {
                if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                    return (false, "Logo file not found.");
                var body = new
                {
                    SC = BDEPConstants.SC_BDEP_UPLOAD_FILE_V1,
                    BDEPID = (bdepId ?? "").Trim(),
                    FileName = fileName ?? Path.GetFileName(filePath),
                    Content = Convert.ToBase64String(File.ReadAllBytes(filePath))
                };
                return (ask(body, out _, out string err), err);
            });

        /// <summary>Records the uploaded logo's file name in the BDEP ID's profile (SC_MODIFY_BDEP_DETAILS).</summary>
        public Task<(bool success, string errMsg)> UpdateImageFileNameInBDEPIDAsync(string bdepId, string fileName)
            => Task.Run(() => (ask(new { SC = BDEPConstants.SC_MODIFY_BDEP_DETAILS, BDEPID = (bdepId ?? "").Trim(), ImageFileName = fileName ?? "" }, out _, out string err), err));

        /// <summary>Removes the BDEP ID's logo (its profile's image file name cleared, SC_MODIFY_BDEP_DETAILS).</summary>
        public bool RemoveBDEPImage(string bdepId, ref string errMsg)
        {
            bool ok = ask(new { SC = BDEPConstants.SC_MODIFY_BDEP_DETAILS, BDEPID = (bdepId ?? "").Trim(), ImageFileName = "", RemoveImage = true }, out _, out string err);
            errMsg = err;
            return ok;
        }

        /// <summary>
        /// The WhatsApp number of a mobile number: its digits, with India's dialling code 91 put in front of a
        /// ten-digit number when the company is in India (country 1); other numbers as given.
        /// </summary>
        public string GetWhatsAppNoFromMobileNo(string mobileNo, int country)
        {
            string digits = new string((mobileNo ?? "").Where(char.IsDigit).ToArray());
            if (country == COUNTRY.INDIA && digits.Length == 10) return "91" + digits;
            return digits;
        }
    }
}
