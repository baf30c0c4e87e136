// Stand-in for the legacy accounting engine's COtherServicesExt object (ProgID BMExt.COtherServicesExt), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.osExt. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling.
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BMExt
{
    [ComVisible(true)]
    [ProgId("BMExt.COtherServicesExt")]
    public class COtherServicesExt
    {
        public string ArrayToJSON(object p1) { return null; }
        /// <summary>Vouchers (recType 1) / masters (2) downloaded from the mobile app and kept for import; none kept: false.</summary>
        public bool LoadMobileAppVchEntries(ref object entries, object recType, ref string err) { return false; }
        public bool UpdateDownloadStatusInBusy(object autoCode, object status, object recType, object savedDet, object err) { return false; }
        public bool DeleteMobileAppVchFromBusy(object autoCode, object recType, object err) { return false; }
        public int GetDownloadSyncStatus(object autoCode) { return 0; }
        public bool DeleteSyncedDataFromBusy(ref string err) { return false; }
    }
}
