using System;
using System.Data.Entity;
using Controller.DTOs;
using Controller.Interfaces;
using Domain;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using VC = Controller.Constants.VoucherConstants;
namespace Infrastructure.Repositories.EF
{
	public class BankRecoExportRepository : IBankRecoExportRepository
	{
		/// <summary>
		/// Without an initializer this holds default(DateTime), the smallest DateTime value.
		/// </summary>
		private static readonly DateTime MinDate;
		/// <summary>
		/// Batch size of 500.
		/// </summary>
		private const int BatchSize = 500;
		/// <summary>
		/// Mutable public fields; status is a short, so it ranges from -32768 to 32767.
		/// </summary>
		private sealed class BankRecoExportRow
		{
			public int rowNumber;
			public int pageNumber;
			public string description;
			public string reference;
			public DateTime entryDate;
			public short status;
		}
		/// <summary>
		/// All fields are private and no constructor is shown, so nothing outside the class sets
		/// them.
		/// </summary>
		private sealed class BankRecoExportSummary
		{
			private int firstId;
			private int secondId;
			private DateTime startDate;
			private DateTime endDate;
			private double amount;
			private string name;
			private string narration;
			private short type;
			private string code;
		}

		/// <summary>
		/// Config RecType of the clearing dates: one row per voucher (Code = the voucher code), Value =
		/// the JSON of a dictionary bank account code -> cheque clearing date.
		/// </summary>
		public const short RECTYPE_BANK_CLEARING = 147;

		private readonly IMasterDbContext oDbcontext;

		/// <summary>
		/// The bank entries are the account lines (Tran2, RecType T2_ACC_DATA) of the bank account:
		/// amount in Value1 (debit positive); the party is the voucher's party (Tran1 MasterCode1), or where that is the
		/// bank account itself (the cash/bank account of a single-entry voucher) the voucher's first other account.
		/// </summary>
		public BankRecoExportRepository(IMasterDbContext dbContext)
		{
			oDbcontext = dbContext;
		}

		private List<Tran2Entity> bankLines(int bankAccountCode)
			=> oDbcontext.Tran2Set.Where(t => t.RecType == VC.T2_ACC_DATA && t.MasterCode1 == bankAccountCode).ToList()
				.OrderBy(t => t.Date).ThenBy(t => t.VchCode).ThenBy(t => t.SrNo).ToList();

		private Dictionary<int, DateTime> clearingDates(int bankAccountCode)
		{
			var result = new Dictionary<int, DateTime>();
			foreach (var row in oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_BANK_CLEARING).ToList())
			{
				var byBank = JsonConvert.DeserializeObject<Dictionary<int, DateTime>>(row.Value ?? "{}");
				if (byBank != null && byBank.TryGetValue(bankAccountCode, out DateTime d)) result[row.Code] = d;
			}
			return result;
		}

