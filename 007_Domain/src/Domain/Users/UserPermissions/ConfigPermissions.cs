using System.Collections.Generic;

namespace Domain.Users.UserPermissions
{
	public sealed class ConfigPermissions
	{
		/// <summary>
		/// Read-only view keyed by int, and one entry per key because the dictionary allows no
		/// duplicates.
		/// </summary>
		private readonly IReadOnlyDictionary<int, UserConfigPermission> _permissions;
	}
}
