using System.Data.Entity;
using Domain;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Misc.Queries;
namespace Infrastructure.Repositories.EF
{
	public class SchemeMastRepository : ISchemeMastRepository
	{
		/// <summary>
		/// Starts null with no initializer, and lock on null throws ArgumentNullException.
		/// </summary>
		private object syncLock;
	}
}
