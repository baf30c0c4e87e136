using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Newtonsoft.Json;

namespace Controller.OCR
{
    /// <summary>
    /// The accounts of a scanned receipt or payment matched to the account masters: a name the user
    /// mapped or created before is taken again (kept in the company's masters mapping), a name
    /// or alias that exists is used as it is, and the rest go to the mapping screen with the closest
    /// existing names as suggestions. commitMappings carries out the screen's choices.
    /// </summary>
    public static partial class OcrMasterMappingService
    {
        private static readonly object rememberLock = new object();

        /// <summary>Rows whose scanned account name the user mapped before take the master it was mapped to.</summary>
        public static void applyRememberedMappings(InvoiceDTO dto)
        {
            if (dto?.AccEntries == null) return;
            Dictionary<string, string> remembered = loadRemembered()
                .Where(m => !string.IsNullOrWhiteSpace(m.MappedWithName))
                .GroupBy(m => plain(m.Name)).ToDictionary(g => g.Key, g => g.First().MappedWithName);
            foreach (AccDetail row in dto.AccEntries)
            {
                if (string.IsNullOrWhiteSpace(row?.AccountName)) continue;
                if (remembered.TryGetValue(plain(row.AccountName), out string name)
                    && MasterHelper.MasterNameExist(name, MasterConstants.ACC_MAST))
                    row.AccountName = name;
            }
        }

