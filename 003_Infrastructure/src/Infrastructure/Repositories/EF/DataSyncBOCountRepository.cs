/*
 * Declares, inside a partial class, three private nested classes that hold only private fields: a
 * table name with count, branch and type; a branch and table name; and a branch, status, optional
 * last sync date and table name.
 */
using System;
using Controller.DTOs;
using Controller.Interfaces;
using Domain;
using System.Data.Entity;
namespace Infrastructure.Repositories.EF
{
	public partial class DataSyncBOCountRepository : IDataSyncBOCountRepository
	{
		private class BoCountItem
		{
			private string tableName;
			private int count;
			private int branchId;
			private short type;
		}
		private class BoCountKey
		{
			private int branchId;
			private string tableName;
		}
		private class BoCountSnapshot
		{
			private int branchId;
			private short status;
			private Nullable<DateTime> lastSyncDate;
			private string tableName;
		}
	}
}
