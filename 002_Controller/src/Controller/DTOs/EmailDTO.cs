/*
 * Bundles what is needed to send one email: server host, port and credentials, sender and reply
 * details, subject, body, footer, recipients and attachments.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class EmailDTO
    {
        public short CompId { get; set; }
        public string Host { get; set; }
        public string Body { get; set; }
        public short Port { get; set; }
        public string Subject { get; set; }
        public string Password { get; set; }
        public string FromAddress { get; set; }
        public string FromDisplayName { get; set; }
        public string EmailFooter { get; set; }
        public string ReplyTo { get; set; }
        public short Priority { get; set; }
        /// <summary>
        /// The recipient, CC and attachment lists are null until assigned, so callers must create
        /// them before adding entries.
        /// </summary>
        public List<string> ToRecipients { get; set; }
        public string subText { get; set; }
        public List<string> Attachments { get; set; }
        public string SmtpUserName { get; set; }
        public List<string> CC { get; set; }
        /// <summary>
        /// BCC keeps a single string and BCCList keeps a list, and each can be filled without the
        /// other.
        /// </summary>
        public string BCC { get; set; }
        public List<string> BCCList { get; set; }
        public bool OAuth { get; set; }
        public bool SSL { get; set; }
        public string DisplayName { get; set; }

    }

}
