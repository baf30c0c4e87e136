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
        /// Value = JSON list). A bank statement format is a Config row whose RecType is the format
        /// type (Value = JSON with the format's Name first).
        /// </summary>
        public const short RECTYPE_BANK_FEED_MAP = 129;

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

        private static string formatNameOf(ConfigEntity row)
        {
            if (string.IsNullOrEmpty(row.Value)) return null;
            return (string)Newtonsoft.Json.Linq.JObject.Parse(row.Value)["Name"];
        }

        private ConfigEntity findFormat(string name, short formatType)
        {
            string key = (name ?? string.Empty).Trim();
            return oDbcontext.ConfigSet.Where(c => c.RecType == formatType).ToList()
                .FirstOrDefault(c => string.Equals((formatNameOf(c) ?? string.Empty).Trim(), key, StringComparison.OrdinalIgnoreCase));
        }

        public List<string> GetImportBankStatementFormatNames(short iFormatType)
            => oDbcontext.ConfigSet.Where(c => c.RecType == iFormatType).OrderBy(c => c.Code).ToList()
                .Select(formatNameOf).Where(n => !string.IsNullOrWhiteSpace(n)).ToList();

        public bool DeleteImportBankStatementFormat(string sFormatName, Int16 iFormatType, out string sErrorMessage)
        {
            sErrorMessage = "";
            var row = findFormat(sFormatName, iFormatType);
            if (row == null)
            {
                sErrorMessage = "Format '" + sFormatName + "' not found.";
                return false;
            }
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
            if (clash != null && clash != row)
            {
                sErrorMessage = "Format '" + sNewFormatName.Trim() + "' already exists.";
                return false;
            }
            var json = Newtonsoft.Json.Linq.JObject.Parse(row.Value);
            json["Name"] = sNewFormatName.Trim();
            row.Value = json.ToString(Newtonsoft.Json.Formatting.None);
            oDbcontext.SaveChanges();
            return true;
        }

        private List<BankFeedMapRow> mappingsOf(int masterCode, out ConfigEntity row)
        {
            row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_BANK_FEED_MAP && c.Code == masterCode);
            return row == null || string.IsNullOrEmpty(row.Value)
                ? new List<BankFeedMapRow>()
                : Newtonsoft.Json.JsonConvert.DeserializeObject<List<BankFeedMapRow>>(row.Value);
        }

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
            if (iMasterCode <= 0)
            {
                sErrorMessage = "Bank account not given.";
                return false;
            }
            var rows = mappingsOf(iMasterCode, out ConfigEntity row);
            var map = rows.FirstOrDefault(r => r.RecVType == iRecVType && string.Equals(r.RecVRefNo, sRecVRefNo, StringComparison.OrdinalIgnoreCase));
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
            int removed = rows.RemoveAll(r => r.RecVType == iRecVType && string.Equals(r.RecVRefNo, sRecVRefNo, StringComparison.OrdinalIgnoreCase));
            if (removed == 0)
            {
                sErrorMessage = "No mapping found for reference '" + sRecVRefNo + "'.";
                return false;
            }
            saveMappings(iMasterCode, row, rows);
            return true;
        }
    }
}
