/*
 * Integer codes for email provider and body type, the int kinds held by EmailConfig and EmailDTO.
 */
namespace CrossCutting.Constants
{
    public class ProjConstants
    {
        public const int GMAIL_EMAIL_PROVIDER = 1;
        public const int OUTLOOK_EMAIL_PROVIDER = 4;
        public const int EMAIL_BODY_TYPE_INLINE = 1;
        public const int EMAIL_BODY_TYPE_WITH_ATTACHMENT = 2;
    }
}
