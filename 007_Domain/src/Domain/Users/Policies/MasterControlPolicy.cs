using Domain.Entities;
using System;
using System.Collections.Generic;

namespace Domain.Users.Policies
{
	public sealed class MasterControlPolicy
	{
		/// <summary>
		/// Static and unset until assigned, so any call before assignment meets null.
		/// </summary>
		private static Func<int, List<int>> _allowedMastersProvider;
	}
}
