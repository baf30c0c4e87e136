using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Controller.Helpers;

namespace Controller.BankReco
{
    /// <summary>
    /// A step-by-step trace of the AI bank reconciliation (one line per statement row), written beside the error
    /// log as BankRecoTrace.txt while Enabled is set, so the listing can be laid beside the service's own trace.
    /// </summary>
    public static class BankRecoTrace
    {
        private static readonly object gate = new object();

        /// <summary>Off unless set: the trace is for looking into a reconciliation.</summary>
        public static bool Enabled { get; set; }

        public static string TracePath => Path.Combine(Path.GetDirectoryName(CommonFnc.errorLogPath()) ?? "", "BankRecoTrace.txt");

        /// <summary>Starts a section of the trace.</summary>
        public static void Begin(string title) => write(new[] { "== " + stamp() + " " + title });

        /// <summary>One name=value pair of a trace line (values in invariant form).</summary>
        public static string Kv(string name, object value)
            => name + "=" + (value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture));

        /// <summary>The lines, each tagged with the part of the screen that wrote them.</summary>
        public static void WriteMany(string tag, IEnumerable<string> lines)
        {
            var tagged = new List<string>();
            foreach (string line in lines ?? new string[0]) tagged.Add("[" + tag + "] " + line);
            write(tagged);
        }

        private static string stamp() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

        private static void write(IEnumerable<string> lines)
        {
            if (!Enabled) return;
            try
            {
                var sb = new StringBuilder();
                foreach (string line in lines) sb.AppendLine(line);
                lock (gate) File.AppendAllText(TracePath, sb.ToString());
            }
            catch (Exception)
            {
                // the trace never stops the reconciliation
            }
        }
    }
}
