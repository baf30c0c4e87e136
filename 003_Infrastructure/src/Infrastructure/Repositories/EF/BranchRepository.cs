using System;
using System.Collections.Generic;
using System.Linq;
using Domain.Entities;
using Infrastructure.Repositories.EF.Helpers;
using Controller.DTOs;
using Controller.Interfaces;
using System.Data.Entity;
using JetEntityFrameworkProvider;
namespace Infrastructure.Repositories.EF
{
	public class BranchRepository : IBranchRepository
	{
		/// <summary>
		/// Not readonly and with no initializer; the constructor sets it, since lock on null throws
		/// ArgumentNullException.
		/// </summary>
		private object syncLock;

		private readonly Infrastructure.Database.DatabaseContext.IMasterDbContext oDbcontext;

		public BranchRepository(Infrastructure.Database.DatabaseContext.IMasterDbContext dbContext)
		{
			oDbcontext = dbContext;
			syncLock = new object();
		}

		private static short branchType => Controller.Constants.MasterConstants.BRANCH_MAST;

		/// <summary>
		/// The whole branch (the BranchDTO its screen fills, handed under "Branch" in the record's JSON),
		/// kept as a Config row: Code = the branch code, Value = its JSON.
		/// </summary>
		public const short RECTYPE_BRANCH_DTO = 198;

		/// <summary>
		/// items is the JSON of the new branch's Master1Entity record, with the whole branch under "Branch".
		/// </summary>
		public bool createBranch(string items, ref string msg)
		{
			lock (syncLock)
			{
				var record = string.IsNullOrWhiteSpace(items) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<Master1Entity>(items);
				var branch = ShortMasterStore.Create(oDbcontext, branchType, record?.Name, ref msg, m => ShortMasterStore.ApplyJson(m, items));
				if (branch != null) keepDetails(branch.Code, items);
				return branch != null;
			}
		}

		/// <summary>
		/// Keeps the "Branch" part of the record's JSON, when it has one, in the branch's Config row.
		/// </summary>
		private void keepDetails(int code, string json)
		{
			var details = Newtonsoft.Json.Linq.JObject.Parse(json)["Branch"];
			if (details == null || details.Type == Newtonsoft.Json.Linq.JTokenType.Null) return;
			var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_BRANCH_DTO && c.Code == code);
			if (row == null) oDbcontext.ConfigSet.Add(row = new ConfigEntity { RecType = RECTYPE_BRANCH_DTO, Code = code });
			row.Value = details.ToString(Newtonsoft.Json.Formatting.None);
			oDbcontext.SaveChanges();
		}

		/// <summary>
		/// filldata is the JSON of the branch's record (found by Code, else Name); fieldnames names
		/// the columns to take from it.
		/// </summary>
		public bool modifyBranch(string filldata, string fieldnames, ref string msg)
		{
			lock (syncLock)
			{
				if (string.IsNullOrWhiteSpace(filldata))
				{
					msg = "No branch data.";
					return false;
				}
				var record = Newtonsoft.Json.JsonConvert.DeserializeObject<Master1Entity>(filldata);
				var branch = ShortMasterStore.FindByCode(oDbcontext, branchType, record.Code) ?? ShortMasterStore.FindByName(oDbcontext, branchType, record.Name);
				if (branch == null)
				{
					msg = "Branch not found.";
					return false;
				}
				string newName = ShortMasterStore.NameAfterApply(branch, filldata, fieldnames);
				bool clash = ShortMasterStore.NameUsedByOther(oDbcontext, branchType, newName, branch.Code);
				if (string.IsNullOrWhiteSpace(newName) || clash)
				{
					msg = string.IsNullOrWhiteSpace(newName) ? "Name cannot be blank." : "'" + newName + "' already exists.";
					return false;
				}
				ShortMasterStore.ApplyJson(branch, filldata, fieldnames);
				if (record.AddressInfo != null) applyAddress(branch.Code, record.AddressInfo);
				branch.ModifiedOn = DateTime.Now;
				Help1Store.Keep(oDbcontext, branch);
				oDbcontext.SaveChanges();
				keepDetails(branch.Code, filldata);
				return true;
			}
		}

