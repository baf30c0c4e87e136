// Stand-in for the legacy accounting engine's CProcesses object (ProgID BMExt.CProcesses), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.cProcess. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling.
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BMExt
{
    [ComVisible(true)]
    [ProgId("BMExt.CProcesses")]
    public class CProcesses
    {
        public bool DownloadMobileData(object p1, object p2, ref bool p3, ref string p4, ref bool p5) { return false; }
        /// <summary>Called by reflection with the result text by reference; nothing is carried.</summary>
        public object CarryAccBRSRefsInNextYear(ref string result) { return null; }
        public bool SaveMastFromJsonWrapper(object p1, object p2, ref string p3, object p4, object p5, object p6, object p7, object p8, object p9, object p10, object p11, ref string p12) { return false; }
        public bool SaveVchFromJsonWrapper(object p1, object p2, ref string p3, ref long p4, object p5, object p6, object p7, object p8, object p9, object p10, ref bool p11, ref string p12) { return false; }
        public bool StartApprovalEntriesSync(object p1, object p2, ref bool p3, ref string p4, ref bool p5) { return false; }
    }
}
