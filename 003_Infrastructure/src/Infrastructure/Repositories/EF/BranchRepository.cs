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
		/// items is the JSON of the new branch's Master1Entity record.
		/// </summary>
		public bool createBranch(string items, ref string msg)
		{
			lock (syncLock)
			{
				var record = string.IsNullOrWhiteSpace(items) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<Master1Entity>(items);
				return ShortMasterStore.Create(oDbcontext, branchType, record?.Name, ref msg, m => ShortMasterStore.ApplyJson(m, items)) != null;
			}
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
				oDbcontext.SaveChanges();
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
		/// The branch's Master1 record as JSON, with its address row in AddressInfo.
		/// </summary>
		public string getBranchByName(string strName)
		{
			lock (syncLock)
			{
				var branch = ShortMasterStore.FindByName(oDbcontext, branchType, strName);
				if (branch == null) return null;
				string key = branch.Code.ToString();
				branch.AddressInfo = oDbcontext.MasterAddressInfoSet.Where(a => a.CMASTERID == key).OrderBy(a => a.ID).FirstOrDefault();
				return ShortMasterStore.ToJson(branch);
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
				oDbcontext.SaveChanges();
				return true;
			}
		}

		/// <summary>
		/// newAlias must follow aliasFormat, where each '#' stands for a digit and every other
		/// character for itself, and must not be another branch's alias; aliasNo gets its digits.
		/// </summary>
		public bool validBranchAlias(string aliasFormat, string newAlias, ref string aliasNo)
		{
			lock (syncLock)
			{
				string format = (aliasFormat ?? string.Empty).Trim();
				string alias = (newAlias ?? string.Empty).Trim();
				if (alias.Length == 0 || alias.Length != format.Length) return false;
				var digits = new System.Text.StringBuilder();
				for (int i = 0; i < format.Length; i++)
				{
					if (format[i] == '#')
					{
						if (!char.IsDigit(alias[i])) return false;
						digits.Append(alias[i]);
					}
					else if (char.ToUpperInvariant(format[i]) != char.ToUpperInvariant(alias[i])) return false;
				}
				string key = alias.ToUpperInvariant();
				if (oDbcontext.Master1Set.Where(m => m.MasterType == branchType).ToList().Any(m => (m.Alias ?? string.Empty).Trim().ToUpperInvariant() == key))
					return false;
				aliasNo = digits.ToString();
				return true;
			}
		}
	}
}
