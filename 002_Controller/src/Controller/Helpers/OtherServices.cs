using System;
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Interfaces;
using System.Net.NetworkInformation;
using System.Data.Entity;
using Controller.Helpers;




namespace Controller.Helpers
{
    /// <summary>
    /// Holds repositories in static fields, so every instance shares the same ones.
    /// </summary>
    public partial class OtherServices
    {
        private static IMasterServiceRepository busyWSObj;
        private static IMastListingRepository objML;
        private static IItemRepository objI;

        private static readonly string[] LedgerTypeNames = { "All", "Payable", "Employee", "Sundry", "Receivable" };

        /// <summary>
        /// The master repository registered for the open company.
        /// </summary>
        private static IMasterServiceRepository masterRepository()
        {
            busyWSObj = Controller.Registry.ServiceRegistry.Resolve<IMasterServiceRepository>();
            return busyWSObj;
        }

        /// <summary>
        /// Ledger kinds of the outstanding reports: 0 All, 1 Payable, 2 Employee, 3 Sundry,
        /// 4 Receivable; "" for any other number.
        /// </summary>
        public static string GetLedgerTypeStr(int ledgerType)
        {
            return ledgerType >= 0 && ledgerType < LedgerTypeNames.Length ? LedgerTypeNames[ledgerType] : string.Empty;
        }

        /// <summary>
        /// Name of a master range (1..4) as the accounting engine words it.
        /// </summary>
        public static string masterRange2Name(int range)
        {
            return (string)Controller.BusyObjects.BusyObj.os.MasterRange2Name(range) ?? string.Empty;
        }

        public static int name2MasterRange(string name)
        {
            return (int)Controller.BusyObjects.BusyObj.os.Name2MasterRange(name ?? string.Empty);
        }

        /// <summary>
        /// Names of the voucher series groups, in the order the repository lists them.
        /// </summary>
        public static List<string> getVchSeriesGroupNames()
        {
            var names = new List<string>();
            foreach (VchSeriesGroupDTO grp in masterRepository().getVchSeriesGroupList() ?? new List<VchSeriesGroupDTO>())
                names.Add(grp.Name);
            return names;
        }

        /// <summary>
        /// Code of the voucher series group with this name (case ignored), or 0 when there is none.
        /// </summary>
        public static int getVchSeriesGroupCodeByName(string grpName)
        {
            foreach (VchSeriesGroupDTO grp in masterRepository().getVchSeriesGroupList() ?? new List<VchSeriesGroupDTO>())
                if (string.Equals(grp.Name?.Trim(), grpName?.Trim(), StringComparison.OrdinalIgnoreCase))
                    return grp.VchSerGrp;
            return 0;
        }

        /// <summary>
        /// Names of the current user's series of a voucher type that belong to the series group
        /// grpCode; every such series when grpCode is 0.
        /// </summary>
        public static List<string> getVchSeriesNamesInGroup(int vchType, int grpCode)
        {
            IMasterServiceRepository repo = masterRepository();
            Dictionary<int, string> seriesNames = repo.getVchSeriesNameByCodeMap() ?? new Dictionary<int, string>();
            List<int> inGroup = grpCode != 0 ? repo.getVchSeriesCodesInGroup(grpCode) ?? new List<int>() : null;
            var names = new List<string>();
            foreach (int code in repo.getAllVchSeriesCodes(vchType, Controller.Constants.GlobalVars.currUser) ?? new List<int>())
            {
                if (inGroup != null && !inGroup.Contains(code)) continue;
                if (seriesNames.TryGetValue(code, out string name) && !string.IsNullOrEmpty(name))
                    names.Add(name);
            }
            return names;
        }

        public static long getAccCodeFromTaxType(int taxType, ref string accName, int vchType)
        {
            return masterRepository().getAccCodeFromTaxType(taxType, ref accName, vchType);
        }

        public static List<long> getAllChildsFromDataBase(long grpCode, bool includeGroups, int mastType)
        {
            return masterRepository().getAllChildsFromDataBase(grpCode, includeGroups, mastType);
        }

        public static void setDeactiveMaster(long mastCode, bool deactive)
        {
            masterRepository().setDeactiveMaster(mastCode, deactive);
        }

        public static bool getMasterDeactiveStatus(long mastCode)
        {
            return masterRepository().getMasterDeactiveStatus(mastCode);
        }

        public static int getMasterTypeFromCode(long mastCode)
        {
            return masterRepository().getMasterTypeFromCode(mastCode);
        }

        public static DateTime? getLastVchDate()
        {
            return masterRepository().getLastVchDate();
        }

        public static DateTime? getLastPDCVchDate()
        {
            return masterRepository().getLastPDCVchDate();
        }

        public static void getRepOptValues(RepOptionsDTO options, int repCode, int userCode, List<int> codes, out string errorMsg)
        {
            masterRepository().getRepOptValues(options, repCode, userCode, codes, out errorMsg);
        }

        public static void saveRepOptionValues(RepOptionsDTO options, int repCode, int userCode, List<int> codes, string formatName = "")
        {
            masterRepository().saveRepOptionValues(options, repCode, userCode, codes, formatName);
        }

        /// <summary>
        /// Party-wise item rates (PIR) of a party for a voucher type as on a date, for a branch.
        /// </summary>
        public List<PIRData> loadPIR(int pirType, long partyCode, int vchType, DateTime date, long branchCode)
        {
            return masterRepository().loadPIR(pirType, partyCode, vchType, date, branchCode: branchCode);
        }

        public void savePIR(int pirType, long code, long grpCode, List<PIRData> pirData, int vchType, long branchCode,
            List<long> itemCodes, int saveMode, DateTime? date = null)
        {
            masterRepository().savePIR(pirType, code, grpCode, pirData, vchType, branchCode, itemCodes, saveMode, date);
        }
    }
}
