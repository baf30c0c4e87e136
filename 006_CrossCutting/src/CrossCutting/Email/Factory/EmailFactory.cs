using System;
using CrossCutting.Constants;
using CrossCutting.Email.Interface;
using CrossCutting.Email.Provider;
using CrossCutting.Email.Providers;

namespace CrossCutting.Email.Factory
{
    /// <summary>Picks the sender for an e-mail provider number (ProjConstants.*_EMAIL_PROVIDER).</summary>
    public class EmailFactory
    {
        public IEmailSender getEmailSender(int emailProvider)
        {
            switch (emailProvider)
            {
                case ProjConstants.GMAIL_EMAIL_PROVIDER: return new GmailEmailSender();
                case ProjConstants.OUTLOOK_EMAIL_PROVIDER: return new OutlookEmailSender();
                default: throw new NotSupportedException("E-mail provider " + emailProvider + " is not supported.");
            }
        }
    }
}
