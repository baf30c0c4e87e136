using Domain.Entities;
using System.Collections.Generic;

namespace Domain.Users.UserPermissions
{
	public sealed class BackDatePermissions
	{
		/// <summary>
		/// Keyed twice by int, so a lookup has to check both levels for a missing key.
		/// </summary>
		private readonly IReadOnlyDictionary<int, IReadOnlyDictionary<int, UserVchBackDatePermission>> _permissions;

		public BackDatePermissions(IReadOnlyDictionary<int, IReadOnlyDictionary<int, UserVchBackDatePermission>> permissions)
		{
			_permissions = permissions;
		}

		/// <summary>Rules of one voucher type keyed by series code; null when the type has none.</summary>
		public IReadOnlyDictionary<int, UserVchBackDatePermission> forVchType(int vchType)
		{
			return _permissions != null && _permissions.TryGetValue(vchType, out var series) ? series : null;
		}
	}
}