		/// <summary>
		/// Sets (date given) or removes (null) the voucher's clearing date for the bank account.
		/// </summary>
		private void setClearingDate(int vchCode, int bankAccountCode, DateTime? date)
		{
			var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_BANK_CLEARING && c.Code == vchCode);
			var byBank = row == null ? new Dictionary<int, DateTime>() : JsonConvert.DeserializeObject<Dictionary<int, DateTime>>(row.Value ?? "{}") ?? new Dictionary<int, DateTime>();
			if (date.HasValue) byBank[bankAccountCode] = date.Value; else byBank.Remove(bankAccountCode);
			if (byBank.Count == 0)
			{
				if (row != null) oDbcontext.ConfigSet.Remove(row);
				return;
			}
			string json = JsonConvert.SerializeObject(byBank);
			if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_BANK_CLEARING, Code = vchCode, Value = json });
			else row.Value = json;
		}

		private List<UnreconciledEntryDTO> entries(IEnumerable<Tran2Entity> lines, Dictionary<int, DateTime> cleared)
		{
			var list = lines.ToList();
			var codes = list.Select(t => t.VchCode).Distinct().ToList();
			var headers = oDbcontext.Tran1Set.Where(t => codes.Contains(t.VchCode)).ToList().ToDictionary(t => t.VchCode);
			var accountLines = oDbcontext.Tran2Set.Where(t => t.RecType == VC.T2_ACC_DATA && codes.Contains(t.VchCode)).ToList();
			// The party of a bank line: the voucher's party, or (a single-entry voucher names the bank there) its first other account.
			int partyOf(Tran2Entity line, Tran1Entity h)
				=> h?.MasterCode1 != null && h.MasterCode1 != line.MasterCode1 ? h.MasterCode1.Value
					: accountLines.Where(o => o.VchCode == line.VchCode && o.MasterCode1 != line.MasterCode1).OrderBy(o => o.SrNo).Select(o => o.MasterCode1 ?? 0).FirstOrDefault();
			var partyCodes = list.Select(t => partyOf(t, headers.TryGetValue(t.VchCode, out var h) ? h : null)).Distinct().ToList();
			var names = oDbcontext.Master1Set.Where(m => partyCodes.Contains(m.Code)).ToList().ToDictionary(m => m.Code, m => m.Name);
			return list.Select(t =>
			{
				headers.TryGetValue(t.VchCode, out var h);
				string party = names.TryGetValue(partyOf(t, h), out var n) ? n : "";
				return new UnreconciledEntryDTO
				{
					VchId = t.VchCode, VchDate = t.Date, VchType = Controller.Services.BankRecoVoucherPoster.VchTypeApiName(t.VchType), VchTypeName = Controller.Helpers.CommonFnc.vchType2FullName(t.VchType),
					ReferenceNo = t.VchNo ?? h?.VchNo ?? "", Amount = t.Value1, PartyName = party, Narration = "",
					ClearingDate = cleared.TryGetValue(t.VchCode, out var cd) ? cd : default(DateTime)
				};
			}).ToList();
		}

		public List<UnreconciledEntryDTO> GetUnclearedBankEntries(int bankAccountCode)
		{
			var cleared = clearingDates(bankAccountCode);
			return entries(bankLines(bankAccountCode).Where(t => !cleared.ContainsKey(t.VchCode)), cleared);
		}

		public List<UnreconciledEntryDTO> GetClearedBankEntries(int bankAccountCode)
		{
			var cleared = clearingDates(bankAccountCode);
			return entries(bankLines(bankAccountCode).Where(t => cleared.ContainsKey(t.VchCode)), cleared);
		}

		public int ClearBankEntries(List<(long VchCode, DateTime ChqClearingDate)> entries, int bankAccountCode, out List<string> clearedDates)
			=> ClearBankEntries(entries, bankAccountCode, out clearedDates, out _);

		/// <summary>
		/// Sets the clearing date of each entry the bank account has (others are skipped); clearedDates
		/// gets the distinct dates set (dd-MM-yyyy), clearedVchCodes the vouchers cleared.
		/// </summary>
		public int ClearBankEntries(List<(long VchCode, DateTime ChqClearingDate)> entries, int bankAccountCode,
			out List<string> clearedDates, out List<long> clearedVchCodes)
		{
			clearedDates = new List<string>();
			clearedVchCodes = new List<long>();
			var existing = GetExistingVchCodes((entries ?? new List<(long, DateTime)>()).Select(e => e.VchCode), bankAccountCode);
			foreach (var e in entries ?? new List<(long, DateTime)>())
			{
				if (!existing.Contains(e.VchCode)) continue;
				setClearingDate((int)e.VchCode, bankAccountCode, e.ChqClearingDate);
				if (!clearedVchCodes.Contains(e.VchCode)) clearedVchCodes.Add(e.VchCode);
				string d = e.ChqClearingDate.ToString("dd-MM-yyyy");
				if (!clearedDates.Contains(d)) clearedDates.Add(d);
			}
			oDbcontext.SaveChanges();
			return clearedVchCodes.Count;
		}

		/// <summary>
		/// Sets (date given) or removes (null) one voucher's clearing date for the bank account, as the engine is handed
		/// it by the clearing-date dialog (FrmClrDate, F4 in the bank reconciliation register); false when the voucher has
		/// no entry of the account.
		/// </summary>
		public bool updateClearingDate(int vchCode, int bankAccountCode, DateTime? date)
		{
			if (date.HasValue) return ClearBankEntries(new List<(long, DateTime)> { (vchCode, date.Value) }, bankAccountCode, out _) > 0;
			UnclearBankEntries(new List<long> { vchCode }, bankAccountCode, out _);
			return true;
		}

		/// <summary>
		/// Removes the clearing date of the vouchers that have one; clearedDates gets the dates removed.
		/// </summary>
		public int UnclearBankEntries(List<long> vchCodes, int bankAccountCode, out List<string> clearedDates)
		{
			clearedDates = new List<string>();
			var cleared = clearingDates(bankAccountCode);
			int count = 0;
			foreach (long code in (vchCodes ?? new List<long>()).Distinct())
			{
				if (!cleared.TryGetValue((int)code, out DateTime d)) continue;
				setClearingDate((int)code, bankAccountCode, null);
				count++;
				string s = d.ToString("dd-MM-yyyy");
				if (!clearedDates.Contains(s)) clearedDates.Add(s);
			}
			oDbcontext.SaveChanges();
			return count;
		}

		/// <summary>
		/// The account number of the bank account's address row (CBANKACCOUNTNO); "" when none.
		/// </summary>
		public string GetBankAccountNumber(int bankAccountCode)
		{
			string key = bankAccountCode.ToString();
			return oDbcontext.MasterAddressInfoSet.Where(a => a.CMASTERID == key).OrderBy(a => a.ID).Select(a => a.CBANKACCOUNTNO).FirstOrDefault() ?? "";
		}

		public HashSet<long> GetExistingVchCodes(IEnumerable<long> vchCodes, int bankAccountCode)
		{
			var lines = new HashSet<long>(bankLines(bankAccountCode).Select(t => (long)t.VchCode));
			return new HashSet<long>((vchCodes ?? new long[0]).Where(lines.Contains));
		}

		public Dictionary<long, UnreconciledEntryDTO> GetCurrentBankEntries(IEnumerable<long> vchCodes, int bankAccountCode)
		{
			var wanted = new HashSet<long>(vchCodes ?? new long[0]);
			var result = new Dictionary<long, UnreconciledEntryDTO>();
			foreach (var e in entries(bankLines(bankAccountCode).Where(t => wanted.Contains(t.VchCode)), clearingDates(bankAccountCode)))
				if (!result.ContainsKey(e.VchId)) result[e.VchId] = e;
			return result;
		}
	}
}
