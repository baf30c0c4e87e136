// Stand-in for the legacy accounting engine's CCompany object (ProgID BM2L.CCompany), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.comp. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling.
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BM2L
{
    [ComVisible(true)]
    [ProgId("BM2L.CCompany")]
    public class CCompany
    {
        private readonly CFreezConfig freezConfig = new CFreezConfig();
        public bool BLSExpired { get { return true; } }
        public object BegFY { get { return null; } }
        public object CurFY { get { return null; } }
        public bool EInvoiceReq { get { return false; } }
        public bool EWayBillReqd { get { return false; } }
        public CFreezConfig FreezConfig { get { return freezConfig; } }
        public object Load(ref string p1) { return null; }
        public object load(ref string p1) { return null; }
        public object load(object p1) { return null; }
    }
}
