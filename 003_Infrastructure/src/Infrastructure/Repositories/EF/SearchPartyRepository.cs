using Controller.DTOs;
using Controller.Interfaces;
using Controller.Misc.Queries;
using JetEntityFrameworkProvider;
using System.Data.Entity;
namespace Infrastructure.Repositories.EF
{
	public class SearchPartyRepository : ISearchPartyRepository
	{
		/// <summary>
		/// Limits results to 10.
		/// </summary>
		private const int MaxResults = 10;
	}
}
