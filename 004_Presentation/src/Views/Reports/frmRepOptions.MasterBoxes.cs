// The handlers frmRepOptions attaches to its master name boxes
// (MasterQuaraNex_Loaded, frmRepOptions.CustomAction2) and frmRepOptionsDialog to its third master box; the
// other pieces attach them but declare none. frmRepOptions' boxes run the rules of its handler class aep
// (frmRepOptions.AddMasterRules); the dialog's box follows the rule the dialog's own master boxes apply
// (frmRepOptionsDialog.CopyHelpers): with one of the sale/purchase voucher types selected, the account form
// opens in its add-from-voucher mode, flagged as purchase for the purchase types.
using System;
using System.Windows;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.ViewModels.Reports;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptions
    {
        // The add-master rules of the handler class aep (frmRepOptions.AddMasterRules): the
        // account boxes (options 251, 252) use its account rule, the third box its item rule.
        private aep _masterActions;
        private aep masterActions => _masterActions ?? (_masterActions = new aep { mch = this });

        private void MasterName1_RequestMasterAction(object sender, MasterActionEventArgs args) => masterActions.OnAccountItemAdded(sender, args);

        private void MasterName2_RequestMasterAction(object sender, MasterActionEventArgs args) => masterActions.OnAccountItemAdded(sender, args);

        private void MasterName3_RequestMasterAction(object sender, MasterActionEventArgs args) => masterActions.OnInventoryItemAdded(sender, args);

        private sealed partial class aep
        {
            /// <summary>The view whose options the add-master rules read.</summary>
            internal frmRepOptions mch;
        }

        /// <summary>
        /// A finished entry in the scheme box (option 660) is stored as the option's value.
        /// </summary>
        private void MasterQuaraNex_EntryDone(object sender, EventArgs e)
        {
            if (sender is QuaraNex box && box.Tag is RepOptionControlInfo info)
                info.StringValue = box.Text;
        }

        /// <summary>
        /// With "Selected Accounts" as the account range (4), the first master box shows the count of
        /// chosen accounts ("click ... to modify"); a click on it opens the account selection instead
        /// of the name list.
        /// </summary>
        private void MasterName1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_repOptionsVM?.RepOpt == null || _repOptionsVM.RepOpt.AccRange != 4) return;
            e.Handled = true;
            openSelectAccDialog();
        }
    }

    public partial class frmRepOptionsDialog
    {
        private void McNameQuaraNex_RequestMasterAction(object sender, MasterActionEventArgs args) => RepOptionMasterBoxes.OnAddAccount(args, _viewModel);
    }

    internal static class RepOptionMasterBoxes
    {
        internal static void OnAddAccount(MasterActionEventArgs args, RepOptionsViewModel vm)
        {
            if (args.ActionType != "Add" || args.MasterType != MasterConstants.ACC_MAST) return;
            int vType = vm?.RepOpt?.tmpVchType ?? 0;
            if (vType == 9 || vType == 3 || vType == 2 || vType == 10 || vType == 12 || vType == 13 || vType == 26 || vType == 27)
            {
                bool isPurchase = (vType == 2 || vType == 10 || vType == 13 || vType == 27);
                Presentation.Services.MasterFormHelper.AddAccountFormMode = 1;
                Presentation.Services.MasterFormHelper.IsPurchaseVoucher = isPurchase;
            }
        }
    }
}
