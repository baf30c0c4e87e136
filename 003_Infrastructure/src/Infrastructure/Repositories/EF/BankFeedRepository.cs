/*
 * Keeps two kinds of Config rows for bank statement and voucher import. Named import formats
 * (RECTYPE_IMPORT_FORMAT) are one JSON object each with Name, Type, Fields, StartingRow and an
 * optional KeyField. Feed mappings (RECTYPE_BANK_FEED_MAP) are one JSON list of BankFeedMapRow per
 * bank account code. A format is found by trimmed, case-insensitive name within one format type,
 * after every format row is loaded and parsed in memory. Mappings are read whole, changed as a
 * list and written back whole. Rows keyed by voucher type and reference share that list with
 * name-based rows, which have RecVType 0 and are keyed by narration.
 */
using ADODB;
using System;
using System.Collections.Generic;
using System.Linq;
using Controller;
using Controller.Interfaces;
using Domain;
using Domain.ViewModels;
using Domain.Constants;
using Domain.Extensions;
using System.Data.Entity;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF.Helpers;
using Infrastructure.Constants;

namespace Infrastructure.Repositories.EF
{
    public class BankFeedRepository : IBankFeedRepository
    {
        // Constants for default master codes (fallback values)
        private const short DEFAULT_DRCODE = 172;
        private const short DEFAULT_CRCODE = 37;

        /// <summary>
        /// Config.RecType of a bank account's feed mappings (Code = the bank account's master code,
        /// Value = JSON list). A bank statement or voucher import format is a Config row of
        /// RECTYPE_IMPORT_FORMAT (Code numbers them all; Value = JSON with the format's Name first and
        /// its format type, the import screen's report id, as Type).
        /// </summary>
        public const short RECTYPE_BANK_FEED_MAP = 129;
        public const short RECTYPE_IMPORT_FORMAT = 270;

        /// <summary>
        /// Serialized as-is into the mapping JSON, so renaming a field changes what stored lists
        /// deserialize to.
        /// </summary>
        public sealed class BankFeedMapRow
        {
            public int RecACode;
            public int RecVType;
            public string RecVRefNo;
            public string Map;
            public string Description;
        }

        private readonly IMasterDbContext oDbcontext;

        public BankFeedRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        /// <summary>
        /// The format's Name from its JSON; null for an empty Value.
        /// </summary>
        private static string formatNameOf(ConfigEntity row)
        {
            if (string.IsNullOrEmpty(row.Value)) return null;
            return (string)Newtonsoft.Json.Linq.JObject.Parse(row.Value)["Name"];
        }

        /// <summary>
        /// Loads every format row of any type in Code order and keeps those whose JSON Type equals
        /// formatType; rows with an empty Value or no Type are skipped.
        /// </summary>
        private List<ConfigEntity> formats(short formatType)
            => oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_IMPORT_FORMAT).OrderBy(c => c.Code).ToList()
                .Where(c => !string.IsNullOrEmpty(c.Value) && (short?)Newtonsoft.Json.Linq.JObject.Parse(c.Value)["Type"] == formatType).ToList();

