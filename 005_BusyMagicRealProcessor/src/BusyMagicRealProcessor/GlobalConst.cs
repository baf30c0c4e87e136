/*
 * Gathers shared constants and record types: integer codes for five database engines, a
 * multi-character field separator, and nested classes for user settings, an XMPP configuration
 * reply and per-location path state. The nested XMPPConfigResponse and DataPathContext have the
 * same members as the top-level classes of those names but are separate types.
 */
using System;
using System.IO;
using System.Data.Odbc;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.FileIO;

namespace BusyMagicRealProcessor
{
    public class GlobalConst
    {
        /// <summary>
        /// Each engine gets a distinct code, numbered 1 through 5.
        /// </summary>
        public const int DB_JET = 1;
        public const int DB_MSSQL = 2;
        public const int DB_ORACLE = 3;
        public const int DB_MYSQL = 4;
        public const int DB_PGSQL = 5;
        /// <summary>
        /// The separator is three characters long, so text must be split on the whole string and
        /// not on any single one of its characters.
        /// </summary>
        public const string FLD_SEPARATOR = "~|~";
        /// <summary>
        /// The class has only constants and nested types, so an instance carries no state.
        /// </summary>
        public GlobalConst()
        {
        }

        /// <summary>
        /// This flat record combines company identity and financial year, XMPP login, database
        /// provider, server and credentials, and several paths. Nothing here validates the values,
        /// so any string may be null.
        /// </summary>
        public class XmppUserInfo
        {
            public string CompCode { get; set; }
            public string CompName { get; set; }
            public int FinYear { get; set; }

            public string BDEPID { get; set; }

            public string XMPPUser { get; set; }

            public string XMPPPwd { get; set; }

            /// <summary>
            /// This is an int, so it can carry one of the DB_ codes above.
            /// </summary>
            public int Provider { get; set; }

            public string BusyMagicPath { get; set; }

            public string DataPath { get; set; }

            public string ServerName { get; set; }

            public string UserName { get; set; }

            public string DbPassword { get; set; }

            public string DataPathRoot { get; set; }
        }
        public class XMPPConfigResponse
        {
            public string Status { get; set; }
            public string XMPPHost { get; set; }
            public int XMPPPort { get; set; }
            public string Note { get; set; }
            public string Message { get; set; }
        }

        /// <summary>
        /// This type is GlobalConst.DataPathContext, which is distinct from
        /// BusyMagicRealProcessor.DataPathContext, so a value of one cannot be used where the other
        /// is expected.
        /// </summary>
        public class DataPathContext
        {
            public string CompanyRootPath { get; set; }
            public string SameSeriesPath { get; set; }

            public string SenderFile { get; set; }
            public string ReceiverFile { get; set; }

            public string UserMappingFile { get; set; }

            public FileSystemWatcher SenderWatcher { get; set; }
            public FileSystemWatcher ReceiverWatcher { get; set; }
            public FileSystemWatcher UserWatcher { get; set; }

            public DateTime LastSenderEvent = DateTime.MinValue;
            public DateTime LastUserEvent = DateTime.MinValue;
            public DateTime LastReceiverEvent = DateTime.MinValue;

            public int IsReceiverProcessing = 0;   // for Receiver lock
            public int IsSenderProcessing = 0;   // for Sender lock

            public readonly object WatcherLock = new object();


        }


    }

}
