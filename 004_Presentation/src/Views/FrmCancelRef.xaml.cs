using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.Constants;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmCancelRef : Page
    {
        private FrmCancelRefViewModel vm;
        private ICommand _originalOkCommand;

        // Raised when the dialog closes; the argument tells whether it was saved.
        public event EventHandler<bool> RequestClose;

        // Was the dialog closed after a save (true) or via Esc / close-without-save (false)?
        public bool Saved { get; private set; }

        public FrmCancelRef(int repID, long vchCode, long itemCode, long partyCode, long refCode,
                            int vchType, int approvalStatus, DateTime refDate, string str1, string refNo,
                            int vchItemGridSN, string str3, string str4, string str5, string str6,
                            string str7, bool bool1, double d1, long vchSeriesCode)
        {
            InitializeComponent();
            vm = new FrmCancelRefViewModel(repID, vchCode, itemCode, partyCode, refCode, vchType,
                approvalStatus, refDate, str1, refNo, vchItemGridSN, str3, str4, str5, str6, str7,
                bool1, d1, vchSeriesCode);

            // Keep the original Ok path so we can fire it AFTER copying our typed
            // values onto the VM.
            _originalOkCommand = vm.OkCommand;
            // No CanExecute is given, so the wrapper is always enabled. It is swapped in before
            // DataContext is set below, so the page binds to the wrapper rather than the original.
            vm.OkCommand = new Presentation.Commands.RelayCommand(
                _ => commitAndSave(),
                null);

            DataContext = vm;
            ThemeManager.Attach(this);

            // F2 = Save, Esc = Close (without save). PreviewKeyDown so we catch
            // the keys before the focused QuaraNex consumes them.
            PreviewKeyDown += frmCancelRef_PreviewKeyDown;

            // Move focus to the first field once the page has loaded.
            Loaded += frmCancelRef_Loaded;

            // Must run after the view model exists, because the quantity boxes take their
            // negative-value rule from it.
            initializeControls();

            // Saved is set before the page's own RequestClose is raised, so listeners can read it
            // from inside the handler.
            vm.RequestClose += (s, saved) =>
            {
                Saved = saved;
                RequestClose?.Invoke(this, saved);
            };
        }

        // Marks this dialog as shown in a popup.
        public void SetPopupMode()
        {
            vm.IsPopupMode = true;
        }

        private void initializeControls()
        {
            int qtyDecimals = CompSettings.QtyDecimal;

            TxtClearingDate.BoxType = 2;
            TxtClearingDate.MaxChar = 10;

            TxtQtyMainUnit.BoxType = 1;
            TxtQtyMainUnit.MaxChar = 16;
            TxtQtyMainUnit.MaxDecimal = qtyDecimals;
            TxtQtyMainUnit.AllowNegative = vm.AllowNegativeMain;

            TxtQtyAltUnit.BoxType = 1;
            TxtQtyAltUnit.MaxChar = 16;
            TxtQtyAltUnit.MaxDecimal = qtyDecimals;
            TxtQtyAltUnit.AllowNegative = vm.AllowNegativeMain;

            TxtRemarks.BoxType = 0;
            TxtRemarks.MaxChar = 40;
        }

        // Pushes focus to the first field at DispatcherPriority.Background so
        // the layout pass has finished before the focus call lands.
        private void frmCancelRef_Loaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                TxtClearingDate.Focus();
                Keyboard.Focus(TxtClearingDate);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        // Push current TextBox.Text values onto the VM and then fire the original
        // OkCommand so the caller sees the typed inputs.
        private void commitAndSave()
        {
            // Each box is updated before its Text is read. All four values are copied before the
            // original command runs, so that command sees what was typed.
            TxtClearingDate.UpdateTextBoxVals();
            TxtQtyMainUnit.UpdateTextBoxVals();
            TxtQtyAltUnit.UpdateTextBoxVals();
            TxtRemarks.UpdateTextBoxVals();

            // The date box shows the company's date separator; the view model reads dd-MM-yyyy.
            vm.ClearingDate = string.IsNullOrWhiteSpace(TxtClearingDate.Text) ? "" : TxtClearingDate.DateVal.ToString("dd-MM-yyyy");
            vm.QtyMainUnit  = TxtQtyMainUnit.Text;
            vm.QtyAltUnit   = TxtQtyAltUnit.Text;
            vm.Remarks      = TxtRemarks.Text;

            _originalOkCommand.Execute(null);
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // This close path bypasses the view model and always reports an unsaved close.
            Saved = false;
            RequestClose?.Invoke(this, false);
        }

        // Dialog-scoped F2/Esc handler. PreviewKeyDown fires before the child
        // TextBox can consume the keys.
        private void frmCancelRef_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only a bare F2 saves, so Shift+F2 or Ctrl+F2 pass through. Handled keeps the key
            // from reaching the focused field.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                e.Handled = true;
                commitAndSave();
            }
            else if (e.Key == Key.Escape)
            {
                e.Handled = true;
                // Esc reuses the close button path, so it also reports false.
                BtnClose_Click(this, null);
            }
        }
    }
}