		/// <summary>
		/// A branch's address, phone, e-mail and tax numbers are kept in its MasterAddressInfo row
		/// (CMASTERID = the branch code as text); the columns the given row sets are taken.
		/// </summary>
		private void applyAddress(int code, MasterAddressInfoEntity given)
		{
			string key = code.ToString();
			var row = oDbcontext.MasterAddressInfoSet.Where(a => a.CMASTERID == key).OrderBy(a => a.ID).FirstOrDefault();
			if (row == null)
			{
				int id = (oDbcontext.MasterAddressInfoSet.Select(a => (int?)a.ID).Max() ?? 0) + 1;
				row = new MasterAddressInfoEntity { ID = id, CMASTERID = key, CMASTERTYPE = branchType.ToString() };
				oDbcontext.MasterAddressInfoSet.Add(row);
			}
			foreach (var prop in typeof(MasterAddressInfoEntity).GetProperties())
			{
				if (!prop.CanRead || !prop.CanWrite || prop.Name == nameof(MasterAddressInfoEntity.ID) || prop.Name == nameof(MasterAddressInfoEntity.CMASTERID)) continue;
				if (prop.PropertyType == typeof(Master1Entity)) continue;
				object value = prop.GetValue(given);
				if (value != null) prop.SetValue(row, value);
			}
		}

		/// <summary>
		/// The branch's Master1 record as JSON, with its address row in AddressInfo and the whole branch
		/// kept with it under "Branch".
		/// </summary>
		public string getBranchByName(string strName)
		{
			lock (syncLock)
			{
				var branch = ShortMasterStore.FindByName(oDbcontext, branchType, strName);
				if (branch == null) return null;
				string key = branch.Code.ToString();
				branch.AddressInfo = oDbcontext.MasterAddressInfoSet.Where(a => a.CMASTERID == key).OrderBy(a => a.ID).FirstOrDefault();
				var json = Newtonsoft.Json.Linq.JObject.Parse(ShortMasterStore.ToJson(branch));
				string details = oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_BRANCH_DTO && c.Code == branch.Code).Select(c => c.Value).FirstOrDefault();
				if (!string.IsNullOrEmpty(details)) json["Branch"] = Newtonsoft.Json.Linq.JToken.Parse(details);
				return json.ToString(Newtonsoft.Json.Formatting.None);
			}
		}

		public bool checkIfBranchExists(string strName)
		{
			lock (syncLock)
				return ShortMasterStore.FindByName(oDbcontext, branchType, strName) != null;
		}

		public List<Master1Entity> getBranchList()
		{
			lock (syncLock)
				return oDbcontext.Master1Set.Where(m => m.MasterType == branchType).OrderBy(m => m.Name).ToList();
		}

		public bool deleteBranch(long lngBranchCode)
		{
			lock (syncLock)
			{
				var branch = ShortMasterStore.FindByCode(oDbcontext, branchType, lngBranchCode);
				if (branch == null) return false;
				oDbcontext.Master1Set.Remove(branch);
				Help1Store.Drop(oDbcontext, branch.Code);
				oDbcontext.SaveChanges();
				return true;
			}
		}

		/// <summary>
		/// The branch branchName (the branch master's screen hands its name) may take newAlias unless
		/// another branch already has it as its alias; errorMessage then says so.
		/// </summary>
		public bool validBranchAlias(string branchName, string newAlias, ref string errorMessage)
		{
			lock (syncLock)
			{
				string alias = (newAlias ?? string.Empty).Trim();
				var self = ShortMasterStore.FindByName(oDbcontext, branchType, branchName);
				string key = alias.ToUpperInvariant();
				if (oDbcontext.Master1Set.Where(m => m.MasterType == branchType).ToList().Any(m => m != self && (m.Alias ?? string.Empty).Trim().ToUpperInvariant() == key))
				{
					errorMessage = "Alias '" + alias + "' already exists.";
					return false;
				}
				return true;
			}
		}
	}
}
