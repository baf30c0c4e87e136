/*
 * Runs a themed page whose view model is its DataContext, and which closes on Escape, on the close
 * button or when the view model asks. Closing goes through one rule: if anything subscribed to
 * this page's RequestClose, that event is raised; otherwise navigation goes back. A window-level
 * PreviewKeyDown handler is attached on Loaded and detached on Unloaded. SetPopupMode switches the
 * layout for showing the page as an in-panel popup, and SetReportOptions passes report options to
 * the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.Services;
using Presentation.ViewModels;
using Controller.DTOs;

namespace Presentation.Views
{
    public partial class FrmIMSSummary : Page
    {
        FrmIMSSummaryViewModel? viewModel;
        /// <summary>
        /// Remembers which window holds the key handler, so a repeat Loaded moves the handler
        /// instead of adding a duplicate, and Unloaded detaches from that same window.
        /// </summary>
        Window? hookedWindow;

        /// <summary>
        /// Once a subscriber exists, closing raises this event instead of navigating back.
        /// </summary>
        public event EventHandler? RequestClose;

        public FrmIMSSummary()
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            viewModel = new FrmIMSSummaryViewModel();
            DataContext = viewModel;
            viewModel.RequestClose += (s, e) => goBack();

            Loaded += (s, ev) =>
            {
                var window = Window.GetWindow(this);
                if (window != null)
                {
                    // The handler is detached from any earlier window first, so it is attached at
                    // most once.
                    if (hookedWindow != null)
                        hookedWindow.PreviewKeyDown -= Page_PreviewKeyDown;
                    window.PreviewKeyDown += Page_PreviewKeyDown;
                    hookedWindow = window;
                }
            };
            Unloaded += (s, ev) =>
            {
                // Falls back to the current window when nothing was recorded as hooked.
                var window = hookedWindow ?? Window.GetWindow(this);

                if (window != null)
                    window.PreviewKeyDown -= Page_PreviewKeyDown;
                hookedWindow = null;
            };
        }

        /// <summary>
        /// PreviewKeyDown tunnels from the window down, so Escape is seen here before the focused
        /// control gets it. Setting Handled stops the key from reaching that control.
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                goBack();
                e.Handled = true;
            }
        }

        void goBack()
        {
            if (RequestClose != null) { RequestClose(this, EventArgs.Empty); return; }
            Presentation.Services.NavigationService.Instance.GoBack();
        }

        // ====================================================
        // Open from Center Page (In-Panel Popup)
        // ====================================================
        public void SetPopupMode()
        {
            // 1. Hide the actual Menu Bar
            TopBarContainer.Visibility = Visibility.Collapsed;

            // 2. Show the separate Popup Header
            BrdPopupHeader.Visibility = Visibility.Visible;

            // 3. Optional: Vertical Center it in the Dark Overlay
            RootGrid.VerticalAlignment = VerticalAlignment.Center;

            // 4. Let it expand freely so ScrollViewer handles overflow
            GrdPopupContainer.MaxHeight = double.PositiveInfinity;

            // Ensure background is transparent to show dimming
            this.Background = Brushes.Transparent;
        }

        /// <summary>
        /// Uses the same close rule as goBack.
        /// </summary>
        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            if (RequestClose != null) { RequestClose(this, EventArgs.Empty); return; }
            Presentation.Services.NavigationService.Instance.GoBack();
        }

        public void SetReportOptions(RepOptionsDTO repOpt)
        {
            // Null-conditional, although the constructor always assigns viewModel.
            viewModel?.SetReportOptions(repOpt);
        }
    }
}
