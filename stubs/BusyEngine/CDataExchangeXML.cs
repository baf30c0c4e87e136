// Stand-in for the legacy accounting engine's CDataExchangeXML object (ProgID BM2L.CDataExchangeXML), a host program
// that is not rebuilt here: the import of another company's data file (Import Data XML). It carries only the members
// the import screens call. It keeps no accounting data and does not know the engine's export format beyond what the
// program itself reads: a file is valid when it is a readable XML file; the financial year, closing date and counts
// are not read here (the screen then counts the file's summary itself); no configuration is checked or fixed; the
// import itself is the engine's work: it answers that it is not available ("0", a tab, the reason), which the screen
// shows as a failure.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace BusyEngine.BM2L
{
    [ComVisible(true)]
    [ProgId("BM2L.CDataExchangeXML")]
    public class CDataExchangeXML
    {
        /// <summary>True when the file exists and is well-formed XML; else false with the reason in err.</summary>
        public bool ValidFileForImport(object fileName, ref string err)
        {
            string file = Convert.ToString(fileName);
            if (!File.Exists(file)) { err = "File not found : " + file; return false; }
            try
            {
                var doc = new XmlDocument { XmlResolver = null };
                doc.Load(file);
                err = "";
                return true;
            }
            catch (XmlException ex)
            {
                err = "Not a valid data file : " + ex.Message;
                return false;
            }
        }

        public string ReadFYFromFile(object fileName, ref string err) { return ""; }
        public string ReadClosingDateFromFile(object fileName) { return ""; }
        public string ReadVchsCtrFromFileEx(object fileName, ref string err) { return null; }
        public string ReadMastersCtrFromFileEx(object fileName, ref string err) { return null; }

        /// <summary>No configuration gate fails: "0".</summary>
        public string CheckImportConfigEx(object fileName, object vchSelStr, object addVch) { return "0"; }
        public string FixImportConfigEx(object gate, object fileName, object vchSelStr) { return "1"; }

        /// <summary>The import is the engine's work: "0", a tab and the reason (nothing is imported).</summary>
        public string ImportXMLDataEx(object fileName, object vchSelStr, object mastSelStr, object addVch, object modifyVch, object vchConfigOpts,
            object updateOpBals, object updateOpBalsExisting, object updateOther, object pureTransaction, object callback)
            => "0\tImporting another company's data file is the accounting engine's work, which is not available here.";
    }
}
