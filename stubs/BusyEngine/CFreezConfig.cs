// Stand-in for the data-freezing settings object the legacy accounting engine's CCompany hands out
// (CCompany.FreezConfig): the company's freeze settings as the program keeps them (ProgramData.DataFreeze); none handed
// in: DataFreezed is false, FreezeType 0 and FreezeDate DateTime.MinValue.
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BM2L
{
    [ComVisible(true)]
    public class CFreezConfig
    {
        public bool DataFreezed { get { return ProgramData.DataFreeze?.Invoke().Freezed ?? false; } }
        public int FreezeType { get { return ProgramData.DataFreeze?.Invoke().Type ?? 0; } }
        public DateTime FreezeDate { get { return ProgramData.DataFreeze?.Invoke().Date ?? DateTime.MinValue; } }
    }
}
