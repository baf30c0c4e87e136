using System;
using Domain.Users.Core;
using Domain.Users.UserPermissions;

namespace Domain.Users.Policies
{
	/// <summary>
	/// The user's general rights. A right to do something is open to a super user (or anyone in a
	/// company without users); for any other user it is the stored switch. A restriction (specify
	/// branch, series group, hidden values, ...) binds only a user who holds not every right.
	/// </summary>
	public static class GeneralPermissionPolicy
	{
		public static Func<bool> allowDigitalSignature() => right(g => g.allowDigitalSignature);
		public static Func<bool> allowPrintingOfVch() => right(g => g.allowPrintingOfVch);
		public static Func<bool> allowExport() => right(g => g.allowExport);
		public static Func<bool> allowEmail() => right(g => g.allowEmail);
		public static Func<bool> allowCompModification() => right(g => g.allowCompModification);
		public static Func<bool> showLastTranForSales() => right(g => g.showLastTranForSales);
		public static Func<bool> showLastTranForPurchase() => right(g => g.showLastTranForPurchase);
		public static Func<bool> canReularizePdc() => right(g => g.canReularizePdc);

		/// <summary>No per-user switch is stored for creating vouchers with AI, so only a user holding every right may.</summary>
		public static Func<bool> allowCreateVchWithAI() => () => UserPolicy.hasAllRights();

		/// <summary>E-Invoice generation; canPrint tells whether the user may also print the E-Invoice.</summary>
		public static Func<(bool allow, bool canPrint)> allowEInvGenWithAction()
		{
			return () => (right(g => g.allowEInvGen)(), right(g => g.canPrintEInvoice)());
		}

		/// <summary>E-Way Bill generation; canPrint tells whether the user may also print documents.</summary>
		public static Func<(bool allow, bool canPrint)> allowEwayBillGenWithAction()
		{
			return () => (right(g => g.allowEwayBillGen)(), right(g => g.allowPrintingOfDocs)());
		}

		public static Func<bool> specifyBranch() => restriction(g => g.specifyBranch);
		public static Func<bool> specifyVchSeriesGrp() => restriction(g => g.specifyVchSeriesGrp);
		public static Func<bool> specifyMasterSeriesGrp() => restriction(g => g.specifyMasterSeriesGrp);
		public static Func<bool> disableVchSeriesGrpFilterOnReports() => restriction(g => g.disableVchSeriesGrpFilterOnReports);
		public static Func<bool> disableMasterSeriesGrpFilterOnReports() => restriction(g => g.disableMasterSeriesGrpFilterOnReports);
		public static Func<bool> hideValOfItemsInReports() => restriction(g => g.hideValOfItemsInReports);
		public static Func<string> vchSeriesGrpName() => restriction(g => g.vchSeriesGrpName);
		public static Func<string> masterSeriesGrpName() => restriction(g => g.masterSeriesGrpName);
		public static Func<string> stateName() => restriction(g => g.stateName);

		/// <summary>True when the user is bound to a named branch.</summary>
		public static Func<bool> isBranchTagged() => restriction(g => g.specifyBranch && !string.IsNullOrWhiteSpace(g.branchName));

		private static Func<bool> right(Func<GeneralPermissions, bool> read)
		{
			return () =>
			{
				if (UserPolicy.hasAllRights())
				{
					return true;
				}
				var general = UserSession.userContext?.general;
				return general != null && read(general);
			};
		}

		private static Func<T> restriction<T>(Func<GeneralPermissions, T> read)
		{
			return () =>
			{
				var general = UserSession.userContext?.general;
				if (general == null || UserPolicy.hasAllRights())
				{
					return default;
				}
				return read(general);
			};
		}
	}
}
