using Controller.DTOs;
using Controller.Interfaces;
using Controller.Misc.Queries;
using System.Data.Entity;
using JetEntityFrameworkProvider;
namespace Infrastructure.Repositories.EF
{
	public class BranchRepository : IBranchRepository
	{
		/// <summary>
		/// Not readonly and with no initializer, so this starts null, and lock on null throws
		/// ArgumentNullException.
		/// </summary>
		private object syncLock;
	}
}
