// Stand-in for the data-freezing settings object the legacy accounting engine's CCompany hands out
// (CCompany.FreezConfig). No data is frozen in the stand-in: DataFreezed is false, FreezeType 0 and
// FreezeDate DateTime.MinValue.
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BM2L
{
    [ComVisible(true)]
    public class CFreezConfig
    {
        public bool DataFreezed { get { return false; } }
        public int FreezeType { get { return 0; } }
        public DateTime FreezeDate { get { return DateTime.MinValue; } }
    }
}