        /// <summary>
        /// The account pass of the mapping screen: every row whose account has no master (by name or
        /// alias) becomes a missing master, to create (under Sundry Debtors for a receipt's party,
        /// Sundry Creditors otherwise) or to map to one of the suggested accounts. Rows found by alias
        /// take the master's name. An empty pass (HasAny false) when nothing is missing.
        /// </summary>
        public static OcrMasterMappingDataDTO buildMoneyAccountPass(InvoiceDTO dto, bool receipt, bool doubleEntry)
        {
            var data = new OcrMasterMappingDataDTO();
            if (dto?.AccEntries == null) return data;
            IAccountRepository repo = ServiceRegistry.Resolve<IAccountRepository>();
            List<string> accounts = null;
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (AccDetail row in dto.AccEntries)
            {
                string ocrName = row?.AccountName?.Trim();
                if (string.IsNullOrEmpty(ocrName)) continue;
                string found = repo.getAccountByNameForOcr(ocrName);
                if (!string.IsNullOrEmpty(found))
                {
                    row.AccountName = JsonConvert.DeserializeObject<Domain.Entities.Master1Entity>(found)?.Name ?? ocrName;
                    continue;
                }
                if (!seen.Add(ocrName)) continue;
                accounts = accounts ?? new AccountService(repo).getAccountList().Select(a => a.Name).Where(n => !string.IsNullOrEmpty(n)).ToList();
                List<string> suggested = closest(ocrName, accounts, AccountThreshold);
                bool party = !doubleEntry && string.Equals(ocrName, (dto.PartyName ?? dto.MasterName1 ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
                data.MissingMasters.Add(new OcrPendingMasterDTO
                {
                    MasterType = OcrMasterKind.Account,
                    OcrName = ocrName,
                    Name = ocrName,
                    PrintName = ocrName,
                    Action = OcrMasterAction.Create,
                    ParentGroup = receipt ? "Sundry Debtors" : "Sundry Creditors",
                    GSTNo = party ? dto.tmpPartyGstin : null,
                    TypeOfDealer = party && !string.IsNullOrEmpty(dto.tmpPartyGstin) ? 1 : 0,
                    StateName = party ? dto.tmpPartyState : null,
                    Address = party ? dto.tmpPartyAddress : null,
                    Email = party ? dto.tmpPartyEmail : null,
                    Mobile = party ? dto.tmpPartyPhone : null,
                    SuggestedMasters = string.Join(",", suggested)
                });
                foreach (string s in suggested)
                    if (!data.SuggestedAccounts.Contains(s)) data.SuggestedAccounts.Add(s);
            }
            if (data.MissingMasters.Count > 0)
            {
                data.AvailableAccounts = accounts;
                data.NeedsAccountMapping = true;
                data.AccountGroups = OtherServices.getMasterNamesList(MasterConstants.AGRP_MAST, 0);
                data.StateList = OtherServices.getMasterNamesList(MasterConstants.STATE_MAST, 0);
                data.DealerTypes = Enumerable.Range(0, 6).Select(CommonFnc.getDealerStr).ToList();
            }
            return data;
        }

        /// <summary>
        /// Carries out the mapping screen's choices: a mapped row takes the existing master's name, a
        /// created row makes the account (failure throws with the reason); both are remembered for the
        /// next scan and the voucher rows with the scanned name take the final one.
        /// </summary>
        public static void commitMappings(InvoiceDTO dto, OcrMasterMappingDataDTO data)
        {
            if (data?.MissingMasters == null) return;
            var service = new AccountService();
            var chosen = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (OcrPendingMasterDTO m in data.MissingMasters)
            {
                if (m == null || string.IsNullOrWhiteSpace(m.OcrName)) continue;
                string name;
                if (m.Action == OcrMasterAction.Map)
                {
                    name = (m.MapToName ?? "").Trim();
                    if (name.Length == 0) throw new InvalidOperationException("Choose the account to map '" + m.OcrName + "' to.");
                }
                else
                {
                    name = string.IsNullOrWhiteSpace(m.Name) ? m.OcrName.Trim() : m.Name.Trim();
                    if (!MasterHelper.MasterNameExist(name, MasterConstants.ACC_MAST))
                    {
                        string msg = string.Empty;
                        var account = new AccountDTO
                        {
                            Name = name,
                            Alias = m.Alias,
                            PrintName = string.IsNullOrWhiteSpace(m.PrintName) ? name : m.PrintName,
                            ParentGroup = m.ParentGroup,
                            MasterType = MasterConstants.ACC_MAST,
                            TypeOfDealer = m.TypeOfDealer,
                            Address = new AddressDTO
                            {
                                Address1 = m.Address,
                                StateName = m.StateName,
                                StateCode = CommonFnc.stateName2Code(m.StateName),
                                GSTNo = m.GSTNo,
                                Email = m.Email,
                                Mobile = m.Mobile
                            }
                        };
                        if (!service.createAccount(account, ref msg))
                            throw new InvalidOperationException(string.IsNullOrEmpty(msg) ? "Could not create the account '" + name + "'." : msg);
                    }
                }
                chosen[m.OcrName.Trim()] = name;
            }
            if (dto?.AccEntries != null)
                foreach (AccDetail row in dto.AccEntries)
                    if (row?.AccountName != null && chosen.TryGetValue(row.AccountName.Trim(), out string name))
                        row.AccountName = name;
            remember(chosen);
        }

        /// <summary>The names scoring at least threshold (0-100, by edit distance of the plain names), best first.</summary>
        private static List<string> closest(string ocrName, List<string> names, int threshold)
        {
            string key = plain(ocrName);
            return names.Select(n => new { n, score = similarity(key, plain(n)) })
                .Where(x => x.score >= threshold)
                .OrderByDescending(x => x.score).ThenBy(x => x.n, StringComparer.OrdinalIgnoreCase)
                .Take(ResultLimit).Select(x => x.n).ToList();
        }

        private static string plain(string s) => new string((s ?? "").ToUpperInvariant().Where(char.IsLetterOrDigit).ToArray());

        private static int similarity(string a, string b)
        {
            int max = Math.Max(a.Length, b.Length);
            if (max == 0) return 0;
            var d = new int[a.Length + 1, b.Length + 1];
            for (int i = 0; i <= a.Length; i++) d[i, 0] = i;
            for (int j = 0; j <= b.Length; j++) d[0, j] = j;
            for (int i = 1; i <= a.Length; i++)
                for (int j = 1; j <= b.Length; j++)
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
            return 100 - d[a.Length, b.Length] * 100 / max;
        }

        /// <summary>The company's account-name mappings (the masters mapping of frmMappingofMasters).</summary>
        private static List<MasterMappingDTO> loadRemembered()
            => new OtherServices().LoadMappingDet(MasterConstants.ACC_MAST) ?? new List<MasterMappingDTO>();

        /// <summary>Adds (or replaces) the scanned names' mappings in the company's account-name mappings.</summary>
        private static void remember(Dictionary<string, string> chosen)
        {
            if (chosen.Count == 0) return;
            lock (rememberLock)
            {
                List<MasterMappingDTO> all = loadRemembered();
                foreach (var pair in chosen)
                {
                    all.RemoveAll(m => plain(m.Name) == plain(pair.Key));
                    all.Add(new MasterMappingDTO
                    {
                        MasterType = MasterConstants.ACC_MAST,
                        Name = pair.Key,
                        MappedWithName = pair.Value,
                        MappedWithCode = MasterHelper.MasterName2CodeIfExist(pair.Value, MasterConstants.ACC_MAST)
                    });
                }
                new OtherServices().SaveMappingDet(MasterConstants.ACC_MAST, all);
            }
        }
    }
}
