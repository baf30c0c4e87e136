// The handlers PopulateTopComboBoxes attaches to the Type box. The type chosen
// sets the voucher's tran type (its place in the view model's TypeOptions: 0 normal, then the challan
// types the options list).
using System.Windows;
using System.Windows.Input;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class CreateInvoice
    {
        private static readonly short[] typeOptionCodesMimr = { 0, 3, 4 };
        private static readonly short[] typeOptionCodesSale = { 0, 6 };

        private void txtType_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter && e.Key != Key.Tab) return;
            applyTypeText(txtType.Text);
        }

        private void txtType_GotFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtType.Text) && viewModel?.TypeOptions.Count > 0)
                txtType.Text = viewModel.TypeOptions[0];
        }

        private void applyTypeText(string text)
        {
            if (viewModel == null) return;
            int idx = viewModel.TypeOptions.FindIndex(t => string.Equals(t, (text ?? "").Trim(), System.StringComparison.OrdinalIgnoreCase));
            if (idx < 0) return;
            var codes = _vchType == VoucherConstants.MATERIAL_ISSUE || _vchType == VoucherConstants.MATERIAL_RECEIPT ? typeOptionCodesMimr : typeOptionCodesSale;
            viewModel.TypeName = viewModel.TypeOptions[idx];
            viewModel.TranType = idx < codes.Length ? codes[idx] : (short)0;
        }
    }
}
