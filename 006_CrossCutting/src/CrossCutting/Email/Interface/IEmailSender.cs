/*
 * One send per message; the outcome text comes back through retmsg.
 */
using CrossCutting.Email.DTOs;

namespace CrossCutting.Email.Interface
{
    public interface IEmailSender
    {
        void send(EmailDTO inputval, out string retmsg);
    }
}
