using Controller.DTOs;
using Controller.DTOs.DataTables;
using Controller.Interfaces;
using Controller.Misc;
using Controller.Misc.Queries;
using Newtonsoft.Json;
using System.Data.Entity;
using System.Linq.Expressions;
namespace Infrastructure.Repositories.EF
{
	public class DataSyncQueueRepository : IDataSyncQueueRepository
	{
		/// <summary>
		/// Static readonly fixes only the array references; their elements can still be
		/// overwritten.
		/// </summary>
		private static readonly short[] pendingStatuses;
		private static readonly short[] completedStatuses;
	}
}
