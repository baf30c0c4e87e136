// Stand-in for the legacy accounting engine's CRewrite object (ProgID BM2L.CRewrite), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.cRewrite. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling; RegenHelp1 has
// the program rebuild its master name lists (ProgramData).
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BM2L
{
    [ComVisible(true)]
    [ProgId("BM2L.CRewrite")]
    public class CRewrite
    {
        /// <summary>
        /// Rebuilds the master name lists (HELP1) of the master type (0: all masters) from the masters the program
        /// keeps (ProgramData.RegenHelp1); false with the reason in msg when the company's masters can not be reached.
        /// </summary>
        public object RegenHelp1(ref string msg, object masterType, object p3, object p4)
        {
            if (ProgramData.RegenHelp1 == null) { msg = "The company's masters can not be read."; return false; }
            ProgramData.RegenHelp1(Convert.ToInt32(masterType));
            msg = "";
            return true;
        }
        public bool RewriteBooks(object p1, object p2, ref string p3) { return false; }
    }
}
