using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public static partial class ScrReps
    {
        /// <summary>
        /// Sets up the account ledger for the options screen from its registered definition: the option ids
        /// (reptLst), the options (repOpt, as ReportLauncher builds them) and the screen report id (scrh). False when
        /// the ledger is not registered. The last argument (false from the menu) has no meaning in this tree and
        /// changes nothing here.
        /// </summary>
        public static bool repAccLedger(out List<int> reptLst, out RepOptionsDTO repOpt, out int scrh, bool flag)
        {
            var def = ReportRegistry.ReportRegistry.GetByRepID(RepIDs.RID_ACC_LEDGER);
            reptLst = null; repOpt = null; scrh = 0;
            if (def == null) return false;
            repOpt = ReportLauncher.BuildOptions(def);
            reptLst = new List<int>(def.DefaultOptions);
            scrh = repOpt.RepID;
            return true;
        }
    }
}
