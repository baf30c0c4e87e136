// Stand-in for Sharp.Xmpp (not served on NuGet), written from Worker.cs's calls only: an XMPP address
// "node@domain/resource", made from a string.
using System;

namespace Sharp.Xmpp
{
    public sealed class Jid
    {
        public string Node { get; }
        public string Domain { get; }
        public string Resource { get; }

        public Jid(string jid)
        {
            if (string.IsNullOrWhiteSpace(jid))
                throw new ArgumentException("A JID must not be empty.", nameof(jid));
            string rest = jid.Trim();
            int slash = rest.IndexOf('/');
            if (slash >= 0)
            {
                Resource = rest.Substring(slash + 1);
                rest = rest.Substring(0, slash);
            }
            int at = rest.IndexOf('@');
            if (at >= 0)
            {
                Node = rest.Substring(0, at);
                rest = rest.Substring(at + 1);
            }
            if (rest.Length == 0)
                throw new ArgumentException("A JID needs a domain: " + jid, nameof(jid));
            Domain = rest;
        }

        public Jid(string domain, string node, string resource = null)
            : this((string.IsNullOrEmpty(node) ? "" : node + "@") + domain + (string.IsNullOrEmpty(resource) ? "" : "/" + resource))
        {
        }

        public static implicit operator Jid(string jid) => new Jid(jid);

        public override string ToString() =>
            (Node == null ? "" : Node + "@") + Domain + (string.IsNullOrEmpty(Resource) ? "" : "/" + Resource);
    }
}
