// Stand-in part: GSTR-2B generation status and the IMS upload, both calls to the GST portal after an OTP sign-in.
// The portal client is not in this tree (see GSTFunc.EInvoiceGeneration.cs), so these members ask for no OTP and send
// nothing: they tell the user, through the caller's info popup, that the portal call is not available, and change no
// data.
using System;
using System.Threading.Tasks;
using Controller.Interfaces;

namespace Controller.Helpers
{
    public partial class GSTFunc
    {
        /// <summary>
        /// Asks the portal for the GSTR-2B of the return period of retPrdDate for the GSTIN and stores it.
        /// Delegates: yes/no prompt (title, message), info popup (title, message), OTP prompt (return type) ->
        /// (otp, entered), opener of the GST setup page.
        /// </summary>
        public Task getGSTR2BStatus(DateTime retPrdDate, string gstin, IGSTRepository repo,
            Func<string, string, bool> askYesNo, Action<string, string> showInfo,
            Func<int, (string otp, bool entryDone)> getOtp, Action openGSTSetup)
        {
            showInfo?.Invoke("GSTR-2B", "GSTR-2B generation " + NotAvailable);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Uploads the IMS actions of the month for the GSTIN. Delegates as getGSTR2BStatus, plus the error report
        /// opener (portal error JSON).
        /// </summary>
        public Task uploadIMSData(int month, string gstin, IGSTRepository repo,
            Func<string, string, bool> askYesNo, Action<string, string> showInfo,
            Func<int, (string otp, bool entryDone)> getOtp, Action<string> showErrors, Action openGSTSetup)
        {
            showInfo?.Invoke("IMS", "IMS upload " + NotAvailable);
            return Task.CompletedTask;
        }
    }
}
