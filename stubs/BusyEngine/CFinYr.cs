// Stand-in for the legacy accounting engine's CFinYr object (ProgID BM2L.CFinYr), a host program that is not rebuilt
// here: the engine's carrying of account and item balances into the next financial year (the ChangeFY page, and the
// top bar's check for a carry still pending). It keeps no accounting data, so it has no balances to read or carry:
// ReadBals reads none and ChangeFY answers that the engine is not available, which the page shows. Switching to
// another year without carrying balances is the program's own (CompanyService.refreshDbContextForFY). Only the members
// the year change calls are here.
using System.Runtime.InteropServices;

namespace BusyEngine.BM2L
{
    [ComVisible(true)]
    [ProgId("BM2L.CFinYr")]
    public class CFinYr
    {
        public int CurFY { get; set; }
        public bool DontCarryAccBals { get; set; }
        public bool DontCarryItemBals { get; set; }
        public int AccToBeCarried { get; set; }
        public int ItemtoBeCarried { get; set; }
        public int TempDB_Provider { get; set; }

        /// <summary>Reads the balances still to be carried from the previous year: the stand-in keeps none.</summary>
        public object ReadBals(object p1, object p2, object p3, object p4, ref object p5) { return null; }

        /// <summary>Carries the balances into the year newYear (or only makes that year): not done without the engine (false, with the reason in err).</summary>
        public bool ChangeFY(object newYear, ref string err, object carryBalType, object createNewYearOnly, object carryAccStaticInfo, object carryItemStaticInfo, object carryVatMasters)
        {
            err = "The accounting engine is not available: the financial year is not changed.";
            return false;
        }
    }
}
