/*
 * Creates, renames and reads cost-centre masters through ShortMasterStore, using the master type
 * the caller gives and CC_MAST when it is 0. Each master's opening balance is kept in a Folio1 row
 * and its whole CCMastDTO as JSON in a Config row, both keyed by the master code. modifyCCMaster
 * is the single write path for the DTO form and getCCMasterDTOByName is its reader. Every public
 * method takes syncLock before touching the context, so calls on one repository run one at a time.
 */
using System;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using System.Data.Entity;
using Infrastructure.Repositories.EF.Helpers;

namespace Infrastructure.Repositories.EF
{
	public class CCMastRepository : ICCMastRepository
	{
		/// <summary>
		/// Has no initializer here; the constructor sets it, since lock on null throws ArgumentNullException.
		/// </summary>
		private object syncLock;
		private const int MaxAttempts = 3;

		private readonly Infrastructure.Database.DatabaseContext.IMasterDbContext oDbcontext;

		public CCMastRepository(Infrastructure.Database.DatabaseContext.IMasterDbContext dbContext)
		{
			oDbcontext = dbContext;
			syncLock = new object();
		}

		/// <summary>
		/// Returns true when ShortMasterStore.Create hands back the new record; the reason for a
		/// refusal comes back in message.
		/// </summary>
		public bool saveCCMaster(short ccMastCode, string costCategoryName, ref string message)
		{
			lock (syncLock)
				return ShortMasterStore.Create(oDbcontext, ccMastCode, costCategoryName, ref message) != null;
		}

		/// <summary>
		/// Renames currCostCategoryName to costCategoryName.
		/// </summary>
		public bool modifyCCMaster(short ccMastCode, string costCategoryName, string currCostCategoryName, ref string message)
		{
			lock (syncLock)
				return ShortMasterStore.Rename(oDbcontext, ccMastCode, currCostCategoryName, costCategoryName, ref message) != null;
		}

		public string getCCMasterByName(short ccMastCode, string costCategoryName)
		{
			lock (syncLock)
				return ShortMasterStore.ToJson(ShortMasterStore.FindByName(oDbcontext, ccMastCode, costCategoryName));
		}

		/// <summary>
		/// Opening balance of the cost centre: Amount1 of its Folio1 row (Number is the master code);
		/// null when it has none.
		/// </summary>
		public double? getCCOpBalFromFolio1(int intCACode)
		{
			lock (syncLock)
				return oDbcontext.Folio1Set.Where(f => f.Number == intCACode).Select(f => f.Amount1).FirstOrDefault();
		}

		/// <summary>
		/// Config RecType of the whole CCMastDTO of a cost centre (Code = its master code).
		/// </summary>
		public const short RECTYPE_CC_DTO = 152;

		/// <summary>
		/// Passes no old name, so this always takes the create path. A MasterType of 0 later falls
		/// back to CC_MAST.
		/// </summary>
		public bool saveCCMaster(CCMastDTO dto, ref string message) => modifyCCMaster(dto?.MasterType ?? 0, null, dto, ref message);

