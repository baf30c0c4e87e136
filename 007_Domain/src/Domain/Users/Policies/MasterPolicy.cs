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
	}
}
