/*
 * Keeps the company's data-freeze settings. The full or partial freeze of a financial year is a
 * FreezeConfigDTO in a Config row whose Code is the year, 0 standing for the open one. Account and
 * group freezes are AccountFreezeConfig rows. Loads return a fresh DTO when nothing is stored,
 * each store updates or adds the year's row and saves at once, and saving account freezes replaces
 * every stored row.
 */
using Controller.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Infrastructure.Repositories.EF
{
    public class FreezingRepository : IFreezingRepository
    {
        /// <summary>
        /// Never assigned, so it holds DateTime.MinValue: series and accounts with no freeze date
        /// get it, and only dates after it are saved.
        /// </summary>
        private static readonly DateTime freezeBaseDate;

        /// <summary>
        /// Config.RecType of the freeze settings: one row per financial year (Code), the
        /// FreezeConfigDTO as JSON. Account freezes are AccountFreezeConfig rows: Featureno is the
        /// account's master code, Forms its master type, Allowedtill the date it is frozen up to.
        /// </summary>
        public const short RECTYPE_FREEZE_CONFIG = 111;

        private readonly Infrastructure.Database.DatabaseContext.IMasterDbContext oDbcontext;

        public FreezingRepository(Infrastructure.Database.DatabaseContext.IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        /// <summary>
        /// 0 stands for the open company's year, ContextFactory.fy.
        /// </summary>
        private static int year(int fyCode) => fyCode != 0 ? fyCode : Infrastructure.Database.DatabaseContext.ContextFactory.fy;

        private Domain.Entities.ConfigEntity row(int fyCode)
        {
            int fy = year(fyCode);
            // One Config row per year.
            return oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_FREEZE_CONFIG && c.Code == fy);
        }

        private Controller.DTOs.FreezeConfigDTO load(int fyCode)
        {
            var r = row(fyCode);
            // With no row, a new FreezeConfigDTO; a null Value is read as an empty object.
            return r == null ? new Controller.DTOs.FreezeConfigDTO() : Newtonsoft.Json.JsonConvert.DeserializeObject<Controller.DTOs.FreezeConfigDTO>(r.Value ?? "{}");
        }

        private void store(Controller.DTOs.FreezeConfigDTO config, int fyCode)
        {
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(config);
            var r = row(fyCode);
            // The row is added under the resolved year, so a 0 passed in stores it under the open
            // year.
            if (r == null) oDbcontext.ConfigSet.Add(new Domain.Entities.ConfigEntity { RecType = RECTYPE_FREEZE_CONFIG, Code = year(fyCode), Value = json });
            else r.Value = json;
            oDbcontext.SaveChanges();
        }

        public Controller.DTOs.FreezeConfigDTO LoadFreezeConfig() => load(0);

        public bool LoadDataFreezed4Account() => oDbcontext.AccountFreezeConfigSet.Any();

        public void UpdateFullFreeze(DateTime freezeDate, bool resetExisting, int fyCode = 0)
        {
            // resetExisting starts from an empty config and drops any partial-freeze settings;
            // otherwise the year's stored settings stay and only the full-freeze fields change.
            var config = resetExisting ? new Controller.DTOs.FreezeConfigDTO() : load(fyCode);
            // The screen removes a full freeze by writing the day before the financial year.
            config.DataFreezed = freezeDate >= Controller.Constants.CompSettings.BegFY;
            // FreezeDate and ToFreezeDate both take the date, whether it sets or clears the
            // freeze.
            config.FreezeDate = freezeDate;
            config.ToFreezeDate = freezeDate;
            config.FreezenType = Controller.DTOs.FreezeType.Full;
            config.IsAllfrzen = config.DataFreezed;
            store(config, fyCode);
        }

        public void DeleteData4AccountFreezing()
        {
            // Removes every account freeze row.
            foreach (var r in oDbcontext.AccountFreezeConfigSet.ToList()) oDbcontext.AccountFreezeConfigSet.Remove(r);
            oDbcontext.SaveChanges();
        }

        public void UpdatePartialFreeze(Controller.DTOs.FreezeConfigDTO config)
        {
            if (config == null) return;
            // The partial freeze is always stored under the open year, passed as 0.
            config.FreezenType = Controller.DTOs.FreezeType.Partial;
            store(config, 0);
        }

        /// <summary>
        /// Voucher series (SERIES_MAST masters, under their voucher type) with the date each is
        /// frozen up to in the year's settings.
        /// </summary>
        public List<Controller.DTOs.SeriesWiseFrzeDTO> LoadVchSeriesForFreeze(int fyCode)
        {
            var config = load(fyCode);
            // Gathers frozen series across every voucher type in the settings; a series listed
            // under several types takes its latest date.
            var frozen = (config.VchConfigFreeze ?? new Dictionary<int, Controller.DTOs.FreezeVchConfigDTO>()).Values
                .SelectMany(v => v.VchSrciesWiseToFreze ?? new List<Controller.DTOs.SeriesWiseFrzeDTO>())
                .GroupBy(x => x.VchSeriesCode).ToDictionary(g => g.Key, g => g.Max(x => x.FrzeDate));
            short seriesType = Controller.Constants.MasterConstants.SERIES_MAST;
            // Lists all series masters by name, numbered from 1 in that order; VchType is the
            // series' parent group code, and an unfrozen series gets freezeBaseDate.
            return oDbcontext.Master1Set.Where(m => m.MasterType == seriesType).OrderBy(m => m.Name).ToList()
                .Select((m, i) => new Controller.DTOs.SeriesWiseFrzeDTO
                {
                    SrNo = i + 1,
                    VchSeriesCode = m.Code,
                    VchSeriesName = m.Name,
                    VchType = m.ParentGroupCode ?? 0,
                    FrzeDate = frozen.TryGetValue(m.Code, out DateTime d) ? d : freezeBaseDate
                }).ToList();
        }

        /// <summary>
        /// The same as a full freeze that keeps the existing settings.
        /// </summary>
        public void EnableFullFreezeWithCascade(DateTime freezeDate, int fyCode = 0) => UpdateFullFreeze(freezeDate, false, fyCode);

        /// <summary>
        /// The stored account / group freezes (Forms 1 group, 2 account), with their masters' names.
        /// </summary>
        public IList<Controller.DTOs.AccountFreezeEntryDTO> LoadAccountFreezeRows()
        {
            var rows = oDbcontext.AccountFreezeConfigSet.ToList();
            var codes = rows.Select(r => r.Featureno).ToList();
            // Names of the frozen masters in one query; a code found twice takes the first row's
            // name, and a missing master gets "".
            var names = oDbcontext.Master1Set.Where(m => codes.Contains(m.Code)).ToList().GroupBy(m => m.Code).ToDictionary(g => g.Key, g => g.First().Name);
            // A stored row with no date reads as freezeBaseDate; the list is sorted by master
            // name.
            return rows.Select(f => new Controller.DTOs.AccountFreezeEntryDTO
                {
                    MasterCode = f.Featureno,
                    MasterName = names.TryGetValue(f.Featureno, out string n) ? n : "",
                    MasterType = f.Forms,
                    FrzeDate = f.Allowedtill ?? freezeBaseDate
                }).OrderBy(e => e.MasterName).ToList();
        }

        /// <summary>
        /// Replaces the account freezes with the entries that carry a freeze date.
        /// </summary>
        public void SaveAccountBalanceFreeze(IList<Controller.DTOs.AccountFreezeEntryDTO> entries, int fyCode = 0)
        {
            // Deletes all rows and re-adds only entries dated after freezeBaseDate, in one save,
            // so clearing an entry's date removes its freeze.
            foreach (var r in oDbcontext.AccountFreezeConfigSet.ToList()) oDbcontext.AccountFreezeConfigSet.Remove(r);
            foreach (var e in (entries ?? new List<Controller.DTOs.AccountFreezeEntryDTO>()).Where(e => e.FrzeDate > freezeBaseDate))
                oDbcontext.AccountFreezeConfigSet.Add(new Domain.Entities.AccountFreezeConfigEntity { Featureno = e.MasterCode, Forms = (short)e.MasterType, Allowedtill = e.FrzeDate });
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// Drops what the context tracks, so the next reads come from the database.
        /// </summary>
        public void FlushDbContextCache()
        {
            // Only a context that is an EF DbContext is flushed. Detaching also drops unsaved
            // changes on the shared context, including those other repositories made.
            if (oDbcontext is System.Data.Entity.DbContext db)
                foreach (var entry in db.ChangeTracker.Entries().ToList())
                    entry.State = System.Data.Entity.EntityState.Detached;
        }
    }
}
