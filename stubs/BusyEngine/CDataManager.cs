// Stand-in for the legacy accounting engine's CDataManager object (ProgID BM2L.CDataManager), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.dataManager. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling; the company's
// financial years are the program's (ProgramData).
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
        /// <summary>The financial years of the company of the code: a 1-based collection.</summary>
        public object GetAllFinYears(object compCode) { return ProgramData.Years(Convert.ToString(compCode)); }
        /// <summary>Whether the open company has the financial year after the open one (the program's year check).</summary>
        public bool NextYearExist
        {
            get { return ProgramData.FinancialYearExists != null && ProgramData.OpenFinancialYear != null && ProgramData.FinancialYearExists(ProgramData.OpenFinancialYear() + 1); }
        }
        public bool OpenDBForBusyMagic(object p1, object p2, object p3, object p4, object p5, object p6, object p7 = null, object p8 = null, object p9 = null) { return false; }
        public object setBusyUserProfile(object p1, object p2) { return null; }
    }
}
