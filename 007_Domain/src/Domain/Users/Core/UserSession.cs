using Domain.Users.UserPermissions;

namespace Domain.Users.Core
{
	public static class UserSession
	{
		/// <summary>
		/// Static, so one context is shared by the whole process and not per thread.
		/// </summary>
		private static UserContext _currentContext;

		/// <summary>The signed-in user's context; null until <see cref="initialize"/> runs.</summary>
		public static UserContext userContext => _currentContext;

		public static bool isInitialized => _currentContext != null;

		/// <summary>Starts the session with a context built at login.</summary>
		public static void initialize(UserContext context)
		{
			_currentContext = context;
		}

		/// <summary>Replaces the menu rights of the running session (default menus after login).</summary>
		public static void updateMenus(MenuPermissions menus)
		{
			if (_currentContext != null)
			{
				_currentContext.menus = menus;
			}
		}

		/// <summary>Ends the session, e.g. when the user logs out or switches.</summary>
		public static void clear()
		{
			_currentContext = null;
		}
	}
}
