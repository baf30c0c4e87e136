/*
 * Runs an int-returning delegate on the thread that created the bridge. The constructor makes a
 * message-only window on that thread. Run, called from another thread, stores the delegate in a
 * single slot and uses SendMessage, which blocks until wndProc on the owner thread runs the
 * delegate and returns its result. That thread must keep processing messages, or callers wait.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Presentation.Helpers
{
    [ComVisible(false)]
    public sealed class UiThreadBridge : IDisposable
    {
        private const int WM_RUN_ON_UI = 0x0000 + 0xBA1;

        private readonly Dispatcher _dispatcher;
        private readonly IntPtr _hwnd;
        private HwndSource _source;
        /// <summary>
        /// Holds the single delegate handed from Run to wndProc; it is read and written only under
        /// _gate.
        /// </summary>
        private Func<int> _pending;
        private readonly object _gate = new object();
        private readonly object _sendGate = new object();

        public UiThreadBridge()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
            var parameters = new HwndSourceParameters("XmlImportUiBridge")
            {
                ParentWindow = new IntPtr(-3), // HWND_MESSAGE
                WindowStyle = 0
            };
            _source = new HwndSource(parameters);
            _source.AddHook(wndProc);
            _hwnd = _source.Handle;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public int Run(Func<int> f)
        {
            if (f == null) return 0;
            // On the owner thread the delegate runs directly, without going through the window.
            if (_dispatcher.CheckAccess()) return f();
            if (_hwnd == IntPtr.Zero) return 0;
            // Serializes callers, so a second caller cannot overwrite _pending before wndProc has
            // taken the first one.
            lock (_sendGate)
            {
                lock (_gate) { _pending = f; }
                var result = SendMessage(_hwnd, WM_RUN_ON_UI, IntPtr.Zero, IntPtr.Zero);
                // An exception inside the delegate comes back as 0, the same value as a real
                // result of 0.
                return result.ToInt32();
            }
        }

        private IntPtr wndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Any other message is left unhandled for the default processing.
            if (msg != WM_RUN_ON_UI) return IntPtr.Zero;
            handled = true;
            Func<int> f;
            // Clearing the slot means a repeated message finds null and runs nothing twice.
            lock (_gate) { f = _pending; _pending = null; }
            if (f == null) return IntPtr.Zero;
            try { return new IntPtr(f()); }
            catch { return IntPtr.Zero; }
        }

        public void Dispose()
        {
            // Swapping the field to null first makes a second Dispose call return at once.
            var src = _source; _source = null;
            if (src == null) return;
            try { src.RemoveHook(wndProc); } catch { }
            try { src.Dispose(); } catch { }
        }
    }
}
