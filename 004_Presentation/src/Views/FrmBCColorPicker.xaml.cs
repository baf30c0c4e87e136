using System;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;
using static Controller.Helpers.CommonFnc;

namespace Presentation.Views {
    /// <summary>
    /// Color picker overlay for FrmBCLabelConfig.
    /// </summary>
    public partial class FrmBCColorPicker: UserControl {
        readonly FrmBCColorPickerViewModel _vm;

        public FrmBCColorPicker(FrmBCColorPickerViewModel viewModel) {
            InitializeComponent();
            _vm = viewModel; this.DataContext = _vm;
            // Esc cancels and F2 runs OK while focus is inside the overlay. The host page reaches
            // the same OK path through TriggerSave.
            PreviewKeyDown += onPreviewKeyDown;
        }

        /// <summary>Invoked by the parent page when F2 fires while this overlay is open. Routes to the VM's Ok command.</summary>
        public void TriggerSave() => _vm?.OkCommand?.Execute(null);

        void onPreviewKeyDown(object sender, KeyEventArgs e) {
            try {
                if (e.Key == Key.Escape) { _vm?.CancelCommand?.Execute(null); e.Handled = true; }
                else if (e.Key == Key.F2) { _vm?.OkCommand?.Execute(null); e.Handled = true; }
            }
            catch (Exception ex) { logErrorToFile("FrmBCColorPicker.onPreviewKeyDown", "error : " + ex.Message, ex); }
        }
    }
}
