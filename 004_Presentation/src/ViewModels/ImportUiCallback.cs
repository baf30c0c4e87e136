/*
 * Passes import prompts and progress messages, through an object exposed to COM with an auto-dual
 * interface, to the summary view model on the UI thread. Prompt methods wait for the view model
 * and return its integer answer. When a bridge is supplied it is used first. Otherwise the WPF
 * dispatcher is used.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Windows;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ImportUiCallback
    {
        private readonly ShowExImpSummaryViewModel _vm;
        private readonly UiThreadBridge _bridge;

        public ImportUiCallback(ShowExImpSummaryViewModel vm, UiThreadBridge bridge)
        {
            _vm = vm;
            _bridge = bridge;
        }

        public int OnOption3(string msg, string opt1, string opt2, string opt3, string title)
        {
            return runOnUi(() => _vm.UiOption3(msg, opt1, opt2, opt3, title));
        }

        public int OnOptions(string msg, string optsTab, string title)
        {
            return runOnUi(() => _vm.UiOptions(msg, optsTab, title));
        }

        public void OnProgress(string msg)
        {
            // The bridge only takes a Func<int>, so the lambda returns a dummy 0 that is
            // discarded.
            if (_bridge != null) { _bridge.Run(() => { _vm.UiProgress(msg); return 0; }); return; }
            var d = Application.Current?.Dispatcher;
            // With no application dispatcher the message is dropped, whereas runOnUi still calls
            // its function directly.
            if (d == null) return;
            if (d.CheckAccess()) { _vm.UiProgress(msg); return; }
            // BeginInvoke queues the update without blocking the caller, since progress has no
            // result to wait for.
            d.BeginInvoke(new Action(() => _vm.UiProgress(msg)));
        }

        private int runOnUi(Func<int> f)
        {
            if (_bridge != null)
                return _bridge.Run(f);

            var dispatcher = Application.Current?.Dispatcher;
            // With no dispatcher, or already on the UI thread, the function runs inline. Otherwise
            // Invoke blocks until the UI thread returns the answer.
            if (dispatcher == null || dispatcher.CheckAccess())
                return f();
            return dispatcher.Invoke(f);
        }
    }
}
