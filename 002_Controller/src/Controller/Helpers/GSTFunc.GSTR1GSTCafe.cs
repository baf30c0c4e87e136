// Stand-in part: the GSTR-1 upload through GST Cafe (OTP request, token exchange, upload of the JSON file). The
// portal client is not in this tree (see GSTFunc.EInvoiceGeneration.cs), so nothing is sent: the task fails with the
// "not available" message (the warning delegate is the caller's success notice, so it is not called).
using System;
using System.Threading.Tasks;
using Controller.DTOs;

namespace Controller.Helpers
{
    public partial class GSTFunc
    {
        /// <summary>
        /// Uploads the GSTR-1 JSON file (filePath, fileName) of the options' period. Delegates: yes/no prompt (title,
        /// message), warning popup (title, message), OTP prompt (return type) -> (otp, entered), error-report opener.
        /// </summary>
        public Task UploadGSTR1DataWithGSTCafe(RepOptionsDTO repOpt, string filePath, string fileName, double amt1, double amt2,
            int repAPIVersion, Func<string, string, bool> askYesNo, Action<string, string> showWarning,
            Func<int, (string otp, bool entryDone)> getOtp, Action<bool, int> showErrorReport)
        {
            return Task.FromException(new NotSupportedException("GSTR-1 upload " + NotAvailable));
        }
    }
}
