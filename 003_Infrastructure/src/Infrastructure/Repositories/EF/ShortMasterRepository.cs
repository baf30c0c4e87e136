using System;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF.Helpers;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Short masters (states, countries, cities, reference groups, call statuses, ...) as Master1
    /// rows of their master type: the State/Country code the screen calls TinDigit is kept in
    /// Alias, AddInfo in Option1 and RecType in Option2. Transporters are no masters: they are
    /// Help2 rows (RecordType 33, MasterType 0, as the short-master screen names them) whose Value
    /// is the JSON of TransporterRecord.
    /// </summary>
    public class ShortMasterRepository : IShortMasterRepository
    {
        public const short HELP2_TRANSPORTER = 33;

        public sealed class TransporterRecord
        {
            public string Name;
            public string TransporterId;
            public TransporterDetDTO Details;
            /// <summary>
            /// The line of the transporter list screen (TransporterRepository): address, place, PIN,
            /// state, mobile and e-mail; null for a transporter saved here only.
            /// </summary>
            public GeneralDTO Line;
        }

        private readonly IMasterDbContext oDbcontext;
        private readonly object _saveSyncRoot = new object();

        public ShortMasterRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private static void fill(Master1Entity m, ShortMasterDTO dto)
        {
            m.Alias = string.IsNullOrWhiteSpace(dto.TinDigit) ? null : dto.TinDigit.Trim();
            m.Option1 = dto.AddInfo;
            m.Option2 = (short)dto.RecType;
        }

        public bool createShortMaster(ShortMasterDTO dto, ref string errorMessage)
        {
            if (dto == null)
            {
                errorMessage = "No master data.";
                return false;
            }
            lock (_saveSyncRoot)
                return ShortMasterStore.Create(oDbcontext, dto.MasterType, dto.Name, ref errorMessage, m => fill(m, dto)) != null;
        }

        public bool modifyShortMaster(string oldName, ShortMasterDTO dto, ref string errorMessage)
        {
            if (dto == null)
            {
                errorMessage = "No master data.";
                return false;
            }
            lock (_saveSyncRoot)
            {
                var master = ShortMasterStore.FindByName(oDbcontext, dto.MasterType, oldName);
                if (master == null)
                {
                    errorMessage = "'" + oldName + "' not found.";
                    return false;
                }
                if (string.IsNullOrWhiteSpace(dto.Name))
                {
                    errorMessage = "Name cannot be blank.";
                    return false;
                }
                if (ShortMasterStore.NameUsedByOther(oDbcontext, dto.MasterType, dto.Name, master.Code))
                {
                    errorMessage = "'" + dto.Name.Trim() + "' already exists.";
                    return false;
                }
                if (string.Equals(master.PrintName, master.Name, StringComparison.Ordinal)) master.PrintName = dto.Name.Trim();
                master.Name = dto.Name.Trim();
                fill(master, dto);
                master.ModifiedOn = DateTime.Now;
                Help1Store.Keep(oDbcontext, master);
                oDbcontext.SaveChanges();
                return true;
            }
        }

        public ShortMasterDTO getShortMasterByName(string name, short mastType)
        {
            var m = ShortMasterStore.FindByName(oDbcontext, mastType, name);
            if (m == null) return null;
            return new ShortMasterDTO
            {
                Name = m.Name,
                MasterType = m.MasterType,
                TinDigit = m.Alias,
                AddInfo = m.Option1 ?? 0,
                RecType = m.Option2 ?? 0
            };
        }

        /// <summary>
        /// A short master can go when it exists and no other master hangs under it or links to it.
        /// </summary>
        public bool canDeleteShortMaster(long masterCode, short mastType, ref string errorMessage)
        {
            if (ShortMasterStore.FindByCode(oDbcontext, mastType, masterCode) == null)
            {
                errorMessage = "Master not found.";
                return false;
            }
            int code = (int)masterCode;
            bool used = oDbcontext.Master1Set.Any(m => m.Code != code && (m.ParentGroupCode == code
                || m.LinkCode1 == code || m.LinkCode2 == code || m.LinkCode3 == code || m.LinkCode4 == code
                || m.LinkCode5 == code || m.LinkCode6 == code || m.LinkCode7 == code || m.LinkCode8 == code
                || m.LinkCode9 == code || m.LinkCode10 == code || m.LinkCode11 == code || m.LinkCode12 == code));
            if (used)
            {
                errorMessage = "The master is used in other masters.";
                return false;
            }
            return true;
        }

        public bool deleteShortMaster(long masterCode, short mastType, ref string errMsg)
        {
            lock (_saveSyncRoot)
            {
                if (!canDeleteShortMaster(masterCode, mastType, ref errMsg)) return false;
                oDbcontext.Master1Set.Remove(ShortMasterStore.FindByCode(oDbcontext, mastType, masterCode));
                Help1Store.Drop(oDbcontext, (int)masterCode);
                oDbcontext.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Adds the transporter, or updates the one of the same name (case ignored).
        /// </summary>
        public bool saveTransporter(string name, string gstinNo, ref string errorMessage, TransporterDetDTO transporterDetDTO = null)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                errorMessage = "Name cannot be blank.";
                return false;
            }
            lock (_saveSyncRoot)
            {
                var rows = oDbcontext.Help2Set.Where(h => h.RecordType == HELP2_TRANSPORTER && h.MasterType == 0).ToList();
                var row = rows.FirstOrDefault(h => string.Equals(nameOf(h), name.Trim(), StringComparison.OrdinalIgnoreCase));
                string json = JsonConvert.SerializeObject(new TransporterRecord { Name = name.Trim(), TransporterId = gstinNo ?? "", Details = transporterDetDTO });
                if (row == null)
                    oDbcontext.Help2Set.Add(row = new Help2Entity { RecordType = HELP2_TRANSPORTER, MasterType = 0, Code = (rows.Select(h => (int?)h.Code).Max() ?? 0) + 1 });
                row.Value = json;
                listTransporter(row, name.Trim());
                oDbcontext.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// A transporter's row also names it in the transport name list (HELP2 RecType1 1, RecType2 11, as the transport
        /// box and the transporter grid browse it, beside the names typed on vouchers).
        /// </summary>
        internal static void listTransporter(Help2Entity row, string name)
        {
            row.RecType1 = 1;
            row.RecType2 = 11;
            row.RecType3 = 0;
            row.Name = name;
        }

        private static string nameOf(Help2Entity row)
            => string.IsNullOrEmpty(row.Value) ? null : JsonConvert.DeserializeObject<TransporterRecord>(row.Value)?.Name;
    }
}
