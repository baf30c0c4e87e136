using Controller.Interfaces;
using Controller.Misc.Queries;
namespace Infrastructure.Repositories.EF
{
	public class BranchSyncRepository : IBranchSyncRepository
	{
		/// <summary>
		/// Both constants are short; HoursPerDay * DaysPerWeek is evaluated as int, giving 24 * 7 =
		/// 168.
		/// </summary>
		private const short HoursPerDay = 24;
		private const short DaysPerWeek = 7;
	}
}
