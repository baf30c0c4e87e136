/*
 * Sends one message through SmtpMail on the Office 365 SMTP host in a single try. Any exception
 * becomes retmsg: its message, joined with the inner exception's message when there is one.
 */
using CrossCutting.Constants;
using System;
using CrossCutting.Email.DTOs;
using CrossCutting.Email.Factory;
using CrossCutting.Email.Interface;
using DTOs = CrossCutting.Email.DTOs;

namespace CrossCutting.Email.Providers
{
    public partial class OutlookEmailSender : IEmailSender
    {
        private EmailDTO _emailData;

        public void send(EmailDTO inputval, out string retmsg)
        {
            _emailData = inputval;
            try
            {
                SmtpMail.Send(_emailData, "smtp.office365.com");
                retmsg = "Mail sent successfully.";
            }
            catch (Exception ex)
            {
                retmsg = ex.InnerException == null ? ex.Message : ex.Message + " " + ex.InnerException.Message;
            }
        }
    }
}
