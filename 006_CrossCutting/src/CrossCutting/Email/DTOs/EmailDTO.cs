/*
 * One outgoing message with its provider credentials, SMTP settings, addresses, body, attachments
 * and threading data. EmailService picks a sender from EmailProvider, and both shown senders hand
 * the whole object to SmtpMail.Send.
 */
using System.Collections.Generic;

namespace CrossCutting.Email.DTOs
{
    public class EmailDTO
    {
        public int UserId { get; set; }
        public string EmailProviderUsername { get; set; }
        public string EmailProviderAppPassword { get; set; }
        public int EmailProvider { get; set; }
        public string EmailProviderSMTPHost { get; set; }
        /// <summary>
        /// A short port fits the standard SMTP ports, but it cannot store a value above 32767.
        /// </summary>
        public short EmailProviderSMTPPort { get; set; }
        public string EmailProviderSMTPUsername { get; set; }
        public string EmailProviderSMTPPassword { get; set; }
        public string Subject { get; set; }
        public string FromAddress { get; set; }
        public string FromAddressName { get; set; }
        public string ToAddressess { get; set; }
        public bool IsHTMLBody { get; set; }
        public bool IsAttachmentExists { get; set; }
        public List<string> AttachmentRecords { get; set; }
        public List<string> TempAttachmentFiles { get; set; }
        public string EmailBody { get; set; }
        public string MessageId { get; set; }
        /// <summary>
        /// MessageId, InReplyTo and References carry the values of the mail threading headers of
        /// the same names.
        /// </summary>
        public string InReplyTo { get; set; }
        public List<string> References { get; set; }
        public List<string> CCAddressess { get; set; }
    }
}
