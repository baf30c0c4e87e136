using System;

namespace Domain.Users.Policies
{
	public sealed partial class MasterControlPolicy
	{
		/// <summary>
		/// Whether the user's master-control rights let the master be used in a voucher of the type and
		/// series (canUseMaster, debit side, group looked up through the allowed-masters provider). The
		/// entry's own details (autoEntry, voucherCode) and the series' control masters do not change the
		/// user's rights: callers check the series' control masters on their own
		/// (OtherServices.checkMasterControlValidation).
		/// </summary>
		public static Func<bool> canUseMasterInVoucher(int masterType, int mastCode, int vchType, int series,
			bool autoEntry = false, int voucherCode = 0, object controlMasters = null)
		{
			return canUseMaster(masterType, mastCode, vchType, series, false, 0);
		}
	}
}
