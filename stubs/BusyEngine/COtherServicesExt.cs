// Stand-in for the legacy accounting engine's COtherServicesExt object (ProgID BMExt.COtherServicesExt), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.osExt. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling. The members over
// the mobile app's downloaded entries read and mark what DownloadMobileData kept in the engine folder (EngineStore).
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BMExt
{
    [ComVisible(true)]
    [ProgId("BMExt.COtherServicesExt")]
    public class COtherServicesExt
    {
        public string ArrayToJSON(object p1) { return null; }
        /// <summary>Vouchers (recType 1) / masters (2) downloaded from the mobile app and not yet marked: their JSON texts.</summary>
        public bool LoadMobileAppVchEntries(ref object entries, object recType, ref string err)
        {
            entries = EngineStore.PendingEntries(recType);
            return true;
        }
        /// <summary>Marks a downloaded entry with the program's status (1 saved, 2 saved over an existing one); false when it is not kept.</summary>
        public bool UpdateDownloadStatusInBusy(object autoCode, object status, object recType, object savedDet, object err) { return EngineStore.MarkEntry(autoCode, status, recType, savedDet); }
        public bool DeleteMobileAppVchFromBusy(object autoCode, object recType, object err) { return EngineStore.DeleteEntry(autoCode, recType); }
        public int GetDownloadSyncStatus(object autoCode) { return EngineStore.EntryStatus(autoCode); }
        /// <summary>Drops the downloaded entries marked as saved.</summary>
        public bool DeleteSyncedDataFromBusy(ref string err) { EngineStore.DeleteSavedEntries(); return true; }
    }
}
