using System;
using Domain.Users.Core;

namespace Domain.Users.Policies
{
	/// <summary>Report rights by report id.</summary>
	public static class ReportPolicy
	{
		/// <summary>
		/// A super user (or a company without users) may print any report; any other user only the
		/// reports stored with the print right.
		/// </summary>
		public static Func<bool> canPrint(int reportId)
		{
			return () =>
			{
				if (UserPolicy.hasAllRights())
				{
					return true;
				}
				var reports = UserSession.userContext?.reports?.reports;
				return reports != null && reports.TryGetValue(reportId, out var p) && p.canPrint;
			};
		}
	}
}
