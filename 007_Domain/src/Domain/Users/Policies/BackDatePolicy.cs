using System;
using Domain.Users.Core;
using Domain.Users.UserPermissions;

namespace Domain.Users.Policies
{
	/// <summary>Whether the user may date a voucher before the reference date.</summary>
	public static class BackDatePolicy
	{
		/// <summary>
		/// Item1 tells whether the voucher may carry <paramref name="vchDate"/>; Item2 gives the reason
		/// when a day limit refuses it (empty otherwise, and callers then show their own message).
		/// The reference date is the system date or the last voucher's date, as the rule says. A rule
		/// stored for the voucher series wins over the one stored for series 0 (all series); a rule
		/// set for another financial year does not apply.
		/// </summary>
		public static Func<(bool, string)> canCreateBackDateVch(int vchType, int vchSeriesCode, DateTime vchDate, DateTime lastVchDate, int financialYear)
		{
			return () =>
			{
				if (UserPolicy.hasAllRights())
				{
					return (true, "");
				}
				var context = UserSession.userContext;
				if (context == null)
				{
					return (false, "");
				}
				if (context.general == null || !context.general.restrictBackDateEntries)
				{
					return (true, "");
				}

				UserVchBackDatePermission rule = null;
				var rules = context.backDateRules?.forVchType(vchType);
				if (rules != null && !rules.TryGetValue(vchSeriesCode, out rule))
				{
					rules.TryGetValue(0, out rule);
				}
				if (rule != null && rule.financialYear != 0 && rule.financialYear != financialYear)
				{
					rule = null;
				}

				DateTime reference = (rule?.checkWithSystemDate ?? false) ? DateTime.Today : lastVchDate.Date;
				if (vchDate.Date >= reference)
				{
					return (true, "");
				}
				if (rule == null || !rule.allowBackDateEntry)
				{
					return (false, "");
				}
				if (rule.maxBackDateDays > 0 && (reference - vchDate.Date).Days > rule.maxBackDateDays)
				{
					return (false, $"Back date entry is allowed only up to {rule.maxBackDateDays} day(s) before {reference:dd-MM-yyyy}.");
				}
				return (true, "");
			};
		}
	}
}
