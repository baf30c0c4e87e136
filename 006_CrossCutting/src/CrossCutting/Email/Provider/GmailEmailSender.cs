using CrossCutting.Constants;
using CrossCutting.Email.DTOs;
using CrossCutting.Email.Interface;
using DTOs = CrossCutting.Email.DTOs;

namespace CrossCutting.Email.Provider
{
    public partial class GmailEmailSender : IEmailSender
    {
        private EmailDTO _emailData;
        /// <summary>
        /// These are the wait times between successive send attempts.
        /// </summary>
        private static readonly int[] RetryDelays;
    }
}
