// Stand-in for the legacy accounting engine's CRefAutoAdjust object (ProgID BM2L.CRefAutoAdjust), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.cRefAutoAdjust. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling.
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BM2L
{
    [ComVisible(true)]
    [ProgId("BM2L.CRefAutoAdjust")]
    public class CRefAutoAdjust
    {
        public bool AutoAdjustAccRef(ref string p1, object p2, object p3, object p4, object p5) { return false; }
        public bool AutoAdjustItemRef(ref string p1, object p2, object p3, object p4, object p5) { return false; }
        public bool AutoAdjustOrderRef(ref string p1, object p2, object p3, object p4, object p5, object p6, object p7) { return false; }
    }
}
