using System;
using Domain.Users.Core;
using Domain.Users.UserPermissions;

namespace Domain.Users.Policies
{
	/// <summary>
	/// Voucher rights by voucher type. A super user (or a company without users) may do anything;
	/// any other user has the rights stored for the type, none when nothing is stored.
	/// </summary>
	public static class VoucherPolicy
	{
		public static Func<bool> canCreate(int vchType) => check(vchType, p => p.canCreate);
		public static Func<bool> canModify(int vchType) => check(vchType, p => p.canModify);
		public static Func<bool> canDelete(int vchType) => check(vchType, p => p.canDelete);
		public static Func<bool> canList(int vchType) => check(vchType, p => p.canList);
		public static Func<bool> canCancel(int vchType) => check(vchType, p => p.canCancel);
		public static Func<bool> allowPriceChange(int vchType) => check(vchType, p => p.allowPriceChange);

		// Callers also pass their voucher-type enums as they are.
		public static Func<bool> canCreate(Enum vchType) => canCreate(Convert.ToInt32(vchType));
		public static Func<bool> canModify(Enum vchType) => canModify(Convert.ToInt32(vchType));
		public static Func<bool> canDelete(Enum vchType) => canDelete(Convert.ToInt32(vchType));
		public static Func<bool> canList(Enum vchType) => canList(Convert.ToInt32(vchType));
		public static Func<bool> canCancel(Enum vchType) => canCancel(Convert.ToInt32(vchType));
		public static Func<bool> allowPriceChange(Enum vchType) => allowPriceChange(Convert.ToInt32(vchType));

		private static Func<bool> check(int vchType, Func<UserVoucherPermission, bool> right)
		{
			return () =>
			{
				if (UserPolicy.hasAllRights())
				{
					return true;
				}
				var vouchers = UserSession.userContext?.vouchers;
				return vouchers != null && right(vouchers.get(vchType));
			};
		}
	}
}
