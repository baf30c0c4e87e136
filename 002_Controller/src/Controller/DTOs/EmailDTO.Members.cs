using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The e-mail screens' names for the settings and message fields (the configuration screen
    /// and the e-mail screen). Where the class already holds the field under another name, the
    /// screens' name reads and writes that one.
    /// </summary>
    public partial class EmailDTO
    {
        /// <summary>1 send directly (SMTP), 4 through MS Outlook; 0 not configured.</summary>
        public short emailSendMode { get; set; }
        /// <summary>1 the report goes as a PDF attachment, 2 in the e-mail body.</summary>
        public short emailBodyType { get; set; }
        public bool rememberCC { get; set; }
        public bool rememberBCC { get; set; }
        public string emailHeader { get; set; }
        public string emailFooter { get => EmailFooter; set => EmailFooter = value; }
        public string emailBody { get => Body; set => Body = value; }
        public string subject { get => Subject; set => Subject = value; }
        public string smtpServer { get => Host; set => Host = value; }
        public short smtpPort { get => Port; set => Port = value; }
        public string emailAppPassword { get => Password; set => Password = value; }
        public string senderEmail { get => FromAddress; set => FromAddress = value; }
        public string senderUserName { get => FromDisplayName; set => FromDisplayName = value; }
        /// <summary>The configuration's reply-to address; in a message, its first recipient.</summary>
        public string recipientEmail { get; set; }
        public List<string> recipientEmailList { get => ToRecipients; set => ToRecipients = value; }
        public string ccAddress { get; set; }
        public List<string> ccAddressList { get => CC; set => CC = value; }
        public string bccAddress { get => BCC; set => BCC = value; }
        public List<string> bccAddressList { get => BCCList; set => BCCList = value; }
        public List<string> pdfAttachmentList { get => Attachments; set => Attachments = value; }
        public string pdfAttachmentPath { get; set; }
    }
}
