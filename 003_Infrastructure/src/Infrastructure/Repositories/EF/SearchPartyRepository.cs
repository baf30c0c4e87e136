using Controller.DTOs;
using Controller.Interfaces;
using JetEntityFrameworkProvider;
using System.Data.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
namespace Infrastructure.Repositories.EF
{
	public class SearchPartyRepository : ISearchPartyRepository
	{
		/// <summary>
		/// Limits results to 10.
		/// </summary>
		private const int MaxResults = 10;

		private readonly IMasterDbContext oDbcontext;

		public SearchPartyRepository(IMasterDbContext dbContext)
		{
			oDbcontext = dbContext;
		}

		/// <summary>
		/// The party search screen passes (mobile no., name or alias, e-mail, search in the party
		/// masters, search in billing details, show all). Accounts whose address row (CHP mobile,
		/// CPHONE1 phone, CEMAILADDRESS e-mail) and name/alias contain every given text are listed,
		/// at most MaxResults unless the last flag asks for all; ShowAll tells that more were found.
		/// In billing details, the vouchers' BillingDet rows whose party name, mobile and e-mail contain
		/// the texts are listed after the masters, each with its voucher (Code = the voucher's code).
		/// </summary>
		public SearchPartyResponseDTO searchMobileNoAndParty(string EmailOrMobileNo, string GstinNo, string PAN,
			bool shouldItMatchEmail, bool shouldItMatchMobile, bool shouldItmatchGstinNo)
		{
			string mobile = (EmailOrMobileNo ?? "").Trim(), name = (GstinNo ?? "").Trim(), email = (PAN ?? "").Trim();
			bool showAll = shouldItmatchGstinNo;
			var found = new List<SearchPartyResultDTO>();
			if (shouldItMatchEmail)
			{
				short accType = Controller.Constants.MasterConstants.ACC_MAST;
				var accounts = oDbcontext.Master1Set.Where(m => m.MasterType == accType).OrderBy(m => m.Name).ToList();
				var addresses = oDbcontext.MasterAddressInfoSet.ToList()
					.GroupBy(a => a.CMASTERID ?? "").ToDictionary(g => g.Key, g => g.OrderBy(a => a.ID).First());
				foreach (var acc in accounts)
				{
					addresses.TryGetValue(acc.Code.ToString(), out var adr);
					if (name.Length > 0 && !contains(acc.Name, name) && !contains(acc.Alias, name)) continue;
					if (mobile.Length > 0 && !contains(adr?.CHP, mobile) && !contains(adr?.CPHONE1, mobile)) continue;
					if (email.Length > 0 && !contains(adr?.CEMAILADDRESS, email)) continue;
					found.Add(new SearchPartyResultDTO
					{
						Code = acc.Code,
						MasterType = acc.MasterType,
						Name = acc.Name,
						MobileNo = string.IsNullOrWhiteSpace(adr?.CHP) ? adr?.CPHONE1 ?? "" : adr.CHP,
						Email = adr?.CEMAILADDRESS ?? "",
						Address1 = adr?.CADDRESS1 ?? "",
						Address2 = adr?.CADDRESS2 ?? "",
						Address3 = adr?.CADDRESS3 ?? "",
						Address4 = adr?.CADDRESS4 ?? "",
						Address5 = adr?.CCITYNAME ?? "",
						ITPan = adr?.CTXREGCODE != null && adr.CTXREGCODE.Length >= 12 ? adr.CTXREGCODE.Substring(2, 10) : "",
						GstOrTin = string.IsNullOrWhiteSpace(adr?.CTXREGCODE) ? adr?.CTAXID ?? "" : adr.CTXREGCODE,
						Cst = "",
						Aadhaar = adr?.COTHER1 ?? "",
						IsBilling = false,
						FoundInTag = "Party Master"
					});
				}
			}
			if (shouldItMatchMobile)
			{
				var billed = oDbcontext.BillingDetSet.ToList().Where(b => (name.Length == 0 || contains(b.PartyName, name))
					&& (mobile.Length == 0 || contains(b.MobileNo, mobile)) && (email.Length == 0 || contains(b.Email, email))).ToList();
				var codes = billed.Select(b => b.VchCode).ToList();
				var vouchers = oDbcontext.Tran1Set.Where(t => codes.Contains(t.VchCode)).ToList().ToDictionary(t => t.VchCode);
				foreach (var b in billed.Where(b => vouchers.ContainsKey(b.VchCode)).OrderBy(b => b.PartyName).ThenBy(b => vouchers[b.VchCode].Date))
					found.Add(new SearchPartyResultDTO
					{
						Code = b.VchCode,
						Name = b.PartyName ?? "",
						MobileNo = b.MobileNo ?? "",
						Email = b.Email ?? "",
						Address1 = b.Address1 ?? "",
						Address2 = b.Address2 ?? "",
						Address3 = b.Address3 ?? "",
						Address4 = b.Address4 ?? "",
						Address5 = "",
						ITPan = b.ITPAN ?? "",
						GstOrTin = b.GSTNo ?? "",
						Cst = b.CSTNo ?? "",
						Aadhaar = b.AdharNo ?? "",
						VchType = vouchers[b.VchCode].VchType ?? 0,
						VchNo = vouchers[b.VchCode].VchNo ?? "",
						VchDate = vouchers[b.VchCode].Date ?? DateTime.MinValue,
						IsBilling = true,
						FoundInTag = "Billing Details"
					});
			}
			bool more = !showAll && found.Count > MaxResults;
			return new SearchPartyResponseDTO { Rows = more ? found.Take(MaxResults).ToList() : found, ShowAll = more };
		}

		private static bool contains(string value, string part)
			=> (value ?? "").IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;

		/// <summary>
		/// The vouchers of party accCode (Tran1 MasterCode1), oldest first, with their sale/purchase
		/// amount and bill amount. The screen passes the row's master type (FromDate), the search field and the
		/// row's name, mobile and e-mail (Narration, chqDet, itmNarr): a row found in billing details (master
		/// type 0) gives the vouchers whose billing details carry that name, mobile and e-mail.
		/// </summary>
		public List<SearchPartyTranDTO> getAllTran(long accCode, int FromDate, int ToDate,
			int txnType, string Narration, string chqDet, string itmNarr, bool fromDespatchRegister)
		{
			int code = (int)accCode;
			bool same(string a, string b) => string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
			var billed = new HashSet<int>(FromDate != 0 ? new List<int>() : oDbcontext.BillingDetSet.ToList()
				.Where(b => same(b.PartyName, Narration) && same(b.MobileNo, chqDet) && same(b.Email, itmNarr)).Select(b => b.VchCode).ToList());
			var vouchers = FromDate != 0 ? oDbcontext.Tran1Set.Where(t => t.MasterCode1 == code).ToList()
				: oDbcontext.Tran1Set.ToList().Where(t => billed.Contains(t.VchCode)).ToList();
			return vouchers
				.OrderBy(t => t.Date ?? DateTime.MinValue).ThenBy(t => t.VchCode)
				.Select(t => new SearchPartyTranDTO
				{
					VchCode = t.VchCode,
					VchType = t.VchType ?? 0,
					VchNo = t.VchNo ?? "",
					VchDate = t.Date ?? DateTime.MinValue,
					YearFlag = 0,
					SalePurcAmt = t.VchSalePurcAmt,
					BillAmt = t.VchAmtBaseCur ?? 0
				}).ToList();
		}
	}
}
