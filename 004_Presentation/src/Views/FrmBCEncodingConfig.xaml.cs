using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.Controls;
using Presentation.ViewModels;
using static Controller.Helpers.CommonFnc;

namespace Presentation.Views {
    /// <summary>
    /// Barcode encoding configuration overlay for FrmBCLabelConfig.
    /// </summary>
    public partial class FrmBCEncodingConfig: UserControl {
        readonly FrmBCEncodingConfigViewModel _vm;

        public FrmBCEncodingConfig(FrmBCEncodingConfigViewModel viewModel) {
            InitializeComponent();
            _vm = viewModel; DataContext = _vm;
            // Esc/F2 dialog keys.
            PreviewKeyDown += onPreviewKeyDown;
            // Initial focus goes to the first code QuaraNex so the user can type immediately on open.
            Loaded += onLoaded;
        }

        void onLoaded(object sender, System.Windows.RoutedEventArgs e) {
            // Queued at Input priority, below Loaded and Render, so focus is set after the pending
            // layout and render work rather than inside Loaded.
            try { Dispatcher.BeginInvoke(new System.Action(() => { FirstCodeField?.Focus(); }), System.Windows.Threading.DispatcherPriority.Input); }
            catch (Exception ex) { logErrorToFile("FrmBCEncodingConfig.onLoaded", "error : " + ex.Message, ex); }
        }

        /// <summary>Invoked by the parent page when F2 fires while this overlay is open. Routes to the VM's Save command.</summary>
        public void TriggerSave() => _vm?.SaveCommand?.Execute(null);

        void onPreviewKeyDown(object sender, KeyEventArgs e) {
            try {
                if (e.Key == Key.Escape) { _vm?.QuitCommand?.Execute(null); e.Handled = true; return; }
                if (e.Key == Key.F2) { _vm?.SaveCommand?.Execute(null); e.Handled = true; return; }
                // Enter in a text field: restore the text as typed if it changes afterwards, preserving the user's letter case.
                if (e.Key == Key.Return || e.Key == Key.Return) {
                    var focusedBusy = findFocusedQuaraNex();
                    if (focusedBusy != null) {
                        // This is the text before Enter is processed. The queued check runs after
                        // any handler that rewrites the text on Enter, and puts the typed text
                        // back.
                        var original = focusedBusy.Text;
                        Dispatcher.BeginInvoke(new System.Action(() => {
                            try { if (focusedBusy.Text != original) focusedBusy.Text = original; }
                            catch (Exception ex) { logErrorToFile("FrmBCEncodingConfig.preserveCaseRestore", "error : " + ex.Message, ex); }
                        }), System.Windows.Threading.DispatcherPriority.Input);
                    }
                }
            }
            catch (Exception ex) { logErrorToFile("FrmBCEncodingConfig.onPreviewKeyDown", "error : " + ex.Message, ex); }
        }

        /// <summary>
        /// Returns the QuaraNex that contains the focused element, or null.
        /// </summary>
        static QuaraNex findFocusedQuaraNex() {
            var current = Keyboard.FocusedElement as System.Windows.DependencyObject;
            while (current != null) {
                if (current is QuaraNex busy) return busy;
                // Visual parents are used for visuals and logical parents otherwise, so a
                // non-visual element on the path does not end the walk.
                current = (current is System.Windows.Media.Visual || current is System.Windows.Media.Media3D.Visual3D)
                    ? System.Windows.Media.VisualTreeHelper.GetParent(current) : System.Windows.LogicalTreeHelper.GetParent(current);
            }
            return null;
        }
    }
}
