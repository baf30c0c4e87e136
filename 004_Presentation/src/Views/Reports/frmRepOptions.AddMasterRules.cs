/*
 * Sets static MasterFormHelper flags when a master-add action fires, based on the report options'
 * temporary voucher type. The account handler acts only for account masters and a listed set of
 * voucher types. The inventory handler also acts when option 676 exists, and then reads purchase
 * mode from that option's text.
 */
using System;
using System.Linq;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels.Reports;
using Controller.Constants;
using UserControl = System.Windows.Controls.UserControl;

namespace Presentation.Views.Reports;

public partial class frmRepOptions : UserControl
{
    private sealed partial class aep
    {
        internal void OnAccountItemAdded(object s, MasterActionEventArgs e)
        {
            if (!(e.ActionType == "Add" && e.MasterType == MasterConstants.ACC_MAST)) return;
            var tmpVchType = this.mch._repOptionsVM?.RepOpt?.tmpVchType;
            // A missing view model or options gives 0, which fails the type check below, so
            // nothing is set.
            var vchType = tmpVchType ?? 0;
            if (vchType is not (9 or 3 or 2 or 10 or 12 or 13 or 26 or 27)) return;
            MasterFormHelper.AddAccountFormMode = 1;
            MasterFormHelper.IsPurchaseVoucher = vchType is 2 or 10 or 13 or 27;
        }

        internal void OnInventoryItemAdded(object s, MasterActionEventArgs e)
        {
            if (!(e.ActionType == "Add")) return;
            var vchType = this.mch._repOptionsVM?.RepOpt?.tmpVchType ?? 0;
            RepOptionControlInfo? saleRateOption = this.mch._repOptionsVM?.OptionControls
                ?.FirstOrDefault(c => c.OptionId == 676);
            if (vchType is not (12 or 13) && saleRateOption == null) return;
            MasterFormHelper.AddAccountFormMode = 1;
            // With option 676, text containing "Purchase" in any case means purchase mode; null
            // text counts as empty.
            MasterFormHelper.IsPurchaseVoucher = (saleRateOption == null
                ? vchType == VoucherConstants.PURCHASE_ORDER
                : (saleRateOption.StringValue ?? "").IndexOf("Purchase", StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
