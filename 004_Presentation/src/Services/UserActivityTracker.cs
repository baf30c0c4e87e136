using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Presentation.Services
{
    /// <summary>
    /// Tracks the last user input (mouse and keyboard) for the current .NET application
    /// using WPF InputManager. Works without external native P/Invoke libraries.
    /// </summary>
    public static class UserActivityTracker
    {
        /// <summary>
        /// Stored as ticks in a long so reads and writes can be atomic via Interlocked; it starts
        /// at class load, so idle time before any input counts from then.
        /// </summary>
        private static long _lastInputUtcTicks = DateTime.UtcNow.Ticks;
        private static readonly object _initLock = new object();
        private static bool _initialized;

        /// <summary>
        /// Gets the timestamp (UTC) of the last user interaction within the application.
        /// </summary>
        public static DateTime LastAppInputTimeUtc => 
            new DateTime(Interlocked.Read(ref _lastInputUtcTicks), DateTimeKind.Utc);

        /// <summary>
        /// Calculates how long the user has been inactive within the application in milliseconds.
        /// </summary>
        public static TimeSpan AppIdleTime => DateTime.UtcNow - LastAppInputTimeUtc;

        /// <summary>
        /// Initializes the tracker by subscribing to WPF InputManager PreProcessInput events.
        /// Safely updates the timestamp on any mouse or keyboard interaction.
        /// </summary>
        public static void Initialize()
        {
            lock (_initLock)
            {
                if (_initialized) return;
                // Without a WPF application the input manager is not hooked and _initialized stays
                // false, so a later call can still subscribe.
                if (Application.Current == null) return;

                // Subscribed once and never removed; the _initialized guard prevents duplicate
                // handlers.
                InputManager.Current.PreProcessInput += onPreProcessInput;
                _initialized = true;
            }
        }

        private static void onPreProcessInput(object sender, PreProcessInputEventArgs e)
        {
            try
            {
                var arg = e?.StagingItem?.Input;
                // Any mouse, keyboard, stylus or touch event in this app counts as activity,
                // including mouse moves; input to other applications is not seen.
                if (arg is MouseEventArgs || arg is KeyboardEventArgs || arg is StylusEventArgs || arg is TouchEventArgs)
                {
                    Interlocked.Exchange(ref _lastInputUtcTicks, DateTime.UtcNow.Ticks);
                }
            }
            catch { /* Silent catch to ensure reliability */ }
        }
    }
}
