// Stand-in for the legacy accounting engine's COtherServices1 object (ProgID BMExt.COtherServices1), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.os1. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling; the tables and the
// size of the company's data are the program's (ProgramData).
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
        /// <summary>The tables the bulk upload dumps: those of the company's data model, a 1-based collection of names.</summary>
        public Microsoft.VisualBasic.Collection GetTableColForBulkTableDump()
        {
            var tables = new Microsoft.VisualBasic.Collection();
            foreach (string table in ProgramData.CompanyTables?.Invoke() ?? new string[0]) tables.Add(table);
            return tables;
        }
        /// <summary>The size in bytes of the company's database of the open financial year.</summary>
        public double GetCompanySizeforCurYr(object compCode)
        {
            return ProgramData.YearDataSize != null && ProgramData.OpenFinancialYear != null
                ? ProgramData.YearDataSize(Convert.ToString(compCode), ProgramData.OpenFinancialYear()) : 0;
        }
    }
}
