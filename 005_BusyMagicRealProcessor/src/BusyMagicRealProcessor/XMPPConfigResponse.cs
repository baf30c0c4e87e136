/*
 * Carries an XMPP configuration reply: a status, the host and port to connect to, and note and
 * message text.
 */
using System.Data.Odbc;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.FileIO;

namespace BusyMagicRealProcessor
{
    public class XMPPConfigResponse
    {
        public string Status { get; set; }
        public string XMPPHost { get; set; }
        public int XMPPPort { get; set; }
        public string Note { get; set; }
        public string Message { get; set; }
    }



}
