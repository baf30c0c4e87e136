// Stand-in for the legacy accounting engine's CFixedInterface and CFixedInterface1 objects (ProgIDs
// BM2L.CFixedInterface and BM2L.CFixedInterface1), a host program that is not rebuilt here. They carry only the
// members the BusyMagicRealProcessor service calls: CFixedInterface opens and closes a company's year
// (openDB for a data folder, OpenCSDBForYear for a database server) and CFixedInterface1 takes a message that an
// XMPP user sent (and, for the Controller's reports, gives a screen report's recordset: none, as it keeps no data).
// The stand-in keeps no accounting data: it records each received message as one line
// "CompCode|FinYear|Flag|Message" in XMPPMessages.txt in the engine folder (BusyMagicPath) of the open company.
// As in the engine, the open company belongs to the calling thread; a missing data folder or a message with no
// company open fails with a COMException.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace BusyEngine.BM2L
{
    [ComVisible(true)]
    [ProgId("BM2L.CFixedInterface")]
    public class CFixedInterface
    {
        public void openDB(string busyMagicPath, string dataPath, string compCode, int finYear)
        {
            if (string.IsNullOrWhiteSpace(dataPath) || !Directory.Exists(dataPath))
                throw new COMException("Company data folder not found: " + dataPath);
            OpenCompany.Open(busyMagicPath, compCode, finYear);
        }

        public void OpenCSDBForYear(string busyMagicPath, string serverName, string userName, string password,
                                    string compCode, int finYear)
        {
            if (string.IsNullOrWhiteSpace(serverName))
                throw new COMException("No database server given for company " + compCode);
            OpenCompany.Open(busyMagicPath, compCode, finYear);
        }

        public void CloseDB()
        {
            OpenCompany.Close();
        }
    }

    [ComVisible(true)]
    [ProgId("BM2L.CFixedInterface1")]
    public class CFixedInterface1
    {
        public void RecieveMsgFromXMPPUser(string message, int flag)
        {
            OpenCompany.Record(message, flag);
        }

        /// <summary>Screen report rows as a recordset (Controller's ReportsService); the stand-in keeps no data: null, no rows.</summary>
        public object GetScreenReportRecordset4SyteRia(string projectName, string csrName, string optionsXml)
        {
            return null;
        }
    }

    /// <summary>The company year opened by CFixedInterface on this thread.</summary>
    static class OpenCompany
    {
        [ThreadStatic] static string enginePath;
        [ThreadStatic] static string compCode;
        [ThreadStatic] static int finYear;
        static readonly object fileLock = new object();

        public static void Open(string busyMagicPath, string code, int year)
        {
            enginePath = busyMagicPath;
            compCode = code;
            finYear = year;
        }

        public static void Close()
        {
            enginePath = null;
            compCode = null;
            finYear = 0;
        }

        public static void Record(string message, int flag)
        {
            if (compCode == null)
                throw new COMException("No company is open.");
            string folder = string.IsNullOrWhiteSpace(enginePath) ? AppDomain.CurrentDomain.BaseDirectory : enginePath;
            lock (fileLock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "XMPPMessages.txt"),
                    compCode + "|" + finYear + "|" + flag + "|" + message + Environment.NewLine);
            }
        }
    }
}
