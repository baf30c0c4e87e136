/*
 * Keeps each branch's sync settings as one JSON Config row of RECTYPE_BRANCH_SYNC, keyed by the
 * branch's master code, and answers branch questions from Master1 and the user profiles. Load
 * joins a branch master to its settings through configOf, and UpdateSyncConfig writes that same
 * row back whole. LoadOtherSyncBranchNotes scans every settings row. Settings are read and written
 * only through the SyncConfig shape, so its fields fix the stored JSON.
 */
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Newtonsoft.Json;
namespace Infrastructure.Repositories.EF
{
	public class BranchSyncRepository : IBranchSyncRepository
	{
		private const short HoursPerDay = 24;
		private const short DaysPerWeek = 7;

		/// <summary>
		/// Config.RecType of a branch's sync settings (Code = the branch's master code, Value = JSON).
		/// </summary>
		public const short RECTYPE_BRANCH_SYNC = 107;

		/// <summary>
		/// The stored JSON shape. Load hands SyncMasters out as IsSyncRequired, SyncShortCode as
		/// SessionId and MsCodeToSyncWith as GroupId.
		/// </summary>
		private sealed class SyncConfig
		{
			public bool SyncMasters;
			public string SyncShortCode;
			public long MsCodeToSyncWith;
		}

		private readonly IMasterDbContext oDbcontext;

		public BranchSyncRepository(IMasterDbContext dbContext)
		{
			oDbcontext = dbContext;
		}

		private static short branchType => Controller.Constants.MasterConstants.BRANCH_MAST;

		private SyncConfig configOf(long msCode)
		{
			int code = (int)msCode;
			var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_BRANCH_SYNC && c.Code == code);
			// A branch with no row, or with an empty one, reads as defaults: not syncing, no short
			// code and no code to sync with. Load therefore still succeeds for a branch that was
			// never configured.
			return row == null || string.IsNullOrEmpty(row.Value) ? new SyncConfig() : JsonConvert.DeserializeObject<SyncConfig>(row.Value);
		}

		public IReadOnlyList<BranchListItemDTO> ListBranches()
			=> oDbcontext.Master1Set.Where(m => m.MasterType == branchType).OrderBy(m => m.Name).ToList()
				.Select(m => new BranchListItemDTO { Bid = m.Code, BranchName = m.Name }).ToList();

		/// <summary>
		/// The branch with its sync settings; null when no branch has the code.
		/// </summary>
		public BranchSyncLoadDTO Load(long msCode)
		{
			var branch = oDbcontext.Master1Set.FirstOrDefault(m => m.MasterType == branchType && m.Code == msCode);
			// Only a master of the branch type counts, so the code of a master of another type
			// also gives null.
			if (branch == null) return null;
			var config = configOf(msCode);
			return new BranchSyncLoadDTO
			{
				BranchId = branch.Code,
				BranchName = branch.Name,
				IsSyncRequired = config.SyncMasters,
				SessionId = config.SyncShortCode,
				GroupId = config.MsCodeToSyncWith
			};
		}

		public void UpdateSyncConfig(long msCode, bool syncMasters, string syncShortCode, long msCodeToSyncWith)
		{
			int code = (int)msCode;
			string json = JsonConvert.SerializeObject(new SyncConfig { SyncMasters = syncMasters, SyncShortCode = syncShortCode, MsCodeToSyncWith = msCodeToSyncWith });
			var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_BRANCH_SYNC && c.Code == code);
			// Upsert of the one row per branch. The JSON is rebuilt from the three arguments, so
			// each call replaces all three settings at once.
			if (row == null)
				oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_BRANCH_SYNC, Code = code, Value = json });
			else
				row.Value = json;
			oDbcontext.SaveChanges();
		}

		/// <summary>
		/// The voucher series that belong to the branch.
		/// </summary>
		public List<long> LoadGroupSeriesCodes(long msCode)
		{
			short seriesType = Controller.Constants.MasterConstants.SERIES_MAST;
			// The codes are widened to long in memory, after the query has run.
			return oDbcontext.Master1Set.Where(m => m.MasterType == seriesType && m.BranchCode == msCode)
				.Select(m => m.Code).ToList().Select(c => (long)c).ToList();
		}

		/// <summary>
		/// The other branches that sync masters, each with its sync short code.
		/// </summary>
		public IReadOnlyDictionary<long, string> LoadOtherSyncBranchNotes(long excludeBranchMsCode)
		{
			var result = new Dictionary<long, string>();
			foreach (var row in oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_BRANCH_SYNC).ToList())
			{
				// Rows keyed by the excluded branch and empty rows are skipped. A row whose
				// SyncMasters is false is read but left out of the result.
				if (row.Code == excludeBranchMsCode || string.IsNullOrEmpty(row.Value)) continue;
				var config = JsonConvert.DeserializeObject<SyncConfig>(row.Value);
				if (config.SyncMasters) result[row.Code] = config.SyncShortCode ?? string.Empty;
			}
			return result;
		}

		public bool IsBranchTaggedInAnyUser(long msCode)
			=> oDbcontext.UserProfileSet.Any(u => u.branchID == msCode);

		/// <summary>
		/// True when some account is kept under a branch (its balances then run branch-wise).
		/// </summary>
		public bool AnyAccountRequiresBranchwiseBal()
		{
			short accType = Controller.Constants.MasterConstants.ACC_MAST;
			// A BranchCode of null and a BranchCode of 0 both mean the account is kept under no
			// branch.
			return oDbcontext.Master1Set.Any(m => m.MasterType == accType && m.BranchCode != null && m.BranchCode != 0);
		}
	}
}
