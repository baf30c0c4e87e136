// Stand-in part: filing GSTR-1 / IFF from the GST return dashboard (proceed to file, generate the portal summary,
// file with EVC, reset), all of them calls to the GST portal after an OTP sign-in. The portal protocol is not in this
// tree (see GSTFunc.EInvoiceGeneration.cs), so these members ask for no OTP and send nothing: they tell the user, through
// the caller's error popup, that the portal call is not available, answer "not done", and change no data.
using System;
using System.Threading.Tasks;
using Controller.DTOs;

namespace Controller.Helpers
{
    public partial class GSTFunc
    {
        /// <summary>
        /// "Proceed to file" of the period in repOpt (StartDate..EndDate). Delegates: error, warning and success
        /// popups (title, message), yes/no prompt (title, message), OTP prompt (return type) -> (otp, entered).
        /// True when the portal accepted the request.
        /// </summary>
        public Task<bool> ProceedToFile4GSTR1(RepOptionsDTO repOpt, Action<string, string> showError,
            Action<string, string> showWarning, Action<string, string> showSuccess, Func<string, string, bool> askYesNo,
            Func<int, (string otp, bool entryDone)> getOtp)
        {
            showError?.Invoke("GSTR-1", "Proceed to file " + NotAvailable);
            return Task.FromResult(false);
        }

        /// <summary>
        /// Generates the portal's summary of the period; answers (generated, auth key / response, portal error code).
        /// Delegates as ProceedToFile4GSTR1.
        /// </summary>
        public Task<(bool isSummaryGenerated, string authKey, int errorCode)> GetSumm4GSTRtn(RepOptionsDTO repOpt,
            Action<string, string> showError, Action<string, string> showWarning, Action<string, string> showSuccess,
            Func<string, string, bool> askYesNo, Func<int, (string otp, bool entryDone)> getOtp)
        {
            showError?.Invoke("GSTR-1", "Summary generation " + NotAvailable);
            return Task.FromResult((false, "", 0));
        }

        /// <summary>
        /// Files the return with EVC. Delegates as ProceedToFile4GSTR1, plus the opener of the GST setup page and the
        /// OTP prompt of the EVC step. True when the return was filed.
        /// </summary>
        public Task<bool> FileGSTRtn(RepOptionsDTO repOpt, Action<string, string> showError,
            Action<string, string> showWarning, Action<string, string> showSuccess, Func<string, string, bool> askYesNo,
            Func<int, (string otp, bool entryDone)> getOtp, Action openGSTSetup,
            Func<int, (string otp, bool entryDone)> getEvcOtp)
        {
            showError?.Invoke("GSTR-1", "Filing with EVC " + NotAvailable);
            return Task.FromResult(false);
        }

        /// <summary>
        /// Resets the GSTR-1 / IFF data saved on the portal for the period (repOpt.Text1 tells which). Delegates as
        /// ProceedToFile4GSTR1. True when the portal reset it.
        /// </summary>
        public Task<bool> ResetGSTR1(RepOptionsDTO repOpt, Action<string, string> showError,
            Action<string, string> showWarning, Action<string, string> showSuccess, Func<string, string, bool> askYesNo,
            Func<int, (string otp, bool entryDone)> getOtp)
        {
            showError?.Invoke("GSTR-1", "Reset " + NotAvailable);
            return Task.FromResult(false);
        }
    }
}
