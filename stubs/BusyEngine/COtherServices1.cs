// Stand-in for the legacy accounting engine's COtherServices1 object (ProgID BMExt.COtherServices1), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.os1. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling.
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BMExt
{
    [ComVisible(true)]
    [ProgId("BMExt.COtherServices1")]
    public class COtherServices1
    {
        public bool CheckIfBranchWiseIsEnabledInAccEntries() { return false; }
        public object GetMasterSeriesGroupColFromNameStr(object p1) { return null; }
        public object GetVchCodeColForRegeneration(object p1, object p2, object p3, object p4, object p5) { return null; }
        public object SaveActionData(object p1, object p2) { return null; }
        /// <summary>Called by reflection with two by-ref flags (frmPDC); nothing is retained.</summary>
        public int LoadRetainPDCDateForVch(ref int p1, ref int p2) { return 0; }
        public bool UpdateMastSerGrpFromItemGrpAccGrpToAllChilds(object p1, object p2, object p3, object p4) { return false; }
    }
}
