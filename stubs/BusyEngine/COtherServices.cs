// Stand-in for the legacy accounting engine's COtherServices object (ProgID BMExt.COtherServices), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.os. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling and the naming of the
// master ranges and of the voucher series masters; the year check, the user's approval rights and what it is asked about
// the program's data (masters, stock by the GP ratio, the bulk upload's status, names, the super user) are the program's
// (ProgramData), and a statement is run on the company's data by the program.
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
        /// <summary>Runs the statement on the company's data (the program's); the rows it changed.</summary>
        public object ExecuteStrQry(object query) { return ProgramData.ExecuteStatement?.Invoke(Convert.ToString(query)) ?? 0; }
        /// <summary>Whether the open company has the financial year starting in the year.</summary>
        public bool FinYrExist(object year) { return ProgramData.FinancialYearExists != null && ProgramData.FinancialYearExists(Convert.ToInt32(year)); }
        public object GetAgeingSlabs(object p1, object p2) { return null; }
        /// <summary>The codes of the masters of the type under the group (all of the type for group 0): a 1-based collection.</summary>
        public object GetAllMasterCode(object masterType, object groupCode)
        {
            var codes = new Microsoft.VisualBasic.Collection();
            foreach (long code in ProgramData.MasterCodes?.Invoke(Convert.ToInt32(masterType), Convert.ToInt64(groupCode)) ?? new long[0]) codes.Add(code);
            return codes;
        }
        /// <summary>The closing stock at the end of the financial month by the gross-profit ratio, as the program works it out.</summary>
        public double GetClosingStockWithGPRatio(object gpRatio, object finMonth)
        {
            return ProgramData.ClosingStockWithGPRatio?.Invoke(Convert.ToDouble(gpRatio), Convert.ToInt32(finMonth)) ?? 0;
        }
        /// <summary>The code of the first master of the type; 0 for none, and for a reserved master (reservedCode), which the program does not keep.</summary>
        public object GetFirstMasterCode(object masterType, object reservedCode = null) { return reservedCode != null ? 0L : ProgramData.FirstMasterCode?.Invoke(Convert.ToInt32(masterType)) ?? 0L; }
        /// <summary>A field's value, a database NULL as null.</summary>
        public object GetFldVal(object value) { return value is DBNull ? null : value; }
        public string GetFullMonthStr(object month) { return ProgramData.MonthName?.Invoke(Convert.ToInt32(month)) ?? ""; }
        /// <summary>The rows of a query on what the program keeps (the bulk upload's status); null for any other query.</summary>
        public object GetRecordset(object query) { return ProgramData.Recordset?.Invoke(Convert.ToString(query)); }
        public object GetRecordsetFromDB(object p1) { return null; }
        public string GetSuperUserName() { return ProgramData.SuperUserName?.Invoke() ?? ""; }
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
        public string MasterType2Name(object masterType) { return ProgramData.MasterTypeName?.Invoke(Convert.ToInt32(masterType)) ?? ""; }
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
        public string VchType2FullName(object vchType) { return ProgramData.VchTypeName?.Invoke(Convert.ToInt32(vchType)) ?? ""; }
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
