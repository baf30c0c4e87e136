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
		/// Starts null with no initializer, and lock on null throws ArgumentNullException.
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

		public List<SchemeMasterDTO> GetAllSchemeMasters()
			=> oDbcontext.Master1Set.Where(m => m.MasterType == schemeType).OrderBy(m => m.Name).ToList().Select(toDTO).ToList();

		/// <summary>
		/// Schemes given on the whole voucher stand as their own lines of the voucher in Tran2
		/// (the scheme in MasterCode1); schemes given on an item line are tagged in the line's
		/// MasterCode2.
		/// </summary>
		public List<long> GetVchSchemeCodes(int vchCode) => schemeCodesOfVoucher("MasterCode1", vchCode);

		public List<long> GetItemSchemeCodes(int vchCode) => schemeCodesOfVoucher("MasterCode2", vchCode);

		private List<long> schemeCodesOfVoucher(string column, int vchCode)
		{
			string sql = "SELECT DISTINCT Tran2." + column + " FROM Tran2 INNER JOIN Master1 ON Tran2." + column + " = Master1.Code"
				+ " WHERE Tran2.VchCode = " + DBGateway.Param(0) + " AND Master1.MasterType = " + DBGateway.Param(1);
			return DBGateway.SqlList<int>(oDbcontext, sql, vchCode, (int)schemeType).Select(c => (long)c).ToList();
		}

		public SchemeMasterDTO GetSchemeMastDataByCode(long schemeCode)
		{
			var master = ShortMasterStore.FindByCode(oDbcontext, schemeType, schemeCode);
			return master == null ? null : toDTO(master);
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
