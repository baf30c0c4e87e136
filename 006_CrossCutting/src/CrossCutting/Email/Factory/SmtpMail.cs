using System;
using System.Linq;
using System.Net;
using System.Net.Mail;
using CrossCutting.Email.DTOs;

namespace CrossCutting.Email.Factory
{
    /// <summary>
    /// The SMTP work shared by the provider senders: builds the MailMessage from an EmailDTO and sends it.
    /// A host given in EmailProviderSMTPHost is used instead of the provider's own server.
    /// </summary>
    internal static class SmtpMail
    {
        internal static void Send(EmailDTO mail, string providerHost)
        {
            bool ownServer = !string.IsNullOrWhiteSpace(mail.EmailProviderSMTPHost);
            int port = ownServer && mail.EmailProviderSMTPPort > 0 ? mail.EmailProviderSMTPPort : 587;
            string user = string.IsNullOrEmpty(mail.EmailProviderUsername) ? mail.EmailProviderSMTPUsername : mail.EmailProviderUsername;
            string password = string.IsNullOrEmpty(mail.EmailProviderAppPassword) ? mail.EmailProviderSMTPPassword : mail.EmailProviderAppPassword;

            using (var message = Build(mail, user))
            using (var client = new SmtpClient(ownServer ? mail.EmailProviderSMTPHost : providerHost, port))
            {
                client.DeliveryMethod = SmtpDeliveryMethod.Network;
                // The providers' servers take STARTTLS on 587 (and SSL on 465); a plain server elsewhere does not.
                client.EnableSsl = !ownServer || port == 587 || port == 465;
                client.UseDefaultCredentials = false;
                if (!string.IsNullOrEmpty(user))
                    client.Credentials = new NetworkCredential(user, password);
                client.Send(message);
            }
        }

        private static MailMessage Build(EmailDTO mail, string user)
        {
            var message = new MailMessage
            {
                From = new MailAddress(string.IsNullOrEmpty(mail.FromAddress) ? user : mail.FromAddress, mail.FromAddressName),
                Subject = mail.Subject,
                Body = mail.EmailBody,
                IsBodyHtml = mail.IsHTMLBody,
            };
            foreach (var to in Split(mail.ToAddressess)) message.To.Add(to);
            foreach (var cc in (mail.CCAddressess ?? Enumerable.Empty<string>()).SelectMany(Split)) message.CC.Add(cc);
            if (mail.IsAttachmentExists && mail.AttachmentRecords != null)
                foreach (var file in mail.AttachmentRecords) message.Attachments.Add(new Attachment(file));
            if (!string.IsNullOrEmpty(mail.MessageId)) message.Headers["Message-Id"] = mail.MessageId;
            if (!string.IsNullOrEmpty(mail.InReplyTo)) message.Headers["In-Reply-To"] = mail.InReplyTo;
            if (mail.References != null && mail.References.Count > 0) message.Headers["References"] = string.Join(" ", mail.References);
            return message;
        }

        private static string[] Split(string addresses)
            => (addresses ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()).Where(a => a.Length > 0).ToArray();
    }
}
