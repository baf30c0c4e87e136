using Controller.DTOs;
using Controller.Interfaces;
using Controller.Misc.Queries;
using System.Data.Entity;
namespace Infrastructure.Repositories.EF
{
	public class CCMastRepository : ICCMastRepository
	{
		/// <summary>
		/// Starts null with no initializer here, and lock on null throws ArgumentNullException.
		/// </summary>
		private object syncLock;
		/// <summary>
		/// Allows at most 3 attempts.
		/// </summary>
		private const int MaxAttempts = 3;
	}
}
