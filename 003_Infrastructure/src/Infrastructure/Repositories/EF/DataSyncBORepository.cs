using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Entities;
using Domain.Enums;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF.Helpers;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// A branch office's data-sync settings and state, as Config rows: the central server
    /// configuration (RECTYPE_CENTRAL_SERVER, JSON of CentralServerConfigDTO), the silent HO-offline
    /// setting (RECTYPE_HO_OFFLINE, "1;server" or "0;server"), the controls the head office last sent
    /// (RECTYPE_BO_CONTROLS, JSON of Controls) and the vouchers and masters already synced to the head
    /// office (RECTYPE_SYNCED_VCH / RECTYPE_SYNCED_MASTER, one row per code). Entries queued for the head
    /// office are the DataSyncStore rows of RecordType BoToHo.
    /// </summary>
    public class DataSyncBORepository : IDataSyncBORepository
    {
        public const short RECTYPE_CENTRAL_SERVER = 141;
        public const short RECTYPE_HO_OFFLINE = 142;
        public const short RECTYPE_BO_CONTROLS = 143;
        public const short RECTYPE_SYNCED_VCH = 144;
        public const short RECTYPE_SYNCED_MASTER = 145;

        private readonly IMasterDbContext oDbcontext;

        public DataSyncBORepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        /// <summary>
        /// What the head office sends a branch: its control string, whether sync is restricted, whether
        /// ASRCYM is allowed, and the main database version.
        /// </summary>
        public class Controls
        {
            public string Text;
            public bool RestrictSync;
            public bool AllowASRCYM;
            public int MainDbVer;
        }

        private string value(short recType) => oDbcontext.ConfigSet.Where(c => c.RecType == recType && c.Code == 0).Select(c => c.Value).FirstOrDefault();

        private void setValue(short recType, string text)
        {
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == recType && c.Code == 0);
            if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = recType, Code = 0, Value = text });
            else row.Value = text;
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// The saved configuration; a blank one when none is saved.
        /// </summary>
        public CentralServerConfigDTO LoadCentralServerConfig()
        {
            string json = value(RECTYPE_CENTRAL_SERVER);
            return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<CentralServerConfigDTO>(json)) ?? new CentralServerConfigDTO();
        }

        public void SaveCentralServerConfig(CentralServerConfigDTO dto)
        {
            if (dto == null) return;
            setValue(RECTYPE_CENTRAL_SERVER, JsonConvert.SerializeObject(dto));
        }

        /// <summary>
        /// With isRestrictSync every voucher and master counts as synced (nothing is sent to the head
        /// office); without it none does, so all are sent again.
        /// </summary>
        public void UpdateSyncStatusOfAllObjectsInBO(bool isRestrictSync)
        {
            foreach (var row in oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_SYNCED_VCH || c.RecType == RECTYPE_SYNCED_MASTER).ToList())
                oDbcontext.ConfigSet.Remove(row);
            if (isRestrictSync)
            {
                foreach (int code in oDbcontext.Tran1Set.Select(t => t.VchCode).ToList())
                    oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_SYNCED_VCH, Code = code, Value = "" });
                foreach (int code in oDbcontext.Master1Set.Select(m => m.Code).ToList())
                    oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_SYNCED_MASTER, Code = code, Value = "" });
            }
            oDbcontext.SaveChanges();
        }

        public bool IsVoucherSynced(long vchCode)
        {
            int code = (int)vchCode;
            return oDbcontext.ConfigSet.Any(c => c.RecType == RECTYPE_SYNCED_VCH && c.Code == code);
        }

        /// <summary>
        /// Drops the entries queued for the head office.
        /// </summary>
        public void ClearDataSyncForEntriesFromBO2HO()
        {
            DataSyncStore.Remove(oDbcontext, DataSyncStore.Rows(oDbcontext).Where(r => r.Row.Record.RecordType == SyncRecordType.BoToHo));
            oDbcontext.SaveChanges();
        }

        public int GetBOMainDbVer() => loadControls()?.MainDbVer ?? 0;

        public void SaveSilentHOOfflineConfig(bool enabled, string serverName)
            => setValue(RECTYPE_HO_OFFLINE, (enabled ? "1" : "0") + ";" + (serverName ?? ""));

        /// <summary>
        /// "1;server" or "0;server" as saved; "" when never saved.
        /// </summary>
        public string LoadHOOfflineConfigStr() => value(RECTYPE_HO_OFFLINE) ?? "";

        private Controls loadControls()
        {
            string json = value(RECTYPE_BO_CONTROLS);
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Controls>(json);
        }

        public string LoadBOControlsFromHO(out bool isRestrictSync, out bool isAllowASRCYM)
        {
            var controls = loadControls();
            isRestrictSync = controls?.RestrictSync ?? false;
            isAllowASRCYM = controls?.AllowASRCYM ?? false;
            return controls?.Text ?? "";
        }

        /// <summary>
        /// Marks the synced vouchers of series vsCode dated dtFrom..dtTo (only those of VchCodes when it
        /// names any) as not synced, so they are sent again; returns how many were marked.
        /// </summary>
        public int ReArmVouchersForHoSend(int vsCode, IReadOnlyList<long> VchCodes, DateTime dtFrom, DateTime dtTo)
        {
            var only = (VchCodes ?? new List<long>()).Select(c => (int)c).ToList();
            var vouchers = oDbcontext.Tran1Set.Where(t => t.VchSeriesCode == vsCode && t.Date >= dtFrom && t.Date <= dtTo)
                .Select(t => t.VchCode).ToList().Where(c => only.Count == 0 || only.Contains(c)).ToList();
            var synced = oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_SYNCED_VCH).ToList().Where(c => vouchers.Contains(c.Code)).ToList();
            foreach (var row in synced) oDbcontext.ConfigSet.Remove(row);
            oDbcontext.SaveChanges();
            return synced.Count;
        }
    }
}
