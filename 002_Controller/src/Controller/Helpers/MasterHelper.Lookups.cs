using System;
using System.Collections.Generic;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Helpers
{
    /// <summary>
    /// Master name and code lookups over the registered master repository.
    /// </summary>
    public static partial class MasterHelper
    {
        /// <summary>
        /// Master types as the screens pass them to the lookups.
        /// </summary>
        public enum MasterTypes
        {
            Group = MasterConstants.AGRP_MAST,
            Account = MasterConstants.ACC_MAST,
            ACC_LEDG = MasterConstants.ACC_MAST,
            ACC_SERIS = MasterConstants.SERIES_MAST,
            Branch = MasterConstants.BRANCH_MAST,
            GRP_CLASS = MasterConstants.VCH_SERIES_GRP_MAST
        }

        /// <summary>
        /// GST registration of a party, as MasterConstants.GST_TYPE_OF_DEALER_* hold it.
        /// </summary>
        public enum DealerTypes
        {
            Unregistered = MasterConstants.GST_TYPE_OF_DEALER_UNREG,
            Regular = MasterConstants.GST_TYPE_OF_DEALER_REG
        }

        /// <summary>
        /// Deepest parent chain walked before ifChild gives up (guards against a cycle in bad
        /// data).
        /// </summary>
        private const int MAX_GROUP_DEPTH = 64;

        private static IMasterServiceRepository repository()
        {
            return ServiceRegistry.Resolve<IMasterServiceRepository>();
        }

        /// <summary>
        /// Code of the master with this name (of masterType; 0 means any type), or 0 when there is
        /// none.
        /// </summary>
        public static int MasterName2CodeIfExist(string name, int masterType = 0)
        {
            if (CommonFnc.BlankStr(name)) return 0;
            return repository().getMasterCode(name.Trim(), masterType);
        }

        public static int MasterName2CodeIfExist(string name, int masterType, ref bool ifExists)
        {
            int code = MasterName2CodeIfExist(name, masterType);
            ifExists = code != 0;
            return code;
        }

        public static int masterName2CodeIfExist(string name, int masterType = 0) => MasterName2CodeIfExist(name, masterType);

        public static int masterName2CodeIfExist(string name, int masterType, ref bool ifExists) => MasterName2CodeIfExist(name, masterType, ref ifExists);

        /// <summary>
        /// Name of the master with this code, or "" when there is none.
        /// </summary>
        public static string masterCode2NameIfExist(long code)
        {
            if (code == 0) return string.Empty;
            return repository().getMasterName(code) ?? string.Empty;
        }

        /// <summary>
        /// Whether a master of this name exists (of masterType; 0 means any type).
        /// </summary>
        public static bool MasterNameExist(string name, int masterType = 0, bool ignoreCase = true)
        {
            if (CommonFnc.BlankStr(name)) return false;
            return repository().masterNameExists(masterType, name.Trim());
        }

        /// <summary>
        /// Reserved groups of parties: Sundry Debtors (customers, 116) and Sundry Creditors (suppliers, 117),
        /// as the customer and supplier menus pass them.
        /// </summary>
        public const int GRP_SUNDRY_CREDITORS = 117;
        public const int GRP_SUNDRY_DEBTORS = 116;

        /// <summary>
        /// Whether a master is groupCode or lies under it, directly or through its parent groups.
        /// </summary>
        public static bool ifChild(long code, long groupCode)
        {
            if (code == 0 || groupCode == 0) return false;
            if (code == groupCode) return true;
            IMasterServiceRepository repo = repository();
            long current = code;
            for (int depth = 0; depth < MAX_GROUP_DEPTH; depth++)
            {
                long parent = repo.getParentGrp(current);
                if (parent == 0 || parent == current) return false;
                if (parent == groupCode) return true;
                current = parent;
            }
            return false;
        }

        /// <summary>
        /// True when the company keeps a single material centre.
        /// </summary>
        public static bool IfSingleMC() => repository().IfSingleMC();

        public static string getFirstMCName() => repository().getFirstMCName();

        public static string masterCode2Alias(int mastCode, int mastType) => repository().masterCode2Alias(mastCode, mastType);

        public static int getMasterTypeFromCode(long mastCode) => repository().getMasterTypeFromCode(mastCode);

        /// <summary>
        /// Code of the master of a type whose alias this is, 0 when none.
        /// </summary>
        public static int masterAlias2Code(string alias, int mastType)
        {
            if (CommonFnc.BlankStr(alias)) return 0;
            return repository().getMasterCodeAndNameByAlias(alias.Trim(), mastType).Item1;
        }

        public static string MasterName2Alias(string name, int mastType) => repository().masterName2Alias(name, mastType);

        /// <summary>
        /// Code (and name) of the master that has this among its multiple aliases, 0 when none.
        /// </summary>
        public static long masterMultipleAlias2CodeIfExist(string alias, int mastType, out string name)
        {
            return repository().masterMultipleAlias2CodeIfExist(alias, mastType, out name);
        }

        public static long getVchSeriesGrpCodeForBranch(long branchCode) => repository().getVchSeriesGrpCodeForBranch(branchCode);

        public static long getMastSeriesGrpCodeForBranch(long branchCode) => repository().getMastSeriesGrpCodeForBranch(branchCode);

        public static List<long> getMCCodesForBranch(long branchCode) => repository().getMCCodesForBranch(branchCode);

        /// <summary>
        /// Codes of the voucher series of a type that the logged-in user may use.
        /// </summary>
        public static List<int> getAllVchSeriesCodes(int vchType) => repository().getAllVchSeriesCodes(vchType, GlobalVars.currUser);

        /// <summary>
        /// Master name under which the accounting engine keeps a voucher series of a type.
        /// </summary>
        public static string series2MasterName(int vchType, string seriesName)
        {
            return (string)Controller.BusyObjects.BusyObj.os.Series2MasterName(vchType, seriesName ?? string.Empty) ?? string.Empty;
        }

        /// <summary>
        /// Series name held in a voucher-series master name (the reverse of series2MasterName).
        /// </summary>
        public static string MasterName2Series(string masterName)
        {
            return (string)Controller.BusyObjects.BusyObj.fi.MasterName2Series(masterName ?? string.Empty) ?? string.Empty;
        }

        private const string GSTIN_CHARS = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// Checks the 15th character of a GSTIN, the check character over the first 14 (base 36,
        /// weights 1 and 2 alternating). On failure msg says why.
        /// </summary>
        public static bool GSTINValidation4CheckSum(string gstin, ref string msg)
        {
            string g = (gstin ?? string.Empty).Trim().ToUpperInvariant();
            if (g.Length != 15)
            {
                msg = "GSTIN must be 15 characters long.";
                return false;
            }
            int sum = 0;
            for (int i = 0; i < 14; i++)
            {
                int value = GSTIN_CHARS.IndexOf(g[i]);
                if (value < 0)
                {
                    msg = "GSTIN may hold only letters and digits.";
                    return false;
                }
                int product = value * (i % 2 == 0 ? 1 : 2);
                sum += product / 36 + product % 36;
            }
            char check = GSTIN_CHARS[(36 - sum % 36) % 36];
            if (g[14] != check)
            {
                msg = "Invalid GSTIN (check character does not match).";
                return false;
            }
            msg = string.Empty;
            return true;
        }

        /// <summary>
        /// GST state code (TIN digits) of a state master.
        /// </summary>
        public static string stateCode2TinDigit(long stateCode) => repository().stateCode2TinDigit((int)stateCode);

        /// <summary>
        /// Code of the branch the current user is tied to (user rights: specify branch, branch
        /// name), or 0 when the user is tied to none.
        /// </summary>
        public static long getBranchCodeForCurUser()
        {
            if (!Domain.Users.Policies.GeneralPermissionPolicy.isBranchTagged()()) return 0;
            string branchName = Domain.Users.Core.UserSession.userContext?.general?.branchName;
            return MasterName2CodeIfExist(branchName, MasterConstants.BRANCH_MAST);
        }

        /// <summary>
        /// A party: a master (or group) under Sundry Creditors or Sundry Debtors.
        /// </summary>
        public static bool ifParty(long code)
        {
            return ifChild(code, GRP_SUNDRY_CREDITORS) || ifChild(code, GRP_SUNDRY_DEBTORS);
        }
    }
}
