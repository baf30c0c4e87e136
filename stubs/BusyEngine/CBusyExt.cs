// Stand-in for the legacy accounting engine's CBusyExt object (ProgID BMExt.CBusyExt), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.busyExt. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling.
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BMExt
{
    [ComVisible(true)]
    [ProgId("BMExt.CBusyExt")]
    public class CBusyExt
    {
        public int CheckIfMastExist4CSData(object p1, object p2) { return 0; }
        public long GetSelectedSalaryModesFromConfig(object p1) { return 0; }
        public string SalaryModeNum2String(object p1) { return null; }
        public int SalaryModeString2Num(object p1) { return 0; }
    }
}
