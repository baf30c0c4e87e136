using CrossCutting.Email.DTOs;
using CrossCutting.Email.Factory;

namespace CrossCutting.Email.Services
{
    public class EmailService
    {
        /// <summary>
        /// Sending goes through an IEmailSender that the factory picks.
        /// </summary>
        private readonly EmailFactory _emailFactory = new EmailFactory();

        /// <summary>Sends through the sender of inputval.EmailProvider; the result text comes back in retmsg.</summary>
        public void send(EmailDTO inputval, out string retmsg)
        {
            _emailFactory.getEmailSender(inputval.EmailProvider).send(inputval, out retmsg);
        }
    }
}