		/// <summary>
		/// oldName blank: creates dto.Name (refused when blank or used); else updates the master named
		/// oldName (a rename refused when another master of the type has the new name).
		/// </summary>
		public bool modifyCCMaster(short masterType, string oldName, CCMastDTO dto, ref string message)
		{
			if (dto == null || string.IsNullOrWhiteSpace(dto.Name))
			{
				message = "Name cannot be blank.";
				return false;
			}
			short type = masterType != 0 ? masterType : Controller.Constants.MasterConstants.CC_MAST;
			lock (syncLock)
			{
				// Stays null when no group is named, so saving then clears any parent the master
				// had.
				int? parent = null;
				if (!string.IsNullOrWhiteSpace(dto.ParentGroup))
				{
					var grp = ShortMasterStore.FindByName(oDbcontext, Controller.Constants.MasterConstants.CCGRP_MAST, dto.ParentGroup);
					if (grp == null)
					{
						message = "Group '" + dto.ParentGroup.Trim() + "' not found.";
						return false;
					}
					parent = grp.Code;
				}
				Domain.Entities.Master1Entity m;
				if (string.IsNullOrWhiteSpace(oldName))
				{
					m = ShortMasterStore.Create(oDbcontext, type, dto.Name, ref message);
					if (m == null) return false;
				}
				else
				{
					m = ShortMasterStore.FindByName(oDbcontext, type, oldName);
					if (m == null)
					{
						message = "'" + oldName.Trim() + "' not found.";
						return false;
					}
					// The clash check leaves out the master's own code, so saving under its
					// current name is not refused.
					if (ShortMasterStore.NameUsedByOther(oDbcontext, type, dto.Name, m.Code))
					{
						message = "'" + dto.Name.Trim() + "' already exists.";
						return false;
					}
					m.Name = dto.Name.Trim();
				}
				m.Alias = string.IsNullOrWhiteSpace(dto.Alias) ? null : dto.Alias.Trim();
				// A blank alias is stored as null, and a blank print name falls back to the
				// trimmed name.
				m.PrintName = string.IsNullOrWhiteSpace(dto.PrintName) ? m.Name : dto.PrintName.Trim();
				m.ParentGroupCode = parent;
				Help1Store.Keep(oDbcontext, m);
				// Opening-balance upsert. Folio1 Number is the master code, which is what
				// getCCOpBalFromFolio1 and getCCMasterDTOByName look up.
				var folio = oDbcontext.Folio1Set.FirstOrDefault(f => f.Number == m.Code);
				if (folio == null) oDbcontext.Folio1Set.Add(new Domain.Entities.Folio1Entity { Number = m.Code, Amount1 = dto.OPBal });
				else folio.Amount1 = dto.OPBal;
				// Set before serializing so the stored JSON carries the code; the caller's dto
				// also gets the code back.
				dto.Code = m.Code;
				string json = Newtonsoft.Json.JsonConvert.SerializeObject(dto);
				var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_CC_DTO && c.Code == m.Code);
				if (row == null) oDbcontext.ConfigSet.Add(new Domain.Entities.ConfigEntity { RecType = RECTYPE_CC_DTO, Code = m.Code, Value = json });
				else row.Value = json;
				oDbcontext.SaveChanges();
				return true;
			}
		}

		public CCMastDTO getCCMasterDTOByName(short masterType, string name)
		{
			short type = masterType != 0 ? masterType : Controller.Constants.MasterConstants.CC_MAST;
			lock (syncLock)
			{
				var m = ShortMasterStore.FindByName(oDbcontext, type, name);
				if (m == null) return null;
				string json = oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_CC_DTO && c.Code == m.Code).Select(c => c.Value).FirstOrDefault();
				// The stored DTO is the base, and the master's own fields then overwrite it. A
				// master renamed through the string overload therefore reads with its current
				// name: stored Name "Old" with master Name "New" gives "New".
				var dto = (string.IsNullOrEmpty(json) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<CCMastDTO>(json)) ?? new CCMastDTO();
				dto.Code = m.Code;
				dto.Name = m.Name;
				dto.Alias = m.Alias;
				dto.PrintName = m.PrintName;
				dto.MasterType = m.MasterType;
				// The parent code is turned back into the group's name. OPBal reads 0 when the
				// master has no Folio1 row.
				dto.ParentGroup = m.ParentGroupCode.HasValue ? oDbcontext.Master1Set.Where(g => g.Code == m.ParentGroupCode.Value).Select(g => g.Name).FirstOrDefault() : null;
				dto.OPBal = oDbcontext.Folio1Set.Where(f => f.Number == m.Code).Select(f => f.Amount1).FirstOrDefault() ?? 0;
				return dto;
			}
		}
	}
}
