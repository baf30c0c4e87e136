using System;
using Domain.Users.Core;

namespace Domain.Users.Policies
{
	/// <summary>
	/// Who the session's user is. Each rule is handed out as a Func so the caller evaluates it
	/// against the session at the moment it asks; without a session every rule answers false.
	/// </summary>
	public static class UserPolicy
	{
		public static Func<bool> isSuperUser()
		{
			return () => UserSession.userContext?.profile?.isSuperUser ?? false;
		}

		/// <summary>True when the company has no user profiles, so nobody's rights are limited.</summary>
		public static Func<bool> isNoUserExists()
		{
			return () => UserSession.userContext?.profile?.noUserExists ?? false;
		}

		/// <summary>A super user, or anyone when no users exist, holds every right.</summary>
		internal static bool hasAllRights()
		{
			return isSuperUser()() || isNoUserExists()();
		}
	}
}
