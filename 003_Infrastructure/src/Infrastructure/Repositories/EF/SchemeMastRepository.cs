/*
 * Creates, renames and reads scheme masters (SCHEME_MAST) through ShortMasterStore, keeping each
 * scheme's whole SchemeMasterDTO as JSON in a Config row keyed by its master code.
 * saveSchemeMastDTO writes that row, and withStoredDto reads it back under the master's own
 * fields. Plain renames through modifySchemeMast leave the row as it was. The scheme codes a
 * voucher uses are listed by a raw SQL join of Tran2 to Master1.
 */
using System.Data.Entity;
using Domain;
using Controller.DTOs;
using Controller.Interfaces;
using System.Collections.Generic;
using System.Linq;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.DBContext;
using Infrastructure.Repositories.EF.Helpers;
namespace Infrastructure.Repositories.EF
{
	public class SchemeMastRepository : ISchemeMastRepository
	{
		/// <summary>
		/// Set in the constructor. The create, rename and DTO save paths lock on it; the readers do
		/// not.
		/// </summary>
		private object syncLock;

		private readonly IMasterDbContext oDbcontext;

		public SchemeMastRepository(IMasterDbContext dbContext)
		{
			oDbcontext = dbContext;
			syncLock = new object();
		}

		private static short schemeType => Controller.Constants.MasterConstants.SCHEME_MAST;

		public bool createSchemeMast(string schemeName, ref string errorMessage)
		{
			lock (syncLock)
				return ShortMasterStore.Create(oDbcontext, schemeType, schemeName, ref errorMessage) != null;
		}

		public bool modifySchemeMast(string oldName, string newName, ref string errorMessage)
		{
			lock (syncLock)
				return ShortMasterStore.Rename(oDbcontext, schemeType, oldName, newName, ref errorMessage) != null;
		}

		/// <summary>
		/// The JSON of the scheme's Master1Entity record, or null when no scheme has the name.
		/// </summary>
		public string getSchemeMastByName(string schemeName)
			=> ShortMasterStore.ToJson(ShortMasterStore.FindByName(oDbcontext, schemeType, schemeName));

		/// <summary>
		/// Only the four master fields are filled here; the stored DTO rows are not read for the
		/// list.
		/// </summary>
		public List<SchemeMasterDTO> GetAllSchemeMasters()
			=> oDbcontext.Master1Set.Where(m => m.MasterType == schemeType).OrderBy(m => m.Name).ToList().Select(toDTO).ToList();

		/// <summary>
		/// Schemes given on the whole voucher stand as their own lines of the voucher in Tran2
		/// (the scheme in MasterCode1); schemes given on an item line are tagged in the line's
		/// MasterCode2.
		/// </summary>
		public List<long> GetVchSchemeCodes(int vchCode) => schemeCodesOfVoucher("MasterCode1", vchCode);

		public List<long> GetItemSchemeCodes(int vchCode) => schemeCodesOfVoucher("MasterCode2", vchCode);

		/// <summary>
		/// column is spliced into the SQL text, so callers pass only a fixed column name; the
		/// voucher code and scheme type go in as DBGateway parameters. The join keeps only codes
		/// that belong to scheme masters, and DISTINCT returns each code once: two lines tagged
		/// with scheme 12 give a single 12.
		/// </summary>
		private List<long> schemeCodesOfVoucher(string column, int vchCode)
		{
			string sql = "SELECT DISTINCT Tran2." + column + " FROM Tran2 INNER JOIN Master1 ON Tran2." + column + " = Master1.Code"
				+ " WHERE Tran2.VchCode = " + DBGateway.Param(0) + " AND Master1.MasterType = " + DBGateway.Param(1);
			return DBGateway.SqlList<int>(oDbcontext, sql, vchCode, (int)schemeType).Select(c => (long)c).ToList();
		}

		public SchemeMasterDTO GetSchemeMastDataByCode(long schemeCode)
			=> withStoredDto(ShortMasterStore.FindByCode(oDbcontext, schemeType, schemeCode));

		/// <summary>
		/// Config RecType of a scheme's whole SchemeMasterDTO (Code = the scheme's master code).
		/// </summary>
		public const short RECTYPE_SCHEME_DTO = 169;

		public SchemeMasterDTO getSchemeMastDTOByName(string name)
			=> withStoredDto(ShortMasterStore.FindByName(oDbcontext, schemeType, name));

		/// <summary>The scheme's stored SchemeMasterDTO (Config 169) under the master's code and names; null without a master.</summary>
		private SchemeMasterDTO withStoredDto(Master1Entity m)
		{
			if (m == null) return null;
			string json = oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_SCHEME_DTO && c.Code == m.Code).Select(c => c.Value).FirstOrDefault();
			// A scheme saved without the DTO form has no row and starts from an empty DTO. The
			// master's code and names then overwrite whatever the JSON held.
			var dto = (string.IsNullOrEmpty(json) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<SchemeMasterDTO>(json)) ?? new SchemeMasterDTO();
			dto.tmpCode = m.Code;
			dto.Name = m.Name;
			dto.Alias = m.Alias;
			dto.PrintName = m.PrintName;
			return dto;
		}

		public bool saveSchemeMastDTO(SchemeMasterDTO dto, string oldName, ref string errorMessage)
		{
			// Checked before the lock is taken; a blank name is refused for both create and
			// rename.
			if (dto == null || string.IsNullOrWhiteSpace(dto.Name))
			{
				errorMessage = "Name cannot be blank.";
				return false;
			}
			lock (syncLock)
			{
				Master1Entity m;
				if (string.IsNullOrWhiteSpace(oldName))
				{
					m = ShortMasterStore.Create(oDbcontext, schemeType, dto.Name, ref errorMessage);
					if (m == null) return false;
				}
				else
				{
					m = ShortMasterStore.FindByName(oDbcontext, schemeType, oldName);
					if (m == null)
					{
						errorMessage = "'" + oldName.Trim() + "' not found.";
						return false;
					}
					// The master's own code is left out of the clash check, so resaving under the
					// same name passes.
					if (ShortMasterStore.NameUsedByOther(oDbcontext, schemeType, dto.Name, m.Code))
					{
						errorMessage = "'" + dto.Name.Trim() + "' already exists.";
						return false;
					}
					m.Name = dto.Name.Trim();
				}
				m.Alias = string.IsNullOrWhiteSpace(dto.Alias) ? null : dto.Alias.Trim();
				m.PrintName = string.IsNullOrWhiteSpace(dto.PrintName) ? m.Name : dto.PrintName.Trim();
				Help1Store.Keep(oDbcontext, m);
				// Set before serializing so the stored JSON carries the code; the caller's dto
				// also gets the code back.
				dto.tmpCode = m.Code;
				string json = Newtonsoft.Json.JsonConvert.SerializeObject(dto);
				var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_SCHEME_DTO && c.Code == m.Code);
				if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_SCHEME_DTO, Code = m.Code, Value = json });
				else row.Value = json;
				oDbcontext.SaveChanges();
				return true;
			}
		}

		private static SchemeMasterDTO toDTO(Master1Entity m) => new SchemeMasterDTO
		{
			tmpCode = m.Code,
			Name = m.Name,
			Alias = m.Alias,
			PrintName = m.PrintName
		};
	}
}
