// Stand-in for the legacy accounting engine's CPRScripts object (ProgID BM2L.CPRScripts), a host program that is not
// rebuilt here: the engine's catalogue of the fields a master or bank statement import can map (the Excel import of
// masters other than items and accounts, the bank feed format). The program keeps field lists for items and accounts
// only and asks the engine for none of them, so both members fail with "The accounting engine is not available."; the
// screens then keep the fields they already list.
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BM2L
{
    [ComVisible(true)]
    [ProgId("BM2L.CPRScripts")]
    public class CPRScripts
    {
        public string GetPRFieldNamesForImport(object fieldSet, object recType, object flag = null) { throw notAvailable(); }

        public object GenPRFieldsArr(object fieldSet, object recType, object flag = null) { throw notAvailable(); }

        private static COMException notAvailable() { return new COMException("The accounting engine is not available."); }
    }
}
