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
        /// Raised after the company settings (or the voucher audit rows, the company's details or its short name) are stored, so open screens and the login cache reread them.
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
        /// Stores CompSettings in the company database, in the XML form loadConfiguration reads (getCompSettingsXml).
        /// </summary>
        public bool saveCompSettings(ref string result)
        {
            bool saved = Repo.saveCompSettings(getCompSettingsXml(), ref result);
            if (saved) CompSettingsSaved?.Invoke();
            return saved;
        }
    }
}
