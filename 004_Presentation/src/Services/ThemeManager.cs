/*
 * Keeps one application-wide light/dark choice, stores it as a "Dark" or "Light" string under a
 * current-user registry key, and applies it to attached elements. Initialize loads the stored
 * value once and sets the app-level focus stroke brush. SetDarkMode always writes the registry but
 * raises ThemeChanged only on a real change, moving to the UI dispatcher when called from another
 * thread. Attach keeps an element subscribed while it is loaded. Apply swaps the merged dark
 * dictionary and, for windows, sets the DWM title bar.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;

namespace Presentation.Services
{
    /// <summary>Light/Dark theme merge dictionary + persistence.</summary>
    public static class ThemeManager
    {
        private const string SettingsKeyPath = @"Software\VB and VBA Program Settings\SyteRia\Settings";
        private const string ThemeValueName = "Theme";

        /// <summary>
        /// Makes Initialize run its body once; Attach calls Initialize on every attach, so later
        /// calls return at once.
        /// </summary>
        private static bool _initialized;

        private static readonly Uri DarkThemeUri = new Uri(
            "pack://application:,,,/SyteRia;component/Resources/Themes/DarkTheme.xaml",
            UriKind.Absolute);

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE_BEFORE_20H1 = 19;

        public static event EventHandler ThemeChanged;

        public static bool IsDarkMode { get; private set; }

        public static void Initialize()
        {
            if (_initialized)
                return;

            _initialized = true;
            // Null from ReadPersistedTheme (no key, no value or any other text) falls back to
            // light.
            IsDarkMode = ReadPersistedTheme() ?? false;
            SyncAppFocusBrush();
        }

        private static void SyncAppFocusBrush()
        {
            var app = Application.Current;
            if (app == null)
                return;

            var brush = new System.Windows.Media.SolidColorBrush(
                IsDarkMode
                    ? System.Windows.Media.Color.FromRgb(0xFF, 0xFF, 0xFF)
                    : System.Windows.Media.Color.FromRgb(0x00, 0x00, 0x00));
            // Frozen so the shared brush cannot change afterwards; each theme change puts a new
            // brush into the resource.
            brush.Freeze();
            app.Resources["ThmFocusStroke"] = brush;
        }

        public static void Toggle()
        {
            SetDarkMode(!IsDarkMode);
        }

        public static void SetDarkMode(bool dark)
        {
            // The registry is written even when the value is unchanged; only a real change updates
            // IsDarkMode and notifies subscribers.
            WritePersistedTheme(dark);

            if (IsDarkMode == dark)
                return;

            IsDarkMode = dark;
            RaiseThemeChanged();
        }

        public static void Attach(FrameworkElement element)
        {
            if (element == null)
                return;

            Initialize();

            EventHandler onThemeChanged = (_, __) => Apply(element);
            // Loaded can fire again when the element re-enters the tree; removing before adding
            // keeps a single subscription, and Apply catches up on changes missed while unloaded.
            element.Loaded += (_, __) =>
            {
                ThemeChanged -= onThemeChanged;
                ThemeChanged += onThemeChanged;
                Apply(element);
            };
            // Unsubscribing on unload stops the static event from holding the element and
            // restyling it while detached.
            element.Unloaded += (_, __) => ThemeChanged -= onThemeChanged;

            // Applies at once so an element attached before loading already has the current
            // dictionaries.
            Apply(element);
        }

        public static System.Windows.Controls.Page CreateThemedEmptyPage()
        {
            var page = new System.Windows.Controls.Page();
            page.SetResourceReference(System.Windows.Controls.Page.BackgroundProperty, "ThmBgPage");
            Attach(page);
            return page;
        }

        private static void Apply(FrameworkElement element)
        {
            Collection<ResourceDictionary> merged = element.Resources.MergedDictionaries;

            // Walks backwards so RemoveAt does not shift unvisited entries; every copy of the dark
            // URI is removed, so repeated Apply calls never stack dictionaries, and light mode is
            // just its absence.
            for (int i = merged.Count - 1; i >= 0; i--)
            {
                Uri src = merged[i].Source;
                if (src != null && src.Equals(DarkThemeUri))
                    merged.RemoveAt(i);
            }

            if (IsDarkMode)
                merged.Add(new ResourceDictionary { Source = DarkThemeUri });

            if (element is Window window)
                ApplyImmersiveDarkTitleBar(window, IsDarkMode);
        }

        private static void ApplyImmersiveDarkTitleBar(Window window, bool dark)
        {
            void apply(IntPtr hwnd)
            {
                int useDark = dark ? 1 : 0;
                // A nonzero HRESULT from the first attribute id leads to one retry with the older
                // id; the second result is ignored.
                if (DwmSetWindowAttribute(hwnd, DWMWA_USE_IMMERSIVE_DARK_MODE, ref useDark, sizeof(int)) != 0)
                    DwmSetWindowAttribute(hwnd, DWMWA_USE_IMMERSIVE_DARK_MODE_BEFORE_20H1, ref useDark, sizeof(int));
            }

            var helper = new WindowInteropHelper(window);
            // A window without an HWND yet reports a zero handle, so the call waits for
            // SourceInitialized.
            if (helper.Handle != IntPtr.Zero)
                apply(helper.Handle);
            else
                window.SourceInitialized += (_, __) =>
                {
                    IntPtr hwnd = new WindowInteropHelper(window).Handle;
                    if (hwnd != IntPtr.Zero)
                        apply(hwnd);
                };
        }

        private static void RaiseThemeChanged()
        {
            Application app = Application.Current;
            Action raise = () =>
            {
                SyncAppFocusBrush();
                ThemeChanged?.Invoke(null, EventArgs.Empty);
            };

            // From a non-UI thread the event is queued on the application dispatcher; without an
            // application it runs inline.
            if (app?.Dispatcher != null && !app.Dispatcher.CheckAccess())
                app.Dispatcher.BeginInvoke(raise);
            else
                raise();
        }

        private static bool? ReadPersistedTheme()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKeyPath))
                {
                    // A missing key or a non-string value both give null here and end as a null
                    // result.
                    string text = key?.GetValue(ThemeValueName) as string;

                    if (string.Equals(text, "Dark", StringComparison.OrdinalIgnoreCase))
                        return true;

                    if (string.Equals(text, "Light", StringComparison.OrdinalIgnoreCase))
                        return false;
                }
            }
            catch
            {
                // Unreadable registry entry — default light
            }

            return null;
        }

        private static void WritePersistedTheme(bool dark)
        {
            try
            {
                // CreateSubKey opens or creates the key; any failure is swallowed, so the
                // in-memory theme still changes.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKeyPath))
                    key?.SetValue(ThemeValueName, dark ? "Dark" : "Light", RegistryValueKind.String);
            }
            catch
            {
                // Non-fatal
            }
        }
    }
}
