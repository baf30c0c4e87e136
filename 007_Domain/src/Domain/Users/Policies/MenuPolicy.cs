using System;
using Domain.Users.Core;

namespace Domain.Users.Policies
{
	/// <summary>Menu rights by menu node code (e.g. "0102-01").</summary>
	public static class MenuPolicy
	{
		/// <summary>
		/// A super user (or a company without users) sees every node; any other user only the
		/// nodes stored as enabled for him.
		/// </summary>
		public static Func<bool> isNodeEnabled(string nodeCode)
		{
			return () =>
			{
				if (UserPolicy.hasAllRights())
				{
					return true;
				}
				return UserSession.userContext?.menus?.get(nodeCode)?.isEnabled ?? false;
			};
		}
	}
}
