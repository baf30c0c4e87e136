/*
 * Sends one message through SmtpMail on the Gmail SMTP host and reports success or the error text
 * through retmsg. Only SmtpException failures are retried, each after a blocking wait.
 */
using CrossCutting.Constants;
using System;
using System.Threading;
using CrossCutting.Email.DTOs;
using CrossCutting.Email.Factory;
using CrossCutting.Email.Interface;
using DTOs = CrossCutting.Email.DTOs;

namespace CrossCutting.Email.Provider
{
    public partial class GmailEmailSender : IEmailSender
    {
        private EmailDTO _emailData;
        /// <summary>
        /// Two delays allow at most three tries. Failures on attempts 0 and 1 wait 2000 and 5000
        /// ms; on attempt 2 the filter is false and the error is returned.
        /// </summary>
        private static readonly int[] RetryDelays = { 2000, 5000 };

        public void send(EmailDTO inputval, out string retmsg)
        {
            _emailData = inputval;
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    SmtpMail.Send(_emailData, "smtp.gmail.com");
                    retmsg = "Mail sent successfully.";
                    return;
                }
                catch (Exception ex) when (attempt < RetryDelays.Length && ex is System.Net.Mail.SmtpException)
                {
                    Thread.Sleep(RetryDelays[attempt]);
                }
                catch (Exception ex)
                {
                    retmsg = ex.InnerException == null ? ex.Message : ex.Message + " " + ex.InnerException.Message;
                    return;
                }
            }
        }
    }
}
