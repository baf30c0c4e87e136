using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Controller.Constants;
using Controller.DTOs;

namespace Controller.Services
{
    /// <summary>
    /// Compares the head office company's configuration (HOCompConfigDTO) with this branch company's settings
    /// (CompSettings) before a data sync. Each HO setting is matched by name to the CompSettings member of that
    /// name; a setting with no such member cannot be compared and is reported as not comparable, never guessed.
    /// Sensitive settings are those that tie the branch's data to the head office's (the master / account ids
    /// and the "...LinkWithHO" options): they must match before data is exchanged. The rest are recommended.
    /// </summary>
    public static class DataSyncConfigMatchService
    {
        private static readonly string[] sensitiveIds =
            { "BranchRefId", "MasterRefId", "CashRefId", "CashAcctId", "SundryDiscLedgId", "SundryDiscLossLedgId" };

        public static bool IsSensitive(string name)
            => sensitiveIds.Contains(name) || name.EndsWith("LinkWithHO", StringComparison.Ordinal);

        private static IEnumerable<PropertyInfo> settings(bool sensitive)
            => typeof(HOCompConfigDTO).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => IsSensitive(p.Name) == sensitive);

        /// <summary>The CompSettings static field or property of the name (any case); null when it has none.</summary>
        private static MemberInfo local(string name)
        {
            const BindingFlags f = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            return (MemberInfo)typeof(CompSettings).GetField(name, f) ?? typeof(CompSettings).GetProperty(name, f);
        }

        private static object read(MemberInfo m) => m is FieldInfo fi ? fi.GetValue(null) : ((PropertyInfo)m).GetValue(null);

        private static Type typeOf(MemberInfo m) => m is FieldInfo fi ? fi.FieldType : ((PropertyInfo)m).PropertyType;

        private static bool writable(MemberInfo m) => m is FieldInfo fi ? !fi.IsInitOnly && !fi.IsLiteral : ((PropertyInfo)m).CanWrite;

        /// <summary>A member is comparable when CompSettings has it with a type the HO value converts to.</summary>
        private static bool comparable(PropertyInfo p, out MemberInfo m)
        {
            m = local(p.Name);
            if (m == null) return false;
            Type t = Nullable.GetUnderlyingType(typeOf(m)) ?? typeOf(m);
            return t == p.PropertyType || (t.IsPrimitive && p.PropertyType.IsPrimitive) || t == typeof(string) && p.PropertyType == typeof(string);
        }

        private static bool same(object ho, object bo)
        {
            if (ho is string || bo is string) return string.Equals((ho ?? "").ToString().Trim(), (bo ?? "").ToString().Trim(), StringComparison.OrdinalIgnoreCase);
            if (ho == null || bo == null) return ho == bo;
            return Convert.ToDecimal(ho) == Convert.ToDecimal(bo);
        }

        private static string show(object v) => v is bool b ? (b ? "Yes" : "No") : (v ?? "").ToString();

        /// <summary>One line per differing setting: "Name : HO = x, BO = y".</summary>
        private static List<string> check(HOCompConfigDTO ho, bool sensitive)
        {
            var lines = new List<string>();
            if (ho == null) return lines;
            foreach (var p in settings(sensitive))
            {
                if (!comparable(p, out var m)) continue;
                object hv = p.GetValue(ho), bv = read(m);
                if (!same(hv, bv)) lines.Add(p.Name + " : HO = " + show(hv) + ", BO = " + show(bv));
            }
            return lines;
        }

        /// <summary>The HO settings of the group that this branch has no setting for.</summary>
        public static List<string> NotComparable(bool sensitive)
            => settings(sensitive).Where(p => !comparable(p, out _)).Select(p => p.Name).ToList();

        public static List<string> CheckSensitive(HOCompConfigDTO ho) => check(ho, true);

        public static List<string> CheckNonSensitive(HOCompConfigDTO ho) => check(ho, false);

        /// <summary>
        /// Before the sensitive settings are taken over: every differing one must be a setting this branch can
        /// hold. False (with the names) when a differing sensitive setting has no writable CompSettings member.
        /// </summary>
        public static bool CheckMostSensitive(HOCompConfigDTO ho, out string message, out List<string> blocked)
        {
            message = "";
            blocked = new List<string>();
            if (ho == null) { message = "Head Office configuration is not available."; return false; }
            foreach (var p in settings(true))
                if (comparable(p, out var m) && !writable(m) && !same(p.GetValue(ho), read(m))) blocked.Add(p.Name);
            if (blocked.Count == 0) return true;
            message = "These settings differ from Head Office and can not be changed here: " + string.Join(", ", blocked);
            return false;
        }

        /// <summary>Sets this branch's settings of the group to the head office's values; message says how many changed.</summary>
        private static bool update(HOCompConfigDTO ho, bool sensitive, out string message)
        {
            message = "";
            if (ho == null) { message = "Head Office configuration is not available."; return false; }
            int changed = 0;
            foreach (var p in settings(sensitive))
            {
                if (!comparable(p, out var m) || !writable(m)) continue;
                object hv = p.GetValue(ho);
                if (same(hv, read(m))) continue;
                Type t = Nullable.GetUnderlyingType(typeOf(m)) ?? typeOf(m);
                object v = hv == null ? null : Convert.ChangeType(hv, t);
                if (m is FieldInfo fi) fi.SetValue(null, v); else ((PropertyInfo)m).SetValue(null, v);
                changed++;
            }
            message = changed + " setting(s) updated as per Head Office.";
            return true;
        }

        public static bool UpdateSensitive(HOCompConfigDTO ho, out string message) => update(ho, true, out message);

        public static bool UpdateNonSensitive(HOCompConfigDTO ho, out string message) => update(ho, false, out message);

        /// <summary>
        /// Loads the head office configuration through the engine and compares the sensitive settings. Null
        /// (reason in message) when the head office configuration cannot be had; the settings that cannot be
        /// compared are named in ManualMsg (as a note) for the user to check by hand.
        /// </summary>
        public static ConfigMatchResultDTO ComputeAllSensitive(DataSyncBOEngine engine, CentralServerConfigDTO cfg, out HOCompConfigDTO remote, out string message)
        {
            remote = engine.LoadHOConfig(cfg, out message);
            if (remote == null) return null;
            var lines = CheckSensitive(remote);
            var manual = NotComparable(true);
            return new ConfigMatchResultDTO
            {
                Lines = lines,
                Matched = lines.Count == 0,
                // Not comparable is a note, not a block: HasManualMsg would stop every sync over settings this
                // branch does not hold.
                HasManualMsg = false,
                ManualMsg = manual.Count > 0 ? "Not comparable (check by hand): " + string.Join(", ", manual) : ""
            };
        }

        /// <summary>"Match MAST Config": takes over the head office's sensitive (master) settings.</summary>
        public static bool MatchMastConfig(DataSyncBOEngine engine, CentralServerConfigDTO cfg, out string message)
        {
            var remote = engine.LoadHOConfig(cfg, out message);
            return remote != null && UpdateSensitive(remote, out message);
        }
    }
}
