// Stand-in for the legacy accounting engine's CDataSyncNew object (ProgID BM2L.CDataSyncNew), a host program that is not
// rebuilt here: the engine's own exchange of party-wise item rates (PIR) with the central server (frmPIRXML's Send /
// Receive Data for data sync). The program's data sync carries masters, vouchers and clearing dates, not these rates,
// so the exchange fails with "The accounting engine is not available.", which the screen shows. Only the members the
// screen reaches are here.
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BM2L
{
    [ComVisible(true)]
    [ProgId("BM2L.CDataSyncNew")]
    public class CDataSyncNew
    {
        public bool SyncStart { get; set; }
        public int RecType { get; set; }

        public void Connect2Server() { throw notAvailable(); }

        public bool ExportPIRData2XML(object recType, object vchType, object branchCode, object forEachBranch, ref bool fileFound) { throw notAvailable(); }

        public object GetSyncPIRXMLColFromHO(object vchType, object recType, ref string err) { throw notAvailable(); }

        private static COMException notAvailable() { return new COMException("The accounting engine is not available."); }
    }
}
