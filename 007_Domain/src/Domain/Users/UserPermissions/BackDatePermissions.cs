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
	}
}