        /// <summary>
        /// If two formats of the type share a name, the one with the lower Code wins.
        /// </summary>
        private ConfigEntity findFormat(string name, short formatType)
        {
            string key = (name ?? string.Empty).Trim();
            return formats(formatType)
                .FirstOrDefault(c => string.Equals((formatNameOf(c) ?? string.Empty).Trim(), key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Formats with a blank name are left out of the list.
        /// </summary>
        public List<string> GetImportBankStatementFormatNames(short iFormatType)
            => formats(iFormatType).Select(formatNameOf).Where(n => !string.IsNullOrWhiteSpace(n)).ToList();

        public bool DeleteImportBankStatementFormat(string sFormatName, Int16 iFormatType, out string sErrorMessage)
        {
            sErrorMessage = "";
            var row = findFormat(sFormatName, iFormatType);
            if (row == null)
            {
                sErrorMessage = "Format '" + sFormatName + "' not found.";
                return false;
            }
            // New codes are one above the highest, so deleting the highest-coded format lets the
            // next new one reuse its code.
            oDbcontext.ConfigSet.Remove(row);
            oDbcontext.SaveChanges();
            return true;
        }

        public bool UpdateImportBankStatementFormat(string sFormatName, string sNewFormatName, Int16 iFormatType, out string sErrorMessage)
        {
            sErrorMessage = "";
            var row = findFormat(sFormatName, iFormatType);
            if (row == null)
            {
                sErrorMessage = "Format '" + sFormatName + "' not found.";
                return false;
            }
            if (string.IsNullOrWhiteSpace(sNewFormatName))
            {
                sErrorMessage = "Format name can not be blank.";
                return false;
            }
            var clash = findFormat(sNewFormatName, iFormatType);
            // Renaming to the same name in another case finds the row itself, which is allowed.
            if (clash != null && clash != row)
            {
                sErrorMessage = "Format '" + sNewFormatName.Trim() + "' already exists.";
                return false;
            }
            // Only Name is replaced; Fields, StartingRow and KeyField stay in the JSON.
            var json = Newtonsoft.Json.Linq.JObject.Parse(row.Value);
            json["Name"] = sNewFormatName.Trim();
            row.Value = json.ToString(Newtonsoft.Json.Formatting.None);
            oDbcontext.SaveChanges();
            return true;
        }

        /// <summary>
        /// Hands back the Config row (null when none) with the list, so saveMappings updates that
        /// row instead of adding a second one.
        /// </summary>
        private List<BankFeedMapRow> mappingsOf(int masterCode, out ConfigEntity row)
        {
            row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_BANK_FEED_MAP && c.Code == masterCode);
            return row == null || string.IsNullOrEmpty(row.Value)
                ? new List<BankFeedMapRow>()
                : Newtonsoft.Json.JsonConvert.DeserializeObject<List<BankFeedMapRow>>(row.Value);
        }

        /// <summary>
        /// Writes the whole list back as one JSON value, adding the Config row on first use, and
        /// saves.
        /// </summary>
        private void saveMappings(int masterCode, ConfigEntity row, List<BankFeedMapRow> rows)
        {
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(rows);
            if (row == null)
                oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_BANK_FEED_MAP, Code = masterCode, Value = json });
            else
                row.Value = json;
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// Sets the mapping of the bank account's statement row (voucher type and reference), adding
        /// it when the row has none yet.
        /// </summary>
        public bool UpdateBankFeedMapping(int iMasterCode, int iRecACode, int iRecVType, string sRecVRefNo, string sUpdatedMap, string sDescription, out string sErrorMessage)
        {
            sErrorMessage = "";
            // Codes of zero or below are refused before anything is read.
            if (iMasterCode <= 0)
            {
                sErrorMessage = "Bank account not given.";
                return false;
            }
            var rows = mappingsOf(iMasterCode, out ConfigEntity row);
            // A mapping is identified by voucher type plus reference number, compared ignoring
            // case but not spaces; a null reference matches only a null one.
            var map = rows.FirstOrDefault(r => r.RecVType == iRecVType && string.Equals(r.RecVRefNo, sRecVRefNo, StringComparison.OrdinalIgnoreCase));
            // With no match a new row is added, so this call both adds and updates.
            if (map == null)
            {
                map = new BankFeedMapRow { RecVType = iRecVType, RecVRefNo = sRecVRefNo };
                rows.Add(map);
            }
            map.RecACode = iRecACode;
            map.Map = sUpdatedMap;
            map.Description = sDescription;
            saveMappings(iMasterCode, row, rows);
            return true;
        }

        public bool DeleteBankFeedMapping(int iMasterCode, int iRecVType, string sRecVRefNo, out string sErrorMessage)
        {
            sErrorMessage = "";
            var rows = mappingsOf(iMasterCode, out ConfigEntity row);
            // Removes every row with the type and reference, duplicates included; when nothing is
            // removed, the stored row is not rewritten.
            int removed = rows.RemoveAll(r => r.RecVType == iRecVType && string.Equals(r.RecVRefNo, sRecVRefNo, StringComparison.OrdinalIgnoreCase));
            if (removed == 0)
            {
                sErrorMessage = "No mapping found for reference '" + sRecVRefNo + "'.";
                return false;
            }
            saveMappings(iMasterCode, row, rows);
            return true;
        }

        #region Format configuration and mappings by name

        /// <summary>
        /// A format's Value: {"Name": ..., "Type": the format type, "Fields": [...], "StartingRow": n}.
        /// </summary>
        private sealed class FormatConfig
        {
            public string Name;
            public short Type;
            /// <summary>
            /// Starts as an empty list, so a new format serializes Fields as [] rather than null.
            /// </summary>
            public List<Controller.Services.OtherServicesExt.ImportBankStatementFormatField> Fields = new List<Controller.Services.OtherServicesExt.ImportBankStatementFormatField>();
            public int StartingRow;
        }

        public bool SaveImportBankStatementFormatName(string formatName, short formatType, out string err)
        {
            err = "";
            if (string.IsNullOrWhiteSpace(formatName))
            {
                err = "Format name cannot be blank.";
                return false;
            }
            if (findFormat(formatName, formatType) != null)
            {
                err = "Format '" + formatName.Trim() + "' already exists.";
                return false;
            }
            // One above the highest format code across all format types, so codes are unique over
            // the whole RecType.
            int code = (oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_IMPORT_FORMAT).Select(c => (int?)c.Code).Max() ?? 0) + 1;
            // The new format has only its name and type; SaveImportBankStatementFormatConfig adds
            // fields and starting row later.
            oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_IMPORT_FORMAT, Code = code, Value = Newtonsoft.Json.JsonConvert.SerializeObject(new FormatConfig { Name = formatName.Trim(), Type = formatType }) });
            oDbcontext.SaveChanges();
            return true;
        }

        public bool LoadImportBankStatementFormatConfig(string formatName, short formatType, out List<Controller.Services.OtherServicesExt.ImportBankStatementFormatField> fields, out int startingRow, out string err)
        {
            err = "";
            fields = new List<Controller.Services.OtherServicesExt.ImportBankStatementFormatField>();
            startingRow = 0;
            var row = findFormat(formatName, formatType);
            if (row == null)
            {
                err = "Format '" + formatName + "' not found.";
                return false;
            }
            // A stored Fields of null falls back to the empty list made above.
            var cfg = Newtonsoft.Json.JsonConvert.DeserializeObject<FormatConfig>(row.Value ?? "{}") ?? new FormatConfig();
            fields = cfg.Fields ?? fields;
            startingRow = cfg.StartingRow;
            return true;
        }

        /// <summary>
        /// Replaces the format's columns and starting row (its name and any other saved data stay).
        /// </summary>
        public bool SaveImportBankStatementFormatConfig(string formatName, short formatType, List<Controller.Services.OtherServicesExt.ImportBankStatementFormatField> fields, int startingRow, out string err)
        {
            err = "";
            var row = findFormat(formatName, formatType);
            if (row == null)
            {
                err = "Format '" + formatName + "' not found.";
                return false;
            }
            // Edits the parsed JSON instead of reserializing FormatConfig, so members FormatConfig
            // does not declare, such as KeyField, survive.
            var json = Newtonsoft.Json.Linq.JObject.Parse(string.IsNullOrEmpty(row.Value) ? "{}" : row.Value);
            // A null list is stored as [].
            json["Fields"] = Newtonsoft.Json.Linq.JToken.FromObject(fields ?? new List<Controller.Services.OtherServicesExt.ImportBankStatementFormatField>());
            json["StartingRow"] = startingRow;
            row.Value = json.ToString(Newtonsoft.Json.Formatting.None);
            oDbcontext.SaveChanges();
            return true;
        }

        /// <summary>
        /// The "KeyField" member of the format row.
        /// </summary>
        public Controller.DTOs.GeneralDTO LoadImportVchKeyField(string formatName, short formatType)
        {
            var row = findFormat(formatName, formatType);
            if (row == null || string.IsNullOrEmpty(row.Value)) return null;
            var token = Newtonsoft.Json.Linq.JObject.Parse(row.Value)["KeyField"];
            // A missing or JSON-null KeyField gives null.
            return token == null || token.Type == Newtonsoft.Json.Linq.JTokenType.Null ? null : token.ToObject<Controller.DTOs.GeneralDTO>();
        }

        public bool SaveImportVchKeyField(string formatName, short formatType, Controller.DTOs.GeneralDTO keyField, out string err)
        {
            err = "";
            var row = findFormat(formatName, formatType);
            if (row == null)
            {
                err = "Format '" + formatName + "' not found.";
                return false;
            }
            var json = Newtonsoft.Json.Linq.JObject.Parse(string.IsNullOrEmpty(row.Value) ? "{}" : row.Value);
            // A null key field is stored as JSON null, which LoadImportVchKeyField reads back as
            // null.
            json["KeyField"] = keyField == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(keyField);
            row.Value = json.ToString(Newtonsoft.Json.Formatting.None);
            oDbcontext.SaveChanges();
            return true;
        }

        /// <summary>
        /// 0 for a blank or unknown name; callers treat 0 as not found.
        /// </summary>
        private int accountCode(string name)
            => string.IsNullOrWhiteSpace(name) ? 0 : ShortMasterStore.FindByName(oDbcontext, Controller.Constants.MasterConstants.ACC_MAST, name)?.Code ?? 0;

        /// <summary>
        /// Null and outer spaces are ignored, and case does not matter: " Rent " equals "rent".
        /// </summary>
        private static bool sameText(string a, string b) => string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Name-based mappings are rows of the bank account's list with no voucher type (RecVType 0):
        /// Map = the narration, RecACode = the account.
        /// </summary>
        public bool SaveBankFeedMapping(string bankAccName, string accountName, string narrationToMap, out string err)
        {
            err = "";
            int bank = accountCode(bankAccName), acc = accountCode(accountName);
            if (bank == 0 || acc == 0 || string.IsNullOrWhiteSpace(narrationToMap))
            {
                // The message reports the first missing input, checked in the order bank, account,
                // narration.
                err = bank == 0 ? "Bank account not found." : acc == 0 ? "Account not found." : "Narration cannot be blank.";
                return false;
            }
            var rows = mappingsOf(bank, out ConfigEntity row);
            // A narration can be mapped once per bank account, whatever account it maps to.
            if (rows.Any(r => r.RecVType == 0 && sameText(r.Map, narrationToMap)))
            {
                err = "Narration '" + narrationToMap.Trim() + "' is already mapped.";
                return false;
            }
            // The narration is stored trimmed, and RecVRefNo stays null for name-based rows.
            rows.Add(new BankFeedMapRow { RecACode = acc, RecVType = 0, Map = narrationToMap.Trim() });
            saveMappings(bank, row, rows);
            return true;
        }

        public bool UpdateBankFeedMapping(string bankAccName, string oldAccountName, string newAccountName, string oldNarration, string newNarration, out string err)
        {
            err = "";
            int bank = accountCode(bankAccName), oldAcc = accountCode(oldAccountName), newAcc = accountCode(newAccountName);
            if (bank == 0 || newAcc == 0 || string.IsNullOrWhiteSpace(newNarration))
            {
                err = bank == 0 ? "Bank account not found." : newAcc == 0 ? "Account not found." : "Narration cannot be blank.";
                return false;
            }
            var rows = mappingsOf(bank, out ConfigEntity row);
            // The old mapping must match on account and narration; an unknown old account name
            // gives 0, which matches only rows stored with account 0.
            var map = rows.FirstOrDefault(r => r.RecVType == 0 && r.RecACode == oldAcc && sameText(r.Map, oldNarration));
            if (map == null)
            {
                err = "No mapping of '" + oldNarration + "' found.";
                return false;
            }
            // The new narration may equal the mapping's own, so changing only the account is
            // allowed.
            if (rows.Any(r => r != map && r.RecVType == 0 && sameText(r.Map, newNarration)))
            {
                err = "Narration '" + newNarration.Trim() + "' is already mapped.";
                return false;
            }
            map.RecACode = newAcc;
            map.Map = newNarration.Trim();
            saveMappings(bank, row, rows);
            return true;
        }

        public bool DeleteBankFeedMapping(string bankAccName, string accountName, string narration, out string err)
        {
            err = "";
            int bank = accountCode(bankAccName), acc = accountCode(accountName);
            // With an unknown bank the code is 0, and the check below reports not found without
            // saving anything.
            var rows = mappingsOf(bank, out ConfigEntity row);
            int removed = rows.RemoveAll(r => r.RecVType == 0 && r.RecACode == acc && sameText(r.Map, narration));
            if (bank == 0 || removed == 0)
            {
                err = "No mapping of '" + narration + "' found.";
                return false;
            }
            saveMappings(bank, row, rows);
            return true;
        }

        #endregion
    }
}
