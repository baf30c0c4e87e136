using CrossCutting.Constants;
using CrossCutting.Email.DTOs;
using CrossCutting.Email.Interface;
using DTOs = CrossCutting.Email.DTOs;

namespace CrossCutting.Email.Providers
{
    public partial class OutlookEmailSender : IEmailSender
    {
        /// <summary>
        /// This holds the message that is currently being sent.
        /// </summary>
        private EmailDTO _emailData;
    }
}
