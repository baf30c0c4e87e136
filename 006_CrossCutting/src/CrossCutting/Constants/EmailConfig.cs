/*
 * Static holder for one set of mail settings shared by the whole process. It mirrors most of
 * EmailDTO but keeps the SMTP port as a string, where EmailDTO uses a short.
 */
namespace CrossCutting.Constants
{
    public static class EmailConfig
    {
        public static int UserId { get; set; }
        public static string EmailProviderUsername { get; set; }
        public static string EmailProviderAppPassword { get; set; }
        /// <summary>
        /// An integer code of the same kind as those defined in ProjConstants.
        /// </summary>
        public static int EmailProvider { get; set; }
        public static string EmailProviderSMTPHost { get; set; }
        public static string EmailProviderSMTPPort { get; set; }
        public static string EmailProviderSMTPUsername { get; set; }
        public static string EmailProviderSMTPPassword { get; set; }
        public static string FromAddress { get; set; }
        public static int EmailBodyType { get; set; }
        public static string FromAddressName { get; set; }
        public static string ToAddresses { get; set; }
    }
}
