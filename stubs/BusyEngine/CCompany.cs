// Stand-in for the legacy accounting engine's CCompany object (ProgID BM2L.CCompany), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.comp. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling; the company's
// settings the browse lists read are the program's own (ProgramData).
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
        // The company's settings, as the program keeps them (ProgramData.CompanySetting).
        public int IntelliSenseType { get { return Convert.ToInt32(ProgramData.CompanySetting?.Invoke("IntelliSenseType")); } }
        public int CurDecimal { get { return Convert.ToInt32(ProgramData.CompanySetting?.Invoke("CurDecimal")); } }
        public int QtyDecimal { get { return Convert.ToInt32(ProgramData.CompanySetting?.Invoke("QtyDecimal")); } }
        public bool MCAtItemLevel { get { return Convert.ToBoolean(ProgramData.CompanySetting?.Invoke("MCAtItemLevel")); } }
        public object Load(ref string p1) { return null; }
        /// <summary>Reloads the company; its settings are read from the program each time, so there is nothing to reload: no message.</summary>
        public object load(out string message) { message = ""; return null; }
        public object load(object p1) { return null; }
    }
}
