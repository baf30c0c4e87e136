// Stand-in for the legacy accounting engine's CFinYr object (ProgID BM2L.CFinYr), a host program that is not rebuilt
// here: the engine's carrying of account and item balances into the next financial year (the ChangeFY page, and the
// top bar's check for a carry still pending). It keeps no accounting data, so it has no balances to read or carry:
// ReadBals reads none, and ChangeFY carries none: with nothing to carry it lets the page go on to the program's own
// step (CompanyService.runPostChangeFYMigration, refreshDbContextForFY), else it answers that the engine is not
// available, which the page shows. Only the members the year change calls are here.
using System;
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

        /// <summary>
        /// Carries the balances into the year newYear: with nothing to carry (only the year asked for, or both kinds of
        /// balance left out) there is nothing for the engine to do and the page goes on to the program's own step that
        /// makes and opens the year's database; carrying balances is not done without the engine (false, the reason in err).
        /// </summary>
        public bool ChangeFY(object newYear, ref string err, object carryBalType, object createNewYearOnly, object carryAccStaticInfo, object carryItemStaticInfo, object carryVatMasters)
        {
            if (Convert.ToBoolean(createNewYearOnly) || (DontCarryAccBals && DontCarryItemBals)) return true;
            err = "The accounting engine is not available: balances are not carried.";
            return false;
        }
    }
}
