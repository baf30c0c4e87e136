// Stand-in for the legacy accounting engine's CDataManager object (ProgID BM2L.CDataManager), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.dataManager. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling.
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BM2L
{
    [ComVisible(true)]
    [ProgId("BM2L.CDataManager")]
    public class CDataManager
    {
        public object ChangeFY(object p1) { return null; }
        public object CompactDbUptoDate(object p1) { return null; }
        public bool CompactDbWhenDbClosed(object p1, object p2, ref string p3, object p4) { return false; }
        public object GetAllFinYears(object p1) { return null; }
        public bool NextYearExist { get { return false; } }
        public bool OpenDBForBusyMagic(object p1, object p2, object p3, object p4, object p5, object p6, object p7 = null, object p8 = null, object p9 = null) { return false; }
        public object setBusyUserProfile(object p1, object p2) { return null; }
    }
}
