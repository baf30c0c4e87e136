using Domain.Users.UserPermissions;

namespace Domain.Users.Core
{
	public static class UserSession
	{
		/// <summary>
		/// Static, so one context is shared by the whole process and not per thread.
		/// </summary>
		private static UserContext _currentContext;
	}
}
