// Stand-in for the legacy accounting engine's COtherServices object (ProgID BMExt.COtherServices), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.os. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling and the naming of the
// master ranges and of the voucher series masters; the year check and the user's approval rights are the program's (ProgramData).
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BMExt
{
    [ComVisible(true)]
    [ProgId("BMExt.COtherServices")]
    public class COtherServices
    {
        public bool ApplyPatchOnDatabase(object p1) { return false; }
        public bool BalancesUpdationFreezedInYear(object p1, ref string p2) { return false; }
        public object BeginTran() { return null; }
        public bool CanUserChangeFYForApproval() { return ProgramData.CanChangeFYForApproval != null && ProgramData.CanChangeFYForApproval(); }
        public object CheckForUpdateMasterBalancesMsg(ref bool p1) { return null; }
        public object CommitTran() { return null; }
        public object DontCreateLog(object p1) { return null; }
        public object ExecuteQuery(object p1) { return null; }
        public object ExecuteStrQry(object p1) { return null; }
        /// <summary>Whether the open company has the financial year starting in the year.</summary>
        public bool FinYrExist(object year) { return ProgramData.FinancialYearExists != null && ProgramData.FinancialYearExists(Convert.ToInt32(year)); }
        public object GetAgeingSlabs(object p1, object p2) { return null; }
        public object GetAllMasterCode(object p1, object p2) { return null; }
        public double GetClosingStockWithGPRatio(object p1, object p2) { return 0; }
        public object GetFirstMasterCode(object p1, object p2 = null) { return null; }
        public object GetFldVal(object p1) { return null; }
        public string GetFullMonthStr(object p1) { return null; }
        public object GetRecordset(object p1) { return null; }
        public object GetRecordsetFromDB(object p1) { return null; }
        public string GetSuperUserName() { return null; }
        public bool IfBranchTagged(object p1, ref string p2) { return false; }
        public bool IfMasterSeriesTaggingEnableInMasterType(object p1) { return false; }
        /// <summary>The ranges of masters a report or a user takes: 1 one master, 2 a group, 3 all, 4 a picked list.</summary>
        private static readonly string[] masterRanges = { "One", "Group", "All", "Selected" };
        /// <summary>The name of a master range; empty for no range.</summary>
        public string MasterRange2Name(object range)
        {
            int r = Convert.ToInt32(range);
            return r >= 1 && r <= masterRanges.Length ? masterRanges[r - 1] : "";
        }
        public string MasterType2Name(object p1) { return null; }
        /// <summary>The master range of a name (case ignored); 0 for no range.</summary>
        public int Name2MasterRange(object name)
        {
            return Array.FindIndex(masterRanges, n => string.Equals(n, Convert.ToString(name).Trim(), StringComparison.OrdinalIgnoreCase)) + 1;
        }
        public object RollBackTran() { return null; }
        public object SaveAdminTaskUserLog(object p1, object p2, object p3, object p4 = null, object p5 = null) { return null; }
        public object SaveConfigUserLog(object p1, object p2, object p3, object p4, object p5) { return null; }
        public object SaveDataImportExportUserLog(object p1, object p2, object p3, object p4 = null) { return null; }
        public object SaveUtilitesUserLog(object p1, object p2, object p3, object p4, object p5 = null, object p6 = null) { return null; }
        /// <summary>
        /// The master name under which a voucher series is kept: the voucher type in two digits before the series name
        /// ("09Main" for the sale series Main), so a series name used by several voucher types names one master for each.
        /// </summary>
        public string Series2MasterName(object vchType, object seriesName)
        {
            return Convert.ToInt32(vchType).ToString("00") + Convert.ToString(seriesName).Trim();
        }
        public object UpdateAgeingSlabs(object p1, object p2, object p3) { return null; }
        public string VchType2FullName(object p1) { return null; }
        public string VchType2ShortName(object p1, object p2, object p3) { return null; }
        public bool WorkingOnServer { get { return false; } }
        /// <summary>Width of an additional-information column in a master list; none is configured here: 0 (position 0).</summary>
        public int GetAddnInfoLength(object mastConfig, object info, out int position) { position = 0; return 0; }
        public int GetMasterTypeFromRecType(object recType) { return 0; }
        /// <summary>Whether the query finds a record; the stand-in keeps no data: false.</summary>
        public bool RecordExist(object query) { return false; }
        /// <summary>A quantity as the item's packing units read it; no item data kept: null.</summary>
        public string GetPackagingUnitStr(object itemCode, object qty, object mainUnit, object packingUnit) { return null; }
        public bool SaveDigitalSignConfig(object provider, object name, object srNo, object pwd, object searchText) { return false; }
    }
}
