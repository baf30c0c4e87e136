using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Controller.Constants;
using Controller.DTOs;
using Newtonsoft.Json;

namespace Controller.Services
{
    public partial class CompanyService
    {
        /// <summary>
        /// Raised after the company settings (or the voucher audit rows) are stored, so open screens and the login cache reread them.
        /// </summary>
        public static event Action CompSettingsSaved;

        /// <summary>
        /// Reads the company settings stored in the company database into CompSettings (nothing
        /// changes when none are stored). They are always read from the database, whatever the flag.
        /// The values kept apart follow: CompanyConfig's cloud-sync switch and voucher audit (on while
        /// its page keeps a row); the account freeze stays as FreezingService.ReloadFreezeConfig read it
        /// from the freeze rows.
        /// </summary>
        public void loadCompSettings(bool fromDatabase = true)
        {
            string xml = Repo.loadCompSettings();
            bool accountFreeze = CompSettings.DataFreezed4Account;
            if (!string.IsNullOrWhiteSpace(xml))
                CompSettings.loadConfiguration(xml);
            CompSettings.DataFreezed4Account = accountFreeze;
            CompanyConfig.enableCloudSync = CompSettings.EnableCloudSync;
            CompSettings.EnableVchAudit = loadVchAuditConfig().Count > 0;
        }

        /// <summary>The rows saved on the Voucher Audit Configuration page (none when nothing is saved).</summary>
        public List<VchAuditConfigDTO> loadVchAuditConfig()
        {
            string json = Repo.loadVchAuditConfig();
            return (string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<List<VchAuditConfigDTO>>(json)) ?? new List<VchAuditConfigDTO>();
        }

        /// <summary>
        /// Keeps the page's rows that name a voucher type; voucher audit is on while any is kept.
        /// </summary>
        public bool saveVchAuditConfig(IEnumerable<VchAuditConfigDTO> rows, ref string result)
        {
            var kept = (rows ?? new List<VchAuditConfigDTO>()).Where(r => r != null && !string.IsNullOrWhiteSpace(r.VoucherType)).ToList();
            if (!Repo.saveVchAuditConfig(JsonConvert.SerializeObject(kept), ref result)) return false;
            CompSettings.EnableVchAudit = kept.Count > 0;
            CompSettingsSaved?.Invoke();
            return true;
        }

        /// <summary>
        /// Stores CompSettings in the company database, in the XML form loadConfiguration reads:
        /// one element per setting, invariant values, booleans true/false, dates yyyy-MM-dd.
        /// </summary>
        public bool saveCompSettings(ref string result)
        {
            var root = new XElement("CompSettings");
            foreach (FieldInfo f in typeof(CompSettings).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (f.IsLiteral || f.IsInitOnly) continue;
                // lists (serial-no descriptions and widths, stock parameters) are kept as JSON
                bool list = CompSettings.isListSetting(f.FieldType);
                if (!list && f.FieldType != typeof(string) && f.FieldType != typeof(bool) && f.FieldType != typeof(DateTime)
                    && !f.FieldType.IsEnum && !f.FieldType.IsPrimitive && f.FieldType != typeof(decimal)) continue;
                root.Add(new XElement(f.Name, list ? Newtonsoft.Json.JsonConvert.SerializeObject(f.GetValue(null)) : settingText(f.GetValue(null))));
            }
            bool saved = Repo.saveCompSettings(root.ToString(SaveOptions.DisableFormatting), ref result);
            if (saved) CompSettingsSaved?.Invoke();
            return saved;
        }

        private static string settingText(object value)
        {
            switch (value)
            {
                case null: return string.Empty;
                case bool b: return b ? "true" : "false";
                case DateTime d: return d == DateTime.MinValue ? string.Empty : d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case IFormattable n when !(value is System.Enum): return n.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }
    }
}
