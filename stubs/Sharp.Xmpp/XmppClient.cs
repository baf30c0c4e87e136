// Stand-in for Sharp.Xmpp's XmppClient (the library is not served on NuGet), written from Worker.cs's calls
// only. It speaks real XMPP over TCP (RFC 6120/6121): opens the stream, signs in with SASL PLAIN, binds a
// resource, announces presence, sends <message/> stanzas and raises Message for each received one with a body.
// With tls=true it upgrades the stream with STARTTLS first.
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Sharp.Xmpp.Client
{
    public class XmppClient : IDisposable
    {
        static readonly XNamespace Client = "jabber:client";
        static readonly XNamespace Streams = "http://etherx.jabber.org/streams";
        static readonly XNamespace Sasl = "urn:ietf:params:xml:ns:xmpp-sasl";
        static readonly XNamespace StartTls = "urn:ietf:params:xml:ns:xmpp-tls";
        static readonly XNamespace Bind = "urn:ietf:params:xml:ns:xmpp-bind";
        static readonly XNamespace Session = "urn:ietf:params:xml:ns:xmpp-session";

        readonly object writeLock = new object();
        TcpClient tcp;
        Stream stream;
        XmlReader reader;
        bool consumed;   // the reader stands on the last node of an element already read
        Thread readThread;
        volatile bool connected;
        bool disposed;
        int nextId;

        public string Hostname { get; }
        public string Username { get; }
        public string Password { get; }
        public int Port { get; }
        public bool Tls { get; }

        /// <summary>The full address bound by the server; null until connected.</summary>
        public Jid Jid { get; private set; }

        public bool Connected => connected;

        /// <summary>Raised on the reading thread for every received message that has a body.</summary>
        public event EventHandler<MessageEventArgs> Message;

        public XmppClient(string hostname, string username, string password, int port = 5222, bool tls = true)
        {
            Hostname = hostname;
            Username = username;
            Password = password;
            Port = port;
            Tls = tls;
        }

        /// <summary>Connects, authenticates and binds; throws when the server refuses.</summary>
        public void Connect(string resource = null)
        {
            if (disposed) throw new ObjectDisposedException(GetType().FullName);
            if (connected) throw new InvalidOperationException("Already connected.");
            try
            {
                tcp = new TcpClient();
                tcp.Connect(Hostname, Port);
                stream = tcp.GetStream();

                XElement features = OpenStream();
                if (Tls)
                {
                    if (features.Element(StartTls + "starttls") == null)
                        throw new AuthenticationException("The server does not offer STARTTLS.");
                    Send(new XElement(StartTls + "starttls"));
                    XElement answer = ReadElement();
                    if (answer.Name != StartTls + "proceed")
                        throw new AuthenticationException("The server refused STARTTLS.");
                    var ssl = new SslStream(stream, false);
                    ssl.AuthenticateAsClient(Hostname);
                    stream = ssl;
                    features = OpenStream();
                }

                bool plain = false;
                XElement mechanisms = features.Element(Sasl + "mechanisms");
                if (mechanisms != null)
                    foreach (XElement m in mechanisms.Elements(Sasl + "mechanism"))
                        plain |= m.Value == "PLAIN";
                if (!plain)
                    throw new AuthenticationException("The server does not offer SASL PLAIN.");

                string token = Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + Username + "\0" + Password));
                Send(new XElement(Sasl + "auth", new XAttribute("mechanism", "PLAIN"), token));
                XElement result = ReadElement();
                if (result.Name != Sasl + "success")
                    throw new AuthenticationException("Authentication failed for " + Username + "@" + Hostname + ": " + Names(result));

                features = OpenStream();
                var bindRequest = new XElement(Bind + "bind");
                if (!string.IsNullOrEmpty(resource))
                    bindRequest.Add(new XElement(Bind + "resource", resource));
                XElement bound = Query("set", bindRequest);
                Jid = new Jid(bound.Element(Bind + "bind").Element(Bind + "jid").Value);

                XElement session = features.Element(Session + "session");
                if (session != null && session.Element(Session + "optional") == null)
                    Query("set", new XElement(Session + "session"));

                // Initial presence: without it the server delivers no messages sent to the bare address.
                Send(new XElement(Client + "presence"));

                connected = true;
                readThread = new Thread(ReadLoop) { IsBackground = true, Name = "XMPP " + Jid };
                readThread.Start();
            }
            catch
            {
                CloseSocket();
                throw;
            }
        }

        /// <summary>Sends a chat message with the given body.</summary>
        public void SendMessage(Jid to, string body)
        {
            if (disposed) throw new ObjectDisposedException(GetType().FullName);
            if (!connected) throw new InvalidOperationException("Not connected.");
            Send(new XElement(Client + "message",
                new XAttribute("to", to.ToString()),
                new XAttribute("type", "chat"),
                new XAttribute("id", "m" + Interlocked.Increment(ref nextId)),
                new XElement(Client + "body", body)));
        }

        /// <summary>Ends the stream and the connection.</summary>
        public void Close()
        {
            if (connected)
            {
                connected = false;
                try { SendRaw("<presence type='unavailable'/></stream:stream>"); } catch { }
            }
            CloseSocket();
        }

        public void Dispose()
        {
            if (disposed) return;
            Close();
            disposed = true;
        }

        // Sends the stream header and reads the server's header and its features.
        XElement OpenStream()
        {
            SendRaw("<?xml version='1.0'?><stream:stream to='" + SecurityElement(Hostname) +
                "' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>");
            reader = XmlReader.Create(stream, new XmlReaderSettings { IgnoreWhitespace = true, DtdProcessing = DtdProcessing.Prohibit });
            reader.MoveToContent();
            if (reader.LocalName != "stream" || reader.NamespaceURI != Streams.NamespaceName)
                throw new IOException("The server did not open an XMPP stream.");
            consumed = true;
            XElement features = ReadElement();
            if (features.Name != Streams + "features")
                throw new IOException("Expected stream features, got " + features.Name);
            return features;
        }

        static string SecurityElement(string s) => System.Security.SecurityElement.Escape(s);

        // Reads the next top-level element of the stream; throws when the stream ends or carries an error.
        // It never reads past the element's end, since the server may wait for our answer before sending more.
        XElement ReadElement()
        {
            if (consumed)
            {
                if (!reader.Read())
                    throw new IOException("The server closed the XMPP stream.");
                consumed = false;
            }
            while (reader.NodeType != XmlNodeType.Element)
            {
                if (reader.NodeType == XmlNodeType.EndElement || !reader.Read())
                    throw new IOException("The server closed the XMPP stream.");
            }
            XElement element = ReadCurrent();
            consumed = true;
            if (element.Name == Streams + "error")
                throw new IOException("XMPP stream error: " + Names(element));
            return element;
        }

        XElement ReadCurrent()
        {
            var element = new XElement(XName.Get(reader.LocalName, reader.NamespaceURI));
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    if (reader.NamespaceURI != "http://www.w3.org/2000/xmlns/")
                        element.Add(new XAttribute(XName.Get(reader.LocalName, reader.NamespaceURI), reader.Value));
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement)
                return element;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        element.Add(ReadCurrent());
                        break;
                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                    case XmlNodeType.SignificantWhitespace:
                        element.Add(new XText(reader.Value));
                        break;
                    case XmlNodeType.EndElement:
                        return element;
                }
            }
            throw new IOException("The server closed the XMPP stream.");
        }

        static string Names(XElement element) =>
            string.Join(",", System.Linq.Enumerable.Select(element.Elements(), x => x.Name.LocalName));

        // Sends an IQ before the read thread runs and waits for its answer.
        XElement Query(string type, XElement payload)
        {
            string id = "q" + Interlocked.Increment(ref nextId);
            Send(new XElement(Client + "iq", new XAttribute("type", type), new XAttribute("id", id), payload));
            while (true)
            {
                XElement answer = ReadElement();
                if (answer.Name == Client + "iq" && (string)answer.Attribute("id") == id)
                {
                    if ((string)answer.Attribute("type") != "result")
                        throw new IOException("The server refused " + payload.Name.LocalName + ".");
                    return answer;
                }
            }
        }

        void ReadLoop()
        {
            try
            {
                while (connected)
                {
                    XElement stanza = ReadElement();
                    if (stanza.Name == Client + "message")
                    {
                        string body = (string)stanza.Element(Client + "body");
                        string from = (string)stanza.Attribute("from");
                        if (body == null || (string)stanza.Attribute("type") == "error")
                            continue;
                        Jid sender = from == null ? Jid : new Jid(from);
                        Message?.Invoke(this, new MessageEventArgs(sender, new Sharp.Xmpp.Message(sender, Jid, body)));
                    }
                    else if (stanza.Name == Client + "iq")
                    {
                        AnswerIq(stanza);
                    }
                }
            }
            catch (Exception)
            {
                // The connection is gone (closed by either side or broken): Connected turns false.
            }
            finally
            {
                connected = false;
                CloseSocket();
            }
        }

        // Answers pings with a result and any other request with service-unavailable, as RFC 6120 requires.
        void AnswerIq(XElement iq)
        {
            string type = (string)iq.Attribute("type");
            if (type != "get" && type != "set")
                return;
            var answer = new XElement(Client + "iq", new XAttribute("id", (string)iq.Attribute("id") ?? ""));
            if (iq.Attribute("from") != null)
                answer.Add(new XAttribute("to", (string)iq.Attribute("from")));
            if (iq.Element(XName.Get("ping", "urn:xmpp:ping")) != null)
            {
                answer.Add(new XAttribute("type", "result"));
            }
            else
            {
                answer.Add(new XAttribute("type", "error"),
                    new XElement(Client + "error", new XAttribute("type", "cancel"),
                        new XElement(XName.Get("service-unavailable", "urn:ietf:params:xml:ns:xmpp-stanzas"))));
            }
            Send(answer);
        }

        void Send(XElement element) => SendRaw(element.ToString(SaveOptions.DisableFormatting));

        void SendRaw(string xml)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            lock (writeLock)
            {
                Stream s = stream;
                if (s == null) throw new IOException("Not connected.");
                s.Write(bytes, 0, bytes.Length);
                s.Flush();
            }
        }

        void CloseSocket()
        {
            try { stream?.Dispose(); } catch { }
            try { tcp?.Close(); } catch { }
            stream = null;
            tcp = null;
        }
    }
}
