using System.Runtime.CompilerServices;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Misc.Queries;
using Domain;
using JetEntityFrameworkProvider;
using Newtonsoft.Json;
namespace Infrastructure.Repositories.EF
{
	public class AILogInfoRepository : IAILogInfoRepository
	{
		/// <summary>
		/// Capped at 200 records; as a const, the value is fixed into any code that uses it at
		/// compile time.
		/// </summary>
		private const int MaxRecords = 200;
	}
}
