/*
 * Sets static MasterFormHelper flags when a master form reports an "Add" action from the report
 * options dialog, and picks a DataTemplate for each option control. The handler checks the
 * temporary voucher type and looks for the option control with id 676. The selector maps a control
 * type to a resource key and falls back to TextTemplate.
 */
using System;
using System.Linq;
using System.Windows;
using Presentation.Controls;
using Presentation.ViewModels.Reports;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptionsDialog : Window
    {
        // 1-based indexes for the pending-voucher "Select Type:" choice.
        private static class PendingTypeIdx
        {
            /// <summary>
            /// Groups reuse the same numbers, so an index has meaning only within its own choice;
            /// for example, 2 is PurchaseQuotation, PartyWise or PurchaseOrder.
            /// </summary>
            public const int SaleQuotation = 1, PurchaseQuotation = 2;
            public const int ItemWise = 1, PartyWise = 2;
            public const int SaleOrder = 1, PurchaseOrder = 2;
            public const int ChallanSale = 1, ChallanPurchase = 2, ChallanSaleReturn = 3, ChallanPurchaseReturn = 4;
            public const int MinIndex = 1;
        }

        private void MasterFormHelper_VchAddAccount(object s, MasterActionEventArgs args)
        {
            if (args.ActionType == "Add")
            {
                // A missing view model or RepOpt yields 0 rather than throwing.
                int vchType = _viewModel?.RepOpt?.tmpVchType ?? 0;
                var idOpt = _viewModel?.OptionControls?.FirstOrDefault(c => c.OptionId == 676);

                // When neither condition holds, MasterFormHelper keeps whatever values it already
                // had.
                if (vchType == VoucherConstants.SALE_ORDER || vchType == VoucherConstants.PURCHASE_ORDER || idOpt != null)
                {
                    Presentation.Services.MasterFormHelper.AddAccountFormMode = 1;
                    // The option's text takes precedence over the voucher type: "purchase return"
                    // gives true and a null value gives false. Without the option, only
                    // PURCHASE_ORDER gives true.
                    Presentation.Services.MasterFormHelper.IsPurchaseVoucher = idOpt != null
                        ? (idOpt.StringValue ?? "").IndexOf("Purchase", StringComparison.OrdinalIgnoreCase) >= 0
                        : vchType == VoucherConstants.PURCHASE_ORDER;
                }
            }
        }
    }

    // ── Template selector: picks the right DataTemplate based on ControlType ──────
    public class RepOptionTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            var ctrl = item as RepOptionControlInfo;
            // Items that are not option controls get no template.
            if (ctrl == null) return null;

            var element = container as System.Windows.FrameworkElement;
            if (element == null) return null;

            string key;
            switch (ctrl.ControlType)
            {
                case RepOptionControlType.Date: key = "DateTemplate"; break;
                case RepOptionControlType.Text: key = "TextTemplate"; break;
                case RepOptionControlType.Numeric: key = "NumericTemplate"; break;
                case RepOptionControlType.Boolean: key = "BooleanTemplate"; break;
                case RepOptionControlType.Dropdown: key = "DropdownTemplate"; break;
                case RepOptionControlType.MasterBrowse: key = "MasterBrowseTemplate"; break;
                case RepOptionControlType.Choice: key = "ChoiceTemplate"; break;
                case RepOptionControlType.FilePath: key = "FilePathTemplate"; break;
                default: key = "TextTemplate"; break;
            }

            // TryFindResource searches outward from the container; if the key is not found,
            // TextTemplate is tried, and null is returned when both are absent.
            return element.TryFindResource(key) as System.Windows.DataTemplate ?? element.TryFindResource("TextTemplate") as System.Windows.DataTemplate;
        }
    }
}
