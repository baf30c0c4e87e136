/*
 * Provides theme-toggle, minimize and close buttons for the window that hosts the control. The
 * window is captured on Loaded. The theme subscription is added on Loaded and removed on Unloaded,
 * so this control stops receiving theme changes while it is out of the tree.
 */
using Presentation.Services;
using System.Windows;
using System.Windows.Controls;
using Presentation.Services;
namespace Presentation.Controls
{
    /// <summary>
    /// Interaction logic for WindowControlButtons.xaml
    /// </summary>
    public partial class WindowControlButtons : UserControl
    {
        private Window _parentWindow;
        public WindowControlButtons()
        {
            InitializeComponent();
            this.Loaded += WindowControlButtons_Loaded;
            this.Unloaded += WindowControlButtons_Unloaded;
        }

        private void WindowControlButtons_Loaded(object sender, RoutedEventArgs e)
        {
            // GetWindow returns null when the control is not hosted in a Window, and minimize and
            // close then do nothing.
            _parentWindow = Window.GetWindow(this);
            // Reflect the current theme on the toggle and keep it in sync when the
            // user flips between light and dark from any screen.
            applyThemeToggleVisual();
            ThemeManager.ThemeChanged += ThemeManager_ThemeChanged;
        }

        private void WindowControlButtons_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler keeps the ThemeManager event from keeping a detached control
            // alive and updating it.
            ThemeManager.ThemeChanged -= ThemeManager_ThemeChanged;
        }

        private void ThemeManager_ThemeChanged(object sender, System.EventArgs e)
        {
            applyThemeToggleVisual();
        }

        private void applyThemeToggleVisual()
        {
            bool dark = ThemeManager.IsDarkMode;
            // A moon shows in dark mode and a sun in light mode, and the tooltip names the mode
            // that a click switches to.
            IcoMoonBox.Visibility = dark ? Visibility.Visible : Visibility.Collapsed;
            IcoSunBox.Visibility  = dark ? Visibility.Collapsed : Visibility.Visible;
            BtnThemeToggle.ToolTip = dark ? "Switch to Light mode" : "Switch to Dark mode";
        }

        private void BtnThemeToggle_Click(object sender, RoutedEventArgs e)
        {
            ThemeManager.Toggle();
        }

        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            if (_parentWindow != null) _parentWindow.WindowState = WindowState.Minimized;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            _parentWindow?.Close();
        }
    }
}
