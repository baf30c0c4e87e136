/*
 * Groups the state kept for one data location: its root and same-series paths, the sender,
 * receiver and user-mapping file paths, a watcher for each file, when each last raised an event,
 * and processing flags plus a lock object. It holds data only, with no behaviour of its own.
 */
using System;
using System.IO;
using System.Data.Odbc;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.FileIO;

namespace BusyMagicRealProcessor
{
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

        /// <summary>
        /// These start at DateTime.MinValue, so any real event time compares as later than the
        /// stored one.
        /// </summary>
        public DateTime LastSenderEvent = DateTime.MinValue;
        public DateTime LastUserEvent = DateTime.MinValue;
        public DateTime LastReceiverEvent = DateTime.MinValue;

        /// <summary>
        /// These are plain int fields rather than properties, so they can be passed by ref, as
        /// Interlocked methods require.
        /// </summary>
        public int IsReceiverProcessing = 0;   // for Receiver lock
        public int IsSenderProcessing = 0;   // for Sender lock

        public readonly object WatcherLock = new object();


    }


}
