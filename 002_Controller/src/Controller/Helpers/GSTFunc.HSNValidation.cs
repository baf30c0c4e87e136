using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Controller.DTOs;

namespace Controller.Helpers
{
    public partial class GSTFunc
    {
        /// <summary>
        /// Checks an HSN/SAC code before it is used or looked up: blank is refused when the code is
        /// mandatory (vldtMndt); a code with anything but digits is refused (IsBlocked); a length
        /// other than the 4, 6 or 8 digits GST returns take is a warning the user may pass
        /// (IsAllowed false, IsBlocked false). A well-formed code is allowed.
        /// </summary>
        public Task<(bool IsAllowed, string Message, bool IsBlocked)> ValidateHSNCodeWithPrompt(string hsn, bool vldtMndt = false,
            int gsType = 0, bool isDateWiseHSN = false, bool allowProceedOnLocalDuplicate = false)
        {
            string code = (hsn ?? string.Empty).Trim();
            if (code.Length == 0)
                return Task.FromResult(vldtMndt ? (false, "HSN/SAC Code is not specified.", true) : (true, string.Empty, false));
            if (!code.All(char.IsDigit))
                return Task.FromResult((false, "HSN/SAC Code '" + code + "' is not valid. It must contain digits only.", true));
            if (code.Length != 4 && code.Length != 6 && code.Length != 8)
                return Task.FromResult((false, "HSN/SAC Code '" + code + "' should be of 4, 6 or 8 digits. Do you want to continue?", false));
            return Task.FromResult((true, string.Empty, false));
        }

        // Stand-in: the status of HSN codes on the GST, e-way bill and e-invoice portals comes from
        // the GST web service through a GST Suvidha Provider; neither that client nor its protocol is
        // in this tree. No status is made up: hsnDetCol gets no entry (callers then leave the status
        // as it was) and the result is false.
        public Task<bool> ValidateHSNCodes(List<string> hsnCodes, int startIndex, Dictionary<string, GeneralDTO> hsnDetCol,
            bool showProgress, bool showMessage = false)
        {
            return Task.FromResult(false);
        }
    }
}
