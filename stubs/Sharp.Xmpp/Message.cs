// Stand-in for Sharp.Xmpp (not served on NuGet), written from Worker.cs's calls only: a received chat
// message and the event data that carries it (e.Jid, e.Message.Body).
using System;

namespace Sharp.Xmpp
{
    public class Message
    {
        public Jid From { get; }
        public Jid To { get; }
        public string Body { get; }

        public Message(Jid from, Jid to, string body)
        {
            From = from;
            To = to;
            Body = body;
        }
    }

    public class MessageEventArgs : EventArgs
    {
        /// <summary>The sender of the message.</summary>
        public Jid Jid { get; }
        public Message Message { get; }

        public MessageEventArgs(Jid jid, Message message)
        {
            Jid = jid;
            Message = message;
        }
    }
}
