using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Domain.Entities;
using CrossCuttingEmail = CrossCutting.Email;

namespace Controller.Services
{
    public partial class MailService
    {
        /// <summary>Name (UserPreferences1.Text01) the company's e-mail configuration is saved under.</summary>
        public const string EmailConfigIdentity = "EMAILCONFIG";

        /// <summary>The saved e-mail configuration; null when none is saved (or it cannot be read: errMsg).</summary>
        public EmailDTO getEmailConfig(out string errMsg)
        {
            UserPreferences1Entity row = Repo.getEmailConfig(EmailConfigIdentity, out errMsg);
            if (row == null) return null;
            return new EmailDTO
            {
                smtpServer = row.Text02 ?? "",
                senderEmail = row.Text03 ?? "",
                emailAppPassword = row.Text04 ?? "",
                senderUserName = row.Text05 ?? "",
                recipientEmail = row.Text06 ?? "",
                emailHeader = row.Text07 ?? "",
                emailFooter = row.Text08 ?? "",
                smtpPort = (short)(row.Value01 ?? 0),
                emailSendMode = (short)(row.Value02 ?? 0),
                emailBodyType = (short)(row.Value03 ?? 0),
                rememberCC = row.Option001 ?? false,
                rememberBCC = row.Option002 ?? false
            };
        }

        /// <summary>Saves the configuration (replacing a saved one); a failure comes back in errMsg.</summary>
        public void saveEmailConfig(EmailDTO config, ref string errMsg)
        {
            var row = new UserPreferences1Entity
            {
                Text01 = EmailConfigIdentity,
                Text02 = config.smtpServer ?? "",
                Text03 = config.senderEmail ?? "",
                Text04 = config.emailAppPassword ?? "",
                Text05 = config.senderUserName ?? "",
                Text06 = config.recipientEmail ?? "",
                Text07 = config.emailHeader ?? "",
                Text08 = config.emailFooter ?? "",
                Value01 = config.smtpPort,
                Value02 = config.emailSendMode,
                Value03 = config.emailBodyType,
                Option001 = config.rememberCC,
                Option002 = config.rememberBCC
            };
            Repo.saveEmailConfig(row, false, true, out string err);
            if (!string.IsNullOrEmpty(err)) errMsg = err;
        }

        private static bool IsSent(string result) => string.Equals(result, "Mail sent successfully.", StringComparison.Ordinal);

        /// <summary>Saves the changed configuration over the saved one.</summary>
        public void updateEmailConfig(EmailDTO config, ref string errMsg) => saveEmailConfig(config, ref errMsg);

        /// <summary>
        /// Sends the message with the configured sender (SMTP directly, or through Outlook as
        /// emailSendMode says): header, body and footer as its text, the PDFs attached. errMsg stays
        /// empty when the mail went out, else it holds the reason.
        /// </summary>
        public void sendMail(EmailDTO mail, ref string errMsg)
        {
            EmailDTO config = mail;
            if (string.IsNullOrWhiteSpace(config.smtpServer) && config.emailSendMode == 0)
            {
                config = getEmailConfig(out string readErr);
                if (config == null)
                {
                    errMsg = string.IsNullOrEmpty(readErr) ? "Email configuration is not set up." : readErr;
                    return;
                }
            }

            var to = new List<string>(mail.recipientEmailList ?? new List<string>());
            if (to.Count == 0 && !string.IsNullOrWhiteSpace(mail.recipientEmail)) to.Add(mail.recipientEmail);
            if (to.Count == 0)
            {
                errMsg = "No recipient e-mail address is specified.";
                return;
            }
            var cc = new List<string>(mail.ccAddressList ?? new List<string>());
            var bcc = (mail.bccAddressList ?? new List<string>()).Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().ToList();
            List<string> files = (mail.pdfAttachmentList ?? new List<string>()).Where(f => !string.IsNullOrWhiteSpace(f)).Distinct().ToList();
            string text = string.Join("\r\n\r\n", new[] { mail.emailHeader, mail.emailBody, mail.emailFooter }.Where(s => !string.IsNullOrEmpty(s)));

            var outgoing = new CrossCuttingEmail.DTOs.EmailDTO
            {
                EmailProvider = config.emailSendMode,
                EmailProviderSMTPHost = config.smtpServer,
                EmailProviderSMTPPort = config.smtpPort,
                EmailProviderUsername = config.senderEmail,
                EmailProviderAppPassword = config.emailAppPassword,
                FromAddress = config.senderEmail,
                FromAddressName = config.senderUserName,
                ToAddressess = string.Join(";", to.Distinct()),
                CCAddressess = cc,
                Subject = mail.subject ?? "",
                EmailBody = text,
                IsHTMLBody = false,
                IsAttachmentExists = files.Count > 0,
                AttachmentRecords = files
            };
            try
            {
                string result;
                var service = new CrossCuttingEmail.Services.EmailService();
                service.send(outgoing, out result);
                // The sender has no blind-copy field: the BCC addresses get their own copy, so no
                // recipient sees them.
                if (IsSent(result) && bcc.Count > 0)
                {
                    outgoing.ToAddressess = string.Join(";", bcc);
                    outgoing.CCAddressess = new List<string>();
                    service.send(outgoing, out result);
                }
                errMsg = IsSent(result) ? "" : result;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
        }
    }
}
