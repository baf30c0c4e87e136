using CrossCutting.Email.DTOs;
using CrossCutting.Email.Factory;

namespace CrossCutting.Email.Services
{
    public class EmailService
    {
        /// <summary>
        /// Sending goes through an IEmailSender that the factory picks.
        /// </summary>
        private readonly EmailFactory _emailFactory;
    }
}
