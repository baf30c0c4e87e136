using System;
using System.Collections.Generic;

namespace Domain.Users.Policies
{
	public sealed class MasterPolicy
	{
		/// <summary>
		/// Static readonly and never assigned in the shown code, so it stays null unless a static
		/// constructor sets it.
		/// </summary>
		private static readonly HashSet<int> _masterTypes;

		/// <summary>
		/// Public mutable static delegate, so any caller can replace it and the last assignment
		/// wins.
		/// </summary>
		public static Func<int, bool> hoBoAddGate;

		// Master rights by master type. A super user (or a company without users) may do anything;
		// any other user has the rights stored for the type, none when nothing is stored. Creating
		// also has to pass hoBoAddGate when one is set (a head office / branch setup that keeps
		// some masters from being added here) - for every user.
		public static Func<bool> canCreate(int masterType)
		{
			Func<bool> byRights = check(masterType, p => p.canCreate);
			return () => (hoBoAddGate == null || hoBoAddGate(masterType)) && byRights();
		}

		public static Func<bool> canModify(int masterType) => check(masterType, p => p.canModify);
		public static Func<bool> canDelete(int masterType) => check(masterType, p => p.canDelete);
		public static Func<bool> canView(int masterType) => check(masterType, p => p.canView);
		public static Func<bool> canList(int masterType) => check(masterType, p => p.canList);

		// Callers also pass their master-type enums as they are.
		public static Func<bool> canCreate(Enum masterType) => canCreate(Convert.ToInt32(masterType));
		public static Func<bool> canModify(Enum masterType) => canModify(Convert.ToInt32(masterType));
		public static Func<bool> canDelete(Enum masterType) => canDelete(Convert.ToInt32(masterType));
		public static Func<bool> canView(Enum masterType) => canView(Convert.ToInt32(masterType));
		public static Func<bool> canList(Enum masterType) => canList(Convert.ToInt32(masterType));

		private static Func<bool> check(int masterType, Func<Domain.Users.UserPermissions.UserMasterPermission, bool> right)
		{
			return () =>
			{
				if (UserPolicy.hasAllRights())
				{
					return true;
				}
				var masters = Domain.Users.Core.UserSession.userContext?.masters;
				return masters != null && right(masters.get(masterType));
			};
		}
	}
}
