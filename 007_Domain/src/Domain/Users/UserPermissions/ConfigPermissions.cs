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

		public ConfigPermissions(IReadOnlyDictionary<int, UserConfigPermission> permissions)
		{
			_permissions = permissions;
		}

		/// <summary>The rights for one configuration type, or the no-rights default when none is stored.</summary>
		public UserConfigPermission get(int configType)
		{
			return _permissions != null && _permissions.TryGetValue(configType, out var p) ? p : UserConfigPermissionDefaults.none;
		}
	}
}
