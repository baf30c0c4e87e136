using System.Collections.Generic;
using System.Linq;
using Controller.BankReco;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF
{
	/// <summary>
	/// The reconciled statement lines of the AI bank reconciliation: one Config row per bank account (Code = the
	/// account code), Value = the JSON of its lines.
	/// </summary>
	public class BankRecoLineRepository : IBankRecoLineRepository
	{
		public const short RECTYPE_BANK_RECO_LINES = 197;

		private readonly IMasterDbContext oDbcontext;

		public BankRecoLineRepository(IMasterDbContext dbContext)
		{
			oDbcontext = dbContext;
		}

		public List<ReconciledLine> GetReconciledLines(int bankAccountCode)
		{
			var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_BANK_RECO_LINES && c.Code == bankAccountCode);
			return row == null ? new List<ReconciledLine>() : JsonConvert.DeserializeObject<List<ReconciledLine>>(row.Value ?? "[]") ?? new List<ReconciledLine>();
		}

		public void SaveReconciledLines(int bankAccountCode, List<ReconciledLine> lines)
		{
			var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_BANK_RECO_LINES && c.Code == bankAccountCode);
			if (lines == null || lines.Count == 0)
			{
				if (row != null) oDbcontext.ConfigSet.Remove(row);
			}
			else
			{
				string json = JsonConvert.SerializeObject(lines);
				if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_BANK_RECO_LINES, Code = bankAccountCode, Value = json });
				else row.Value = json;
			}
			oDbcontext.SaveChanges();
		}
	}
}
