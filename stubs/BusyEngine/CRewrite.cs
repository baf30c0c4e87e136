// Stand-in for the legacy accounting engine's CRewrite object (ProgID BM2L.CRewrite), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.cRewrite. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling.
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BM2L
{
    [ComVisible(true)]
    [ProgId("BM2L.CRewrite")]
    public class CRewrite
    {
        public object RegenHelp1(ref string p1, object p2, object p3, object p4) { return null; }
        public bool RewriteBooks(object p1, object p2, ref string p3) { return false; }
    }
}
