using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// SMS / WhatsApp API settings, one Config row per API name (apiName), kept as JSON.
    /// method 1 adds a new configuration, 2 updates an existing one.
    /// </summary>
    public class SmsApiConfigRepository : ISmsApiConfigRepository
    {
        /// <summary>
        /// Config.RecType of the SMS API rows.
        /// </summary>
        public const short RECTYPE_SMS_API = 102;

        private readonly IMasterDbContext oDbcontext;

        public SmsApiConfigRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private List<(ConfigEntity row, SmsApiDTO dto)> loadAll()
        {
            return oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_SMS_API).ToList()
                .Select(r => (r, JsonConvert.DeserializeObject<SmsApiDTO>(r.Value ?? "{}")))
                .ToList();
        }

        private static bool sameName(SmsApiDTO dto, string name)
            => string.Equals(dto?.apiName?.Trim(), name?.Trim(), StringComparison.OrdinalIgnoreCase);

        public SmsApiDTO LoadSmsApiConfig(string SmsApiConfigName)
            => loadAll().Where(x => sameName(x.dto, SmsApiConfigName)).Select(x => x.dto).FirstOrDefault();

        public List<string> GetAllSmsApiNames()
            => loadAll().Select(x => x.dto?.apiName).Where(n => !string.IsNullOrEmpty(n)).OrderBy(n => n).ToList();

        public bool SaveSmsApiConfig(SmsApiDTO smsApiDTO, int method, ref string errorMessage)
            => SaveSmsApiConfig(smsApiDTO, method, smsApiDTO?.apiName, ref errorMessage);

        public bool SaveSmsApiConfig(SmsApiDTO smsApiDTO, int method, string oldNameIfAny, ref string errorMessage)
        {
            if (smsApiDTO == null || string.IsNullOrWhiteSpace(smsApiDTO.apiName))
            {
                errorMessage = "SMS API name is required.";
                return false;
            }
            try
            {
                var all = loadAll();
                string oldName = string.IsNullOrWhiteSpace(oldNameIfAny) ? smsApiDTO.apiName : oldNameIfAny;
                var existing = all.FirstOrDefault(x => sameName(x.dto, method == 1 ? smsApiDTO.apiName : oldName));
                if (method == 1 && existing.row != null)
                {
                    errorMessage = "SMS API '" + smsApiDTO.apiName + "' already exists.";
                    return false;
                }
                if (method != 1 && existing.row == null)
                {
                    errorMessage = "SMS API '" + oldName + "' not found.";
                    return false;
                }
                if (all.Any(x => x.row != existing.row && sameName(x.dto, smsApiDTO.apiName)))
                {
                    errorMessage = "SMS API '" + smsApiDTO.apiName + "' already exists.";
                    return false;
                }
                string json = JsonConvert.SerializeObject(smsApiDTO);
                if (existing.row != null)
                    existing.row.Value = json;
                else
                    oDbcontext.ConfigSet.Add(new ConfigEntity
                    {
                        RecType = RECTYPE_SMS_API,
                        Code = all.Count == 0 ? 1 : all.Max(x => x.row.Code) + 1,
                        Value = json
                    });
                oDbcontext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        public bool DeleteSmsApiConfig(string SmsApiConfigName, ref string errorMessage)
        {
            try
            {
                var existing = loadAll().FirstOrDefault(x => sameName(x.dto, SmsApiConfigName));
                if (existing.row == null)
                {
                    errorMessage = "SMS API '" + SmsApiConfigName + "' not found.";
                    return false;
                }
                oDbcontext.ConfigSet.Remove(existing.row);
                oDbcontext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }
    }
}
