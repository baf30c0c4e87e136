using Domain.Entities;
using Domain.Enums;
using System;
using System.Collections.Generic;

namespace Domain.Users.Policies
{
	public sealed partial class MasterControlPolicy
	{
		/// <summary>
		/// Static and unset until assigned, so any call before assignment meets null.
		/// </summary>
		private static Func<int, List<int>> _allowedMastersProvider;

		/// <summary>
		/// Whether the user may use a master in a voucher of the given type and series. inputAsPerMaster
		/// is the master's engine type code (2 account, 6 item, 11 material centre, ...), mastCode its
		/// code and accMastGrpCode its parent group. The voucher series' controls (or, when the series
		/// has none, those of series 0) pick the slot for the master type; a slot that applies no
		/// controls lets every master through. A slot naming a master allows only that master
		/// (ALLOWED) or every master but it (DISALLOWED); a slot naming a group does the same for the
		/// masters of that group (the parent group, or those _allowedMastersProvider lists for it).
		/// On the credit side the credit-account slot is used when one is set.
		/// </summary>
		public static Func<bool> canUseMaster(int inputAsPerMaster, int mastCode, int vchType, int series, bool isCreditSide, int accMastGrpCode)
		{
			return () =>
			{
				if (UserPolicy.hasAllRights())
				{
					return true;
				}
				var controls = Domain.Users.Core.UserSession.userContext?.masterControls;
				if (controls == null)
				{
					return false;
				}
				var perm = controls.get(vchType, series) ?? controls.get(vchType, 0);
				if (perm == null)
				{
					return true;
				}
				var slot = slotFor(perm, inputAsPerMaster, isCreditSide);
				if (slot == null || !slot.applyControlsOnMasters)
				{
					return true;
				}
				if (slot.masterCode != 0)
				{
					return (mastCode == slot.masterCode) == (slot.masterAllowed == MasterControlType.ALLOWED);
				}
				if (slot.masterGrpCode != 0)
				{
					bool inGroup = accMastGrpCode == slot.masterGrpCode
						|| (_allowedMastersProvider?.Invoke(slot.masterGrpCode)?.Contains(mastCode) ?? false);
					return inGroup == (slot.masterGroupAllowed == MasterControlType.ALLOWED);
				}
				return true;
			};
		}

		private static Domain.Users.UserPermissions.MasterTypeControlPermission slotFor(Domain.Users.UserPermissions.UserMasterControlPermission perm, int masterType, bool isCreditSide)
		{
			switch ((Domain._utils.MasterType)masterType)
			{
				case Domain._utils.MasterType.ACCOUNT:
				case Domain._utils.MasterType.ACCOUNT_GROUP:
					return isCreditSide && perm.accountCr != null ? perm.accountCr : perm.account;
				case Domain._utils.MasterType.STOCK_ITEM:
				case Domain._utils.MasterType.PROD_GROUP:
					return perm.item;
				case Domain._utils.MasterType.CST_CTR:
				case Domain._utils.MasterType.CST_CTR_GROUP:
					return perm.costcenter;
				case Domain._utils.MasterType.MATL_CTR:
				case Domain._utils.MasterType.MATL_CTR_GROUP:
					return isCreditSide && perm.targetMC != null ? perm.targetMC : perm.materialCenter;
				case Domain._utils.MasterType.BILL_SUNDRY:
					return perm.billSundries;
				case Domain._utils.MasterType.VCH_TYPE:
				case Domain._utils.MasterType.VCH_TYPE_GROUP:
					return perm.saleType;
				default:
					return null;
			}
		}
	}
}
