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
		/// <summary>
		/// Allows at most 3 attempts.
		/// </summary>
		private const int MaxAttempts = 3;

		private readonly Infrastructure.Database.DatabaseContext.IMasterDbContext oDbcontext;

		public CCMastRepository(Infrastructure.Database.DatabaseContext.IMasterDbContext dbContext)
		{
			oDbcontext = dbContext;
			syncLock = new object();
		}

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
	}
}
