// Stand-in for the legacy accounting engine's CGC object (ProgID BMDDC.CGC), a host program that is not rebuilt here:
// the engine's global constants, of which the master browse list (004 CBrHelp1) reads the codes of the
// additional-information columns it fills with balances. The codes are those the program itself gives them
// (Controller.Constants.CompSettings.ADDN_INFO_*).
using System.Runtime.InteropServices;

namespace BusyEngine.BMDDC
{
    [ComVisible(true)]
    [ProgId("BMDDC.CGC")]
    public class CGC
    {
        public int ADDN_INFO_ACC_CURRENT_BAL { get { return 6; } }
        public int ADDN_INFO_ITEM_CURRENT_STOCK { get { return 8; } }
        public int ADDN_INFO_ITEM_CURRENT_STOCK_ALT { get { return 17; } }
    }
}
